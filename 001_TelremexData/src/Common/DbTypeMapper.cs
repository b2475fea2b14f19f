/*
 * Translates between DbType values and CLR types, using the TypeMap objects shared with the
 * TypeMapper singleton. The static constructor runs Initialize once and fills _dbType2TypeMap with
 * one default map per DbType. MapTypeToDbType adds a DbType entry to a CLR type's default map in
 * TypeMapper, so lookups work in both directions. MapDbTypeToType creates a separate map that
 * holds only the CLR type, so that DbType resolves to a type while the type keeps its own default
 * DbType. GetDefaultType and GetDefaultDbType read those maps under the mapper IDs of
 * TypeMapper.Instance and DbTypeMapper.Instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;


namespace Telremex.Data.Common
{
	public class DbTypeMapper : TypeMapper
	{
		/// <summary>
		/// Created by the first Instance call, which happens inside Initialize during static
		/// construction.
		/// </summary>
		private static DbTypeMapper _instance = null;
		/// <summary>
		/// Field initializers run before the static constructor body, so this ID is set before
		/// Initialize creates the instance that passes it to the base constructor.
		/// </summary>
		private static readonly string _mapperID = typeof(DbTypeMapper).FullName;
		/// <summary>
		/// Holds the default map for each DbType; every DbType listed in Initialize gets exactly
		/// one entry.
		/// </summary>
		private static Dictionary<DbType, TypeMap> _dbType2TypeMap = null;

		public static DbTypeMapper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DbTypeMapper();
				}

				return _instance;
			}
		}

		static DbTypeMapper()
		{
			_dbType2TypeMap = null;
			Initialize();
		}

		private DbTypeMapper() : this(_mapperID)
		{
		}

		protected DbTypeMapper(string mapperID) : base(mapperID)
		{
		}

		/// <summary>
		/// Returns null when no default map exists; for example, DbType.AnsiString leads to the map
		/// built by MapDbTypeToType, which yields typeof(string).
		/// </summary>
		public Type GetDefaultType(DbType dbType)
		{
			Type dbTypeType = null;
			TypeMap dbTypeMap = FindDefaultMap(dbType);
			
			if (dbTypeMap != null)
			{
				dbTypeType = dbTypeMap[TypeMapper.Instance.MapperID] as Type;
			}

			return dbTypeType;
		}

		/// <summary>
		/// Falls back to DbType.Object when the type has no map; for typeof(string), the map
		/// extended by MapTypeToDbType yields DbType.String rather than AnsiString or Xml.
		/// </summary>
		public DbType GetDefaultDbType(Type type)
		{
			DbType dbType = System.Data.DbType.Object;
			TypeMap typeMap = FindDefaultMap(type);

			if (typeMap != null)
			{
				dbType = (DbType)typeMap[DbTypeMapper.Instance.MapperID];
			}

			return dbType;
		}

		public TypeMap[] FindAllMaps(DbType dbType)
		{
			return base.FindAllMaps(Instance, dbType);
		}

		protected internal TypeMap FindDefaultMap(DbType dbType)
		{
			return FindDefaultMap(dbType, false);
		}

		/// <summary>
		/// Without registerIfNotExist an unknown DbType returns null; with it, a new empty map is
		/// registered and becomes that DbType's default.
		/// </summary>
		protected internal TypeMap FindDefaultMap(DbType dbType, bool registerIfNotExist)
		{
			TypeMap dbTypeMap = null;

			if (_dbType2TypeMap.ContainsKey(dbType))
			{
				dbTypeMap = _dbType2TypeMap[dbType];
			}
			else if (registerIfNotExist)
			{
				dbTypeMap = RegisterNew(this, dbType);
				_dbType2TypeMap.Add(dbType, dbTypeMap);
			}

			return dbTypeMap;
		}

		#region Private Methods

		/// <summary>
		/// Each DbType appears once here, so SetDefaultMap never replaces an earlier entry during
		/// initialization.
		/// </summary>
		private static void Initialize()
		{
			_dbType2TypeMap = new Dictionary<DbType, TypeMap>();

			// ANSI StringTypes
			MapDbTypeToType (typeof(string),           DbType.AnsiString,           true);
			MapDbTypeToType (typeof(string),           DbType.AnsiStringFixedLength, true);

			// Common DbType
			MapTypeToDbType (typeof(byte[]),           DbType.Binary,               true);
			MapTypeToDbType (typeof(bool),             DbType.Boolean,              true);
			MapTypeToDbType (typeof(byte),             DbType.Byte,                 true);
			MapDbTypeToType (typeof(decimal),          DbType.Currency,             true);
			MapDbTypeToType (typeof(DateTime),         DbType.Date,                 true);
			MapTypeToDbType (typeof(DateTime),         DbType.DateTime,             true);
			MapDbTypeToType (typeof(DateTime),         DbType.DateTime2,            true);
			MapDbTypeToType (typeof(DateTime),         DbType.DateTimeOffset,       true);
			MapTypeToDbType (typeof(decimal),          DbType.Decimal,              true);
			MapTypeToDbType (typeof(double),           DbType.Double,               true);
			MapTypeToDbType (typeof(Guid),             DbType.Guid,                 true);
			MapTypeToDbType (typeof(short),            DbType.Int16,                true);
			MapTypeToDbType (typeof(int),              DbType.Int32,                true);
			MapTypeToDbType (typeof(long),             DbType.Int64,                true);
			MapTypeToDbType (typeof(object),           DbType.Object,               true);
			MapTypeToDbType (typeof(sbyte),            DbType.SByte,                true);
			MapTypeToDbType (typeof(float),            DbType.Single,               true);
			MapTypeToDbType (typeof(string),           DbType.String,               true);
			MapDbTypeToType (typeof(string),           DbType.StringFixedLength,     true);
			MapDbTypeToType (typeof(DateTime),         DbType.Time,                 true);
			MapTypeToDbType (typeof(ushort),           DbType.UInt16,               true);
			MapTypeToDbType (typeof(uint),             DbType.UInt32,               true);
			MapTypeToDbType (typeof(ulong),            DbType.UInt64,               true);
			MapDbTypeToType (typeof(decimal),          DbType.VarNumeric,           true);
			MapDbTypeToType (typeof(string),           DbType.Xml,                  true);
		}

		private static void MapTypeToDbType(Type type, DbType dbType, bool registerAsDefault)
		{
			// Passing true makes TypeMapper create the type's default map if needed, so the DbType
			// entry attaches to the map that type lookups return.
			TypeMap typeMap = TypeMapper.Instance.FindDefaultMap(type, true);
			typeMap.Add(DbTypeMapper.Instance, dbType);

			if (registerAsDefault)
			{
				SetDefaultMap(dbType, typeMap);
			}
		}

		private static void MapDbTypeToType(Type type, DbType dbType, bool registerAsDefault)
		{
			// A fresh map per call lets several DbTypes point to one CLR type without changing
			// which DbType that type maps back to.
			TypeMap dbTypeMap = Instance.RegisterNew(Instance, dbType);
			dbTypeMap.Add(TypeMapper.Instance, type);

			if (registerAsDefault)
			{
				SetDefaultMap(dbType, dbTypeMap);
			}
		}

		/// <summary>
		/// Replaces any existing default, so if a DbType is registered twice the later map wins.
		/// </summary>
		private static void SetDefaultMap(DbType dbType, TypeMap map)
		{
			if (_dbType2TypeMap.ContainsKey(dbType))
			{
				_dbType2TypeMap[dbType] = map;
			}
			else
			{
				_dbType2TypeMap.Add(dbType, map);
			}
		}

		#endregion
	}
}
