/*
 * Keeps a table that maps each SqlDbType to a default TypeMap, a shared entry that links one
 * SqlDbType with a CLR Type and a DbType. The static constructor fills the table once, and the
 * public lookups only read from it. Most entries reuse the map that DbTypeMapper holds for a
 * DbType and add this mapper's SqlDbType to it. Some SqlDbTypes instead get a clone of an existing
 * DbType map, so several SqlDbTypes can lead back to the same DbType.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Collections.Generic;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common
{
	public class SqlDbTypeMapper: DbTypeMapper
	{
		private static readonly string TYPE_NAME = typeof(SqlDbTypeMapper).FullName;

		/// <summary>
		/// Keyed by SqlDbType; the value is the default map for that SqlDbType. It is filled in the
		/// static constructor and can grow later through FindDefaultMap with registerIfNotExist
		/// set.
		/// </summary>
		private static Dictionary<SqlDbType, TypeMap> dbTypeMaps = null;

		private static SqlDbTypeMapper instance = null;

		/// <summary>
		/// The instance is created lazily on first access. During static construction the
		/// AddTypeMap helpers read this property, and that is what first creates the singleton.
		/// </summary>
		public static SqlDbTypeMapper Instance
		{
			get {
				if (instance == null)
				{
					instance = new SqlDbTypeMapper();
				}

				return instance;
			}
		}

		/// <summary>
		/// The table must be built before any lookup runs, because FindDefaultMap reads dbTypeMaps
		/// without a null check.
		/// </summary>
		static SqlDbTypeMapper()
		{
			dbTypeMaps = null;

			instance = null;

			InitDefaultMaps();
		}
		#region Constructor
		protected SqlDbTypeMapper(): base(TYPE_NAME)
		{
		}
		#endregion
		#region type mapping function
		/// <summary>
		/// Returns the CLR Type stored in the default map under the TypeMapper's id. Returns null
		/// when the SqlDbType has no map.
		/// </summary>
		public Type GetDefaultType(SqlDbType sqlDbType)
		{
			Type defaultType = null;

			TypeMap typeMap = FindDefaultMap(sqlDbType);

			if (typeMap != null)
			{
				defaultType = typeMap[TypeMapper.Instance.MapperID] as Type;
			}

			return defaultType;
		}

		/// <summary>
		/// Falls back to DbType.Object when no default map exists for the SqlDbType.
		/// </summary>
		public DbType GetDefaultDbType(SqlDbType sqlDbType)
		{
			DbType dbType = DbType.Object;

			TypeMap typeMap = FindDefaultMap(sqlDbType);

			if (typeMap != null) 
			{
				dbType = (DbType)typeMap[DbTypeMapper.Instance.MapperID];
			}

			return dbType;
		}

		/// <summary>
		/// Returns Variant when no map is found, or when the found map has no entry for this
		/// mapper.
		/// </summary>
		public SqlDbType GetDefaultSqlDbType(Type type)
		{
			SqlDbType sqlDbType = SqlDbType.Variant;

			TypeMap typeMap = FindDefaultMap(type);

			if (typeMap != null && typeMap.ContainsKey(Instance))
			{
				sqlDbType = (SqlDbType)typeMap[Instance.MapperID];
			}

			return sqlDbType;
		}

		public SqlDbType GetDefaultSqlDbType(DbType dbType)
		{
			SqlDbType sqlDbType = SqlDbType.Variant;

			TypeMap typeMap = FindDefaultMap(dbType);

			if (typeMap != null && typeMap.ContainsKey(Instance))
			{
				sqlDbType = (SqlDbType)typeMap[Instance.MapperID];
			}

			return sqlDbType;
		}

		public TypeMap[] FindAllMaps(SqlDbType sqlDbType)
		{
			return FindAllMaps(Instance, sqlDbType);
		}

		protected TypeMap FindDefaultMap(SqlDbType sqlDbType)
		{
			return FindDefaultMap(sqlDbType, false);
		}

		/// <summary>
		/// A missing map is created and stored only when registerIfNotExist is true. Otherwise the
		/// result is null.
		/// </summary>
		protected TypeMap FindDefaultMap(SqlDbType sqlDbType, bool registerIfNotExist)
		{
			TypeMap typeMap = null;
			
			if (dbTypeMaps.ContainsKey(sqlDbType))
			{
				typeMap = dbTypeMaps[sqlDbType];
			}
			else if (registerIfNotExist)
			{
				typeMap = RegisterNew(this, sqlDbType);
				dbTypeMaps.Add(sqlDbType, typeMap);
			}

			return typeMap;
		}

		/// <summary>
		/// Order matters, because a later default for the same SqlDbType replaces an earlier one.
		/// TinyInt keeps the Byte map, since the SByte line passes false. SmallInt, Int and BigInt
		/// likewise keep their signed maps over the unsigned ones.
		/// </summary>
		private static void InitDefaultMaps()
		{
			dbTypeMaps = new Dictionary<SqlDbType, TypeMap>();

			AddTypeMap(DbType.Binary, SqlDbType.VarBinary, true);
			AddTypeMap(DbType.Byte, SqlDbType.TinyInt, true);
			AddTypeMap(DbType.Boolean, SqlDbType.Bit, true);
			AddTypeMap(DbType.Currency, SqlDbType.Money, true);
			AddTypeMap(DbType.DateTime, SqlDbType.DateTime, true);
			AddTypeMap(DbType.Decimal, SqlDbType.Decimal, true);
			AddTypeMap(DbType.Double, SqlDbType.Float, true);
			AddTypeMap(DbType.Guid, SqlDbType.UniqueIdentifier, true);
			AddTypeMap(DbType.Int16, SqlDbType.SmallInt, true);
			AddTypeMap(DbType.Int32, SqlDbType.Int, true);
			AddTypeMap(DbType.Int64, SqlDbType.BigInt, true);
			AddTypeMap(DbType.SByte, SqlDbType.TinyInt, false);
			AddTypeMap(DbType.Single, SqlDbType.Real, true);
			AddTypeMap(DbType.String, SqlDbType.NVarChar, true);
			AddTypeMap(DbType.UInt16, SqlDbType.SmallInt, false);
			AddTypeMap(DbType.UInt32, SqlDbType.Int, false);
			AddTypeMap(DbType.UInt64, SqlDbType.BigInt, false);
			AddTypeMap(DbType.StringFixedLength, SqlDbType.NChar, true);

			// Each of these clones a map that the block above has already set up. Image, for
			// example, gets a copy of the Binary map with Image added, instead of changing the
			// VarBinary default.
			AddClonedTypeMap(DbType.Binary, SqlDbType.Binary, true);
			AddClonedTypeMap(DbType.Binary, SqlDbType.Image, true);
			AddClonedTypeMap(DbType.String, SqlDbType.NText, true);
			AddClonedTypeMap(DbType.Binary, SqlDbType.Timestamp, true);
		}

		private static TypeMap AddTypeMap(Type type, SqlDbType sqlDbType, bool setToDefault)
		{
			TypeMap typeMap = TypeMapper.Instance.FindDefaultMap(type, true);
			
			typeMap.Add(Instance, sqlDbType);
			
			if (setToDefault) 
			{
				AddTypeMapToDefault(sqlDbType, typeMap);
			}

			return typeMap;
		}
		
		private static TypeMap AddTypeMap(SqlDbType sqlDbType, Type type, bool setToDefault)
		{
			TypeMap typeMap = Instance.RegisterNew(Instance, sqlDbType);
			
			typeMap.Add(TypeMapper.Instance, type);
			
			if (setToDefault) 
			{
				AddTypeMapToDefault(sqlDbType, typeMap);
			}

			return typeMap;
		}
		
		/// <summary>
		/// Takes or creates the DbType's default map in DbTypeMapper, then records this mapper's
		/// SqlDbType on that shared map.
		/// </summary>
		private static TypeMap AddTypeMap(DbType dbType, SqlDbType sqlDbType, bool setToDefault)
		{
			TypeMap typeMap = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
			
			typeMap.Add(Instance, sqlDbType);
			
			if (setToDefault) 
			{
				AddTypeMapToDefault(sqlDbType, typeMap);
			}
			
			return typeMap;
		}
		
		private static TypeMap AddClonedTypeMap(DbType dbType, SqlDbType sqlDbType, bool setToDefault)
		{
			TypeMap typeMap = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
			TypeMap clonedTypeMap = typeMap.Clone() as TypeMap;
			
			clonedTypeMap.Add(Instance, sqlDbType);
			Instance.RegisterNew(clonedTypeMap);
			
			if (setToDefault) 
			{
				AddTypeMapToDefault(sqlDbType, clonedTypeMap);
			}

			return clonedTypeMap;
		}

		/// <summary>
		/// Replaces any existing default for the SqlDbType, so the last call with setToDefault set
		/// wins.
		/// </summary>
		private static void AddTypeMapToDefault(SqlDbType sqlDbType, TypeMap typeMap)
		{
			if (dbTypeMaps.ContainsKey(sqlDbType))
			{
				dbTypeMaps[sqlDbType] = typeMap;
			}
			else
			{
				dbTypeMaps.Add(sqlDbType, typeMap);
			}
		}
		#endregion
	}
}
