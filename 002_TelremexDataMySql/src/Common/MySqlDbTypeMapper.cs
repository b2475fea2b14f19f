/*
 * Maps MySQL column types to and from System.Data.DbType and CLR types by adding MySqlDbType
 * entries to the TypeMap objects that DbTypeMapper.Instance keeps for each DbType. The static
 * constructor creates a dictionary that picks one default TypeMap per MySqlDbType, then registers
 * every pairing, so lookups work as soon as the class is first used. The Get methods find a
 * TypeMap and read the entry for the wanted mapper's MapperID, or return a fixed fallback when no
 * map is found.
 */
namespace Telremex.Data.MySql.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using global::MySql.Data.MySqlClient;
    using Telremex.Data.Common;

    /// <summary>
    /// Map types between System.Data.DbType and MySqlDbType
    /// </summary>
    public class MySqlDbTypeMapper : DbTypeMapper
    {
        #region Private Fields

        /// <summary>
        /// Passed to the base constructor as this mapper's name; it is the class's full type name.
        /// </summary>
        private static readonly string mapperName = typeof(MySqlDbTypeMapper).FullName;
        private static MySqlDbTypeMapper instance = null;
        /// <summary>
        /// Reverse lookup from a MySqlDbType to its chosen default TypeMap. It is filled by
        /// SetDefaultMap during type initialization, and by FindDefaultMap when asked to register.
        /// </summary>
        private static Dictionary<MySqlDbType, TypeMap> mapsDict = null;

        #endregion

        #region Public Static Properties

        public static MySqlDbTypeMapper Instance
        {
            get
            {
                // The static constructor already reaches this getter through RegisterDefaultMap,
                // so the singleton exists once type initialization ends; this check itself takes
                // no lock.
                if (instance == null)
                    instance = new MySqlDbTypeMapper();
                return instance;
            }
        }

        #endregion

        #region Constructors

        static MySqlDbTypeMapper()
        {
            // The dictionary must exist before RegisterMaps runs, since SetDefaultMap writes into
            // it.
            CreateMapsDictionary();
            RegisterMaps();
        }

        protected MySqlDbTypeMapper()
            : base(mapperName)
        {
        }

        #endregion

        #region Public Methods

        public Type GetDefaultType(MySqlDbType mySqlDbType)
        {
            Type type = null;
            TypeMap map = FindDefaultMap(mySqlDbType);
            // The entry keyed by TypeMapper's MapperID holds the CLR type. The as-cast gives null
            // if it holds anything else, and null is also returned when no default map exists.
            if (map != null)
                type = map[TypeMapper.Instance.MapperID] as Type;
            return type;
        }

        public DbType GetDefaultDbType(MySqlDbType mySqlDbType)
        {
            // DbType.Object is returned when the MySQL type has no default map.
            DbType dbType = DbType.Object;
            TypeMap map = FindDefaultMap(mySqlDbType);
            if (map != null)
                dbType = (DbType)map[DbTypeMapper.Instance.MapperID];
            return dbType;
        }

        public MySqlDbType GetDefaultMySqlDbType(Type type)
        {
            // TinyBlob is the fallback when no map is found for the CLR type; the DbType overload
            // below uses the same fallback.
            MySqlDbType dbType = MySqlDbType.TinyBlob;
            TypeMap map = FindDefaultMap(type);
            if (map != null)
                dbType = (MySqlDbType)map[Instance.MapperID];
            return dbType;
        }

        public MySqlDbType GetDefaultMySqlDbType(DbType dbType)
        {
            MySqlDbType mySqlDbType = MySqlDbType.TinyBlob;
            TypeMap map = FindDefaultMap(dbType);
            if (map != null)
                mySqlDbType = (MySqlDbType)map[Instance.MapperID];
            return mySqlDbType;
        }

        public TypeMap[] FindAllMaps(MySqlDbType mySqlDbType)
        {
            // Delegates to the base search, naming this singleton as the mapper whose entries are
            // matched.
            return base.FindAllMaps(Instance, mySqlDbType);
        }

        protected TypeMap FindDefaultMap(MySqlDbType mySqlDbType)
        {
            // Lookup only: an unknown MySQL type yields null here, which sends the Get methods to
            // their fallback values.
            return FindDefaultMap(mySqlDbType, false);
        }

        protected TypeMap FindDefaultMap(MySqlDbType mySqlDbType, bool registerIfNotExist)
        {
            TypeMap map = null;
            if (mapsDict.ContainsKey(mySqlDbType))
                map = mapsDict[mySqlDbType];
            else if (registerIfNotExist)
            {
                // Creates a fresh map for an unseen MySQL type and caches it, so the next lookup
                // finds it in the dictionary.
                map = RegisterNew(this, mySqlDbType);
                mapsDict.Add(mySqlDbType, map);				
            }
            return map;
        }

        #endregion

        #region Static Methods

        private static void CreateMapsDictionary()
        {
            mapsDict = new Dictionary<MySqlDbType, TypeMap>();
        }

        private static void RegisterMaps()
        {
            // Order matters here: SetDefaultMap overwrites, so the last pairing flagged true wins
            // for a MySQL type, and a pairing flagged false never becomes its default. For
            // example, UByte is set from Byte, and the later Boolean line passes false, so
            // GetDefaultDbType(UByte) gives Byte. Likewise Decimal resolves to Currency, Blob to
            // Binary and VarChar to AnsiString.
            RegisterDefaultMap(DbType.AnsiString, MySqlDbType.VarChar, true);
            RegisterDefaultMap(DbType.Binary, MySqlDbType.Blob, true);
            RegisterDefaultMap(DbType.Byte, MySqlDbType.UByte, true);
            RegisterDefaultMap(DbType.Boolean, MySqlDbType.UByte, false);
            RegisterDefaultMap(DbType.Currency, MySqlDbType.Decimal, true);
            RegisterDefaultMap(DbType.Date, MySqlDbType.Date, true);
            RegisterDefaultMap(DbType.DateTime, MySqlDbType.DateTime, true);
            RegisterDefaultMap(DbType.Decimal, MySqlDbType.Decimal, false);
            RegisterDefaultMap(DbType.Double, MySqlDbType.Double, true);
            RegisterDefaultMap(DbType.Guid, MySqlDbType.Guid, true);
            RegisterDefaultMap(DbType.Int16, MySqlDbType.Int16, true);
            RegisterDefaultMap(DbType.Int32, MySqlDbType.Int32, true);
            RegisterDefaultMap(DbType.Int64, MySqlDbType.Int64, true);
            RegisterDefaultMap(DbType.Object, MySqlDbType.Blob, false);
            RegisterDefaultMap(DbType.SByte, MySqlDbType.Byte, true);
            RegisterDefaultMap(DbType.Single, MySqlDbType.Float, true);
            RegisterDefaultMap(DbType.String, MySqlDbType.VarChar, false);
            RegisterDefaultMap(DbType.Time, MySqlDbType.Time, true);
            RegisterDefaultMap(DbType.UInt16, MySqlDbType.UInt16, true);
            RegisterDefaultMap(DbType.UInt32, MySqlDbType.UInt32, true);
            RegisterDefaultMap(DbType.UInt64, MySqlDbType.UInt64, true);
            RegisterDefaultMap(DbType.VarNumeric, MySqlDbType.Blob, false);
            RegisterDefaultMap(DbType.AnsiStringFixedLength, MySqlDbType.String, true);
            RegisterDefaultMap(DbType.StringFixedLength, MySqlDbType.String, false);
            RegisterDefaultMap(DbType.Xml, MySqlDbType.Blob, false);
            RegisterDefaultMap(DbType.DateTime2, MySqlDbType.Blob, false);
            RegisterDefaultMap(DbType.DateTimeOffset, MySqlDbType.Blob, false);
            // Further MySQL types reuse an existing DbType through a copied map. For example,
            // Timestamp gets a copy of the DateTime map, so GetDefaultDbType(Timestamp) reads
            // DbType.DateTime from that copy.
            RegisterAdditionalMap(DbType.DateTime, MySqlDbType.Timestamp, true);
            RegisterAdditionalMap(DbType.Int32, MySqlDbType.Int24, true);
            RegisterAdditionalMap(DbType.Date, MySqlDbType.Year, true);
            RegisterAdditionalMap(DbType.Date, MySqlDbType.Newdate, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.VarString, true);
            RegisterAdditionalMap(DbType.UInt64, MySqlDbType.Bit, true);
            RegisterAdditionalMap(DbType.Decimal, MySqlDbType.NewDecimal, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.Enum, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.Set, true);
            RegisterAdditionalMap(DbType.Object, MySqlDbType.TinyBlob, true);
            RegisterAdditionalMap(DbType.Object, MySqlDbType.MediumBlob, true);
            RegisterAdditionalMap(DbType.Object, MySqlDbType.LongBlob, true);
            RegisterAdditionalMap(DbType.StringFixedLength, MySqlDbType.Geometry, true);
            RegisterAdditionalMap(DbType.UInt32, MySqlDbType.UInt24, true);
            RegisterAdditionalMap(DbType.Binary, MySqlDbType.Binary, true);
            RegisterAdditionalMap(DbType.Binary, MySqlDbType.VarBinary, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.TinyText, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.MediumText, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.LongText, true);
            RegisterAdditionalMap(DbType.String, MySqlDbType.Text, true);
        }

        private static TypeMap RegisterDefaultMap(DbType dbType, MySqlDbType mySqlDbType, bool isDefault)
        {
            // Fetches the DbType's map from DbTypeMapper, creating it if missing, and adds this
            // mapper's entry to that same object, so the DbType and the MySQL type share one map.
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            map.Add(Instance, mySqlDbType);
            if (isDefault)
                SetDefaultMap(mySqlDbType, map);
            return map;
        }

        private static TypeMap RegisterAdditionalMap(DbType dbType, MySqlDbType mySqlDbType, bool isDefault)
        {
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            // Works on a copy so the DbType's own map does not get a second MySQL entry; the copy
            // is registered with this mapper as a separate map.
            TypeMap newMap = map.Clone() as TypeMap;
            newMap.Add(Instance, mySqlDbType);
            Instance.RegisterNew(newMap);
            if (isDefault)
                SetDefaultMap(mySqlDbType, newMap);
            return newMap;
        }

        private static void SetDefaultMap(MySqlDbType mySqlDbType, TypeMap map)
        {
            // A later registration replaces an earlier default for the same MySQL type instead of
            // throwing, as Dictionary.Add would for a duplicate key.
            if (mapsDict.ContainsKey(mySqlDbType))
            {
                mapsDict[mySqlDbType] = map;
                return;
            }
            mapsDict.Add(mySqlDbType, map);
        }
        
        #endregion
    }
}
