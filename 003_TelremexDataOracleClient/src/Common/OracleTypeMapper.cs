namespace Telremex.Data.OracleClient.Common
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using Oracle.DataAccess.Client;
	using Telremex.Data.Common;

	/// <summary>
	/// Mapper for oracle data type.
	/// </summary>
	public class OracleTypeMapper : DbTypeMapper
	{
		#region Singleton
		/// <summary>
		/// Oracle mapper singleton.
		/// </summary>
		public static OracleTypeMapper Instance
		{
			get
			{
				// The check and assignment are not locked, so two threads reading Instance for the
				// first time may each construct a mapper; the static constructor has already
				// filled the shared dictionary either way.
				if (mInstance == null)
				{
					mInstance = new OracleTypeMapper();
				}
				return mInstance;
			}
		}
		/// <summary>
		/// Singleton for Oracle mapper.
		/// </summary>
		static OracleTypeMapper mInstance = null;
		/// <summary>
		/// Static constructor for Oracle mapper.
		/// </summary>
		static OracleTypeMapper()
		{
			// The dictionary must exist before RegisterNewAnother runs, because every registration
			// writes its default into mDefaultMapDict.
			RegisterNewDefault();
			RegisterNewAnother();
		}
		/// <summary>
		/// Constructor for Oracle mapper.
		/// </summary>
		protected OracleTypeMapper()
			: base(ORACLE_MAPPER_ID)
		{
		}
		#endregion
        #region Mapper ID
        /// <summary>
        /// Oracle mapper ID.
        /// </summary>
        readonly static string ORACLE_MAPPER_ID = typeof(OracleTypeMapper).FullName;
        #endregion
        #region Sysnonyms
        /// <summary>
		/// Default TypeMap dictionary for Oracle mapper that key is Oracle DB type and value is TypeMap.
		/// </summary>
		static Dictionary<OracleDbType, TypeMap> mDefaultMapDict = null;
		#endregion
		#region Query
		/// <summary>
		/// Get default type for Oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <returns>Default type for Oracle DB type.</returns>
		public Type GetDefaultType(OracleDbType oracleDbType)
		{
			Type result = null;
			TypeMap map = FindDefaultMap(oracleDbType);
			if (map != null)
			{
				// Returns null when the Oracle type has no default map, or when that map holds no
				// entry for the CLR type mapper.
				result = map[TypeMapper.Instance.MapperID] as Type;
			}
			return result;
		}
		/// <summary>
		/// Get default DbType for Oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">OracleClient DB type.</param>
		/// <returns>Default DbType for Oracle DB type.</returns>
		public DbType GetDefaultDbType(OracleDbType oracleDbType)
		{
			// DbType.Object is the fallback for an Oracle type with no registered default map.
			DbType result = DbType.Object;
			TypeMap map = FindDefaultMap(oracleDbType);
			if (map != null)
			{
				result = ((DbType)map[DbTypeMapper.Instance.MapperID]);
			}
			return result;
		}
		/// <summary>
		/// Get OracleClient DB type for type.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <returns>OracleClient DB type.</returns>
		public OracleDbType GetDefaultOracleDbType(Type type)
		{
			// OracleDbType.Object is the fallback when the CLR type has no default map with an Oracle type.
			OracleDbType result = OracleDbType.Object;
			TypeMap map = base.FindDefaultMap(type);
			if (map != null && map.ContainsKey(OracleTypeMapper.Instance))
			{
				result = (OracleDbType)map[OracleTypeMapper.Instance.MapperID];
			}
			return result;
		}
		/// <summary>
		/// Get Oracle DB type for DbType.
		/// </summary>
		/// <param name="dbType">DbType.</param>
		/// <returns>Oracle DB type.</returns>
		public OracleDbType GetDefaultOracleDbType(DbType dbType)
		{
			OracleDbType result = OracleDbType.Object;
			TypeMap map = base.FindDefaultMap(dbType);
			if (map != null)
			{
				result = (OracleDbType)map[OracleTypeMapper.Instance.MapperID];
			}
			return result;
		}
		/// <summary>
		/// Find all map for Oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">OracleClient DB type.</param>
		/// <returns>Map array.</returns>
		public TypeMap[] FindAllMaps(OracleDbType oracleDbType)
		{
			return base.FindAllMaps(Instance, oracleDbType);
		}
		#endregion
		#region Common
		/// <summary>
		/// Find default mapper from type map by Oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <returns>Default mapper.</returns>
		protected TypeMap FindDefaultMap(OracleDbType oracleDbType)
		{
			return FindDefaultMap(oracleDbType, false);
		}
		/// <summary>
		/// Find default mapper from mapper set by Oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <param name="registerIfNotExist">If mapper isn't extisted then register a new one.</param>
		/// <returns>Default mapper.</returns>
		protected TypeMap FindDefaultMap(OracleDbType oracleDbType, bool registerIfNotExist)
		{
			TypeMap result = null;
			// A lookup miss returns null unless registerIfNotExist is true, in which case a new
			// map is created and stored as the default.
			if (OracleTypeMapper.mDefaultMapDict.ContainsKey(oracleDbType))
			{
				result = OracleTypeMapper.mDefaultMapDict[oracleDbType];
			}
			else if (registerIfNotExist)
			{
				result = RegisterNew(this, oracleDbType);
				OracleTypeMapper.mDefaultMapDict.Add(oracleDbType, result);
			}
			return result;
		}
		#endregion
		#region Init method
		/// <summary>
		/// Create the default map dictionary.
		/// </summary>
		static void RegisterNewDefault()
		{
			OracleTypeMapper.mDefaultMapDict = new Dictionary<OracleDbType, TypeMap>();
		}
		/// <summary>
		/// Register Oracle DB type init method.
		/// </summary>
		static void RegisterNewAnother()
		{
			// Order matters: a later registration for the same Oracle type replaces the earlier
			// default, so Varchar2 defaults to the AnsiString map and TimeStamp to the DateTime
			// map. The false flags on String and Time keep those two from taking over.
			RegisterNew(DbType.AnsiString, OracleDbType.Varchar2, true);
			RegisterNew(DbType.Binary, OracleDbType.Raw, true);
			RegisterNew(DbType.Byte, OracleDbType.Byte, true);
			RegisterNew(DbType.Date, OracleDbType.Date, true);
			RegisterNew(DbType.DateTime, OracleDbType.TimeStamp, true);
			RegisterNew(DbType.Decimal, OracleDbType.Decimal, true);
			RegisterNew(DbType.Double, OracleDbType.Double, true);
			RegisterNew(DbType.Int16, OracleDbType.Int16, true);
			RegisterNew(DbType.Int32, OracleDbType.Int32, true);
			RegisterNew(DbType.Int64, OracleDbType.Int64, true);
			RegisterNew(DbType.Object, OracleDbType.Object, true);
			RegisterNew(DbType.Single, OracleDbType.Single, true);
			RegisterNew(DbType.String, OracleDbType.Varchar2, false);
			RegisterNew(DbType.Time, OracleDbType.TimeStamp, false);

			// Char defaults to AnsiStringFixedLength; StringFixedLength also maps to Char but is
			// not made its default.
			RegisterNew(DbType.AnsiStringFixedLength, OracleDbType.Char, true);
			RegisterNew(DbType.StringFixedLength, OracleDbType.Char, false);

			// Each clone copies the default DbType map and adds the Oracle type to the copy, so
			// the shared DbType map keeps its own Oracle type. For example, Long gets a copy of
			// the String map, and String still maps back to Varchar2.
			RegisterNewClone(DbType.Object, OracleDbType.BFile, true);
			RegisterNewClone(DbType.Object, OracleDbType.Blob, true);
			RegisterNewClone(DbType.Object, OracleDbType.Clob, true);
			RegisterNewClone(DbType.String, OracleDbType.Long, true);
			RegisterNewClone(DbType.Binary, OracleDbType.LongRaw, true);
			RegisterNewClone(DbType.Object, OracleDbType.IntervalDS, true);
			// IntervalYM is cloned from the Int64 map, so its default DbType is Int64 rather than
			// Object.
			RegisterNewClone(DbType.Int64, OracleDbType.IntervalYM, true);
			RegisterNewClone(DbType.Object, OracleDbType.NClob, true);
			RegisterNewClone(DbType.StringFixedLength, OracleDbType.NChar, true);
			RegisterNewClone(DbType.String, OracleDbType.NVarchar2, true);
			RegisterNewClone(DbType.Object, OracleDbType.RefCursor, true);
			RegisterNewClone(DbType.DateTime, OracleDbType.TimeStampLTZ, true);
			RegisterNewClone(DbType.DateTime, OracleDbType.TimeStampTZ, true);
			RegisterNewClone(DbType.String, OracleDbType.XmlType, true);
			RegisterNewClone(DbType.Object, OracleDbType.Array, true);
			RegisterNewClone(DbType.Object, OracleDbType.Ref, true);
			RegisterNewClone(DbType.Double, OracleDbType.BinaryDouble, true);
			RegisterNewClone(DbType.Single, OracleDbType.BinaryFloat, true);
		}
		/// <summary>
		/// New a mapper with types that mapped to each other and default.
		/// </summary>
		/// <param name="type">CLR type.</param>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <param name="isDefault">Is a generator to DB type.</param>
		/// <returns>New type map.</returns>
		static TypeMap RegisterNew(Type type, OracleDbType oracleDbType, bool isDefault)
		{
			// Reuses the CLR type's default map, creating it if absent, so this Oracle type is
			// added to the same map other mappers already share.
			TypeMap result = TypeMapper.Instance.FindDefaultMap(type, true);
			result.Add(Instance, oracleDbType);
			if (isDefault)
			{
				RegisterNew(oracleDbType, result);
			}
			return result;
		}
		/// <summary>
		/// New a mapper with types that mapped to each other and default.
		/// </summary>
		/// <param name="dbType">DbType.</param>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <param name="isDefault">Is a generator to DB type.</param>
		/// <returns>New type map.</returns>
		static TypeMap RegisterNew(DbType dbType, OracleDbType oracleDbType, bool isDefault)
		{
			// The DbType's shared default map receives this mapper's Oracle type, which makes
			// GetDefaultOracleDbType(DbType) return it.
			TypeMap result = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
			result.Add(Instance, oracleDbType);
			if (isDefault)
			{
				RegisterNew(oracleDbType, result);
			}
			return result;
		}
		/// <summary>
		/// New a mapper for an Oracle DB type and add the CLR type to it.
		/// </summary>
		/// <param name="type">CLR type.</param>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <param name="isDefault">Is a generator to DB type.</param>
		/// <returns>New type map.</returns>
		static TypeMap RegisterNewMap(Type type, OracleDbType oracleDbType, bool isDefault)
		{
			TypeMap result = Instance.RegisterNew(Instance, oracleDbType);
			result.Add(TypeMapper.Instance, type);
			if (isDefault)
			{
				RegisterNew(oracleDbType, result);
			}
			return result;
		}
		/// <summary>
		/// New a mapper cloned from the default mapper of DbType and add the Oracle DB type to it.
		/// </summary>
		/// <param name="dbType">DbType.</param>
		/// <param name="oracleDbType">Oracle DB type.</param>
		/// <param name="isDefault">Is a generator to DB type.</param>
		/// <returns>New type map.</returns>
		static TypeMap RegisterNewClone(DbType dbType, OracleDbType oracleDbType, bool isDefault)
		{
			TypeMap map = Instance.FindDefaultMap(dbType, true);
			// The clone keeps the shared DbType map from being overwritten by this mapper's entry
			// for the extra Oracle type.
			TypeMap result = map.Clone() as TypeMap;
			result.Add(Instance, oracleDbType);
			Instance.RegisterNew(result);
			if (isDefault)
			{
				RegisterNew(oracleDbType, result);
			}
			return result;
		}
		/// <summary>
		/// Register a new mapper with a default mapper if default mapper has a same oracle DB type.
		/// </summary>
		/// <param name="oracleDbType">Oracle DB type map with default mapper.</param>
		/// <param name="map">New mapper.</param>
		static void RegisterNew(OracleDbType oracleDbType, TypeMap map)
		{
			// Last write wins: an existing default for the Oracle type is replaced rather than
			// rejected.
			if (OracleTypeMapper.mDefaultMapDict.ContainsKey(oracleDbType))
			{
				OracleTypeMapper.mDefaultMapDict[oracleDbType] = map;
			}
			else
			{
				OracleTypeMapper.mDefaultMapDict.Add(oracleDbType, map);
			}
		}
		#endregion
	}
}
