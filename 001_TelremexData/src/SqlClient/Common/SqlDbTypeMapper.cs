namespace Telremex.Data.SqlClient.Common
{
    #region namespaces
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Telremex.Data.Common;
    #endregion namespaces

    /// <summary>
    /// SQL 数据类型映射类，用于 SQL 数据类型与 .NET 数据类型的映射，包括 System.Data.SqlDbType 和 System.Data.DbType 两个枚举类型
    /// </summary>
    public class SqlDbTypeMapper : DbTypeMapper
    {
        #region fields

        /// <summary>
        /// 标识符
        /// </summary>
        private static readonly string SqlDbTypeMapperID = typeof(SqlDbTypeMapper).FullName;

        /// <summary>
        /// 默认数据类型字典
        /// </summary>
        private static Dictionary<SqlDbType, TypeMap> defaultMaps = null;

        /// <summary>
        /// 当前实例
        /// </summary>
        private static SqlDbTypeMapper instance = null;

        #endregion fields

        #region properties

        /// <summary>
        /// 当前实例
        /// </summary>
        public static SqlDbTypeMapper Instance
        {
            get
            {
                // The instance is created lazily on first access; the static constructor triggers
                // this during registration.
                if (instance == null)
                {
                    instance = new SqlDbTypeMapper();
                }
                return instance;
            }
        }

        #endregion properties

        #region ctor

        static SqlDbTypeMapper()
        {
            defaultMaps = new Dictionary<SqlDbType, TypeMap>();
            // defaultMaps must exist before RegisterDefaults runs, because every registration
            // helper writes into it through SetDefaultMap. Registration touches Instance, so the
            // singleton is first created here, inside the static constructor.
            RegisterDefaults();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected SqlDbTypeMapper()
            : base(SqlDbTypeMapperID)
        {
        }

        #endregion ctor

        #region public methods

        /// <summary>
        /// 返回指定 SQL 数据类型的默认 .NET 数据类型
        /// </summary>
        /// <param name="sqlDbType">指定的 SQL 数据类型</param>
        /// <returns>返回指定 SQL 数据类型的默认 .NET 数据类型</returns>
        public Type GetDefaultType(SqlDbType sqlDbType)
        {
            Type type = null;
            TypeMap map = this.FindDefaultMap(sqlDbType);
            if (map != null)
            {
                // The entry is read under the TypeMapper key. The result is null when the map
                // holds no Type entry.
                type = map[TypeMapper.Instance.MapperID] as Type;
            }
            return type;
        }

        /// <summary>
        /// 返回指定 SQL 数据类型的默认 .NET 的 DbType
        /// </summary>
        /// <param name="sqlDbType">指定的 SQL 数据类型</param>
        /// <returns>返回指定 SQL 数据类型的默认 .NET 的 DbType</returns>
        public DbType GetDefaultDbType(SqlDbType sqlDbType)
        {
            // When no default map exists for the SqlDbType, the result is DbType.Object.
            DbType dbType = DbType.Object;
            TypeMap map = this.FindDefaultMap(sqlDbType);
            if (map != null)
            {
                // The cast requires the map to hold a DbType entry under the DbTypeMapper key.
                // Maps created by RegisterNewDefaults carry only a Type entry.
                dbType = (DbType)map[DbTypeMapper.Instance.MapperID];
            }
            return dbType;
        }

        /// <summary>
        /// 返回指定的 .NET 数据类型的默认 SQL 数据类型
        /// </summary>
        /// <param name="type">指定的 .NET 数据类型</param>
        /// <returns>返回指定的 .NET 数据类型的默认 SQL 数据类型</returns>
        public SqlDbType GetDefaultSqlDbType(Type type)
        {
            // When no map is found for the type, the result falls back to SqlDbType.Variant.
            SqlDbType sqlDbType = SqlDbType.Variant;
            TypeMap map = this.FindDefaultMap(type);
            if (map != null)
            {
                // Instance.MapperID is the key under which this mapper stored its SqlDbType in
                // shared maps.
                sqlDbType = (SqlDbType)map[Instance.MapperID];
            }
            return sqlDbType;
        }

        /// <summary>
        /// 返回指定的 .NET 的 DbType 的默认 SQL 数据类型
        /// </summary>
        /// <param name="dbType">指定的 .NET 的 DbType</param>
        /// <returns>返回指定的 .NET 的 DbType 的默认 SQL 数据类型</returns>
        public SqlDbType GetDefaultSqlDbType(DbType dbType)
        {
            SqlDbType sqlDbType = SqlDbType.Variant;
            // The lookup goes through the base DbTypeMapper default maps, not defaultMaps, which
            // are keyed by SqlDbType.
            TypeMap map = base.FindDefaultMap(dbType);
            if (map != null)
            {
                sqlDbType = (SqlDbType)map[Instance.MapperID];
            }
            return sqlDbType;
        }

        /// <summary>
        /// 查找指定数据类型的所有映射关系
        /// </summary>
        /// <param name="sqlDbType">指定数据类型</param>
        /// <returns>返回指定数据类型的所有可用映射关系</returns>
        public TypeMap[] FindAllMaps(SqlDbType sqlDbType)
        {
            // All maps registered by this mapper for the SqlDbType are returned, including cloned
            // ones, not only the default.
            return FindAllMaps(Instance, sqlDbType);
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// 返回指定的 SQL 数据类型的默认映射关系
        /// </summary>
        /// <param name="sqlDbType">指定的 SQL 数据类型</param>
        /// <returns>返回指定的 SQL 数据类型的默认映射关系</returns>
        protected TypeMap FindDefaultMap(SqlDbType sqlDbType)
        {
            return this.FindDefaultMap(sqlDbType, false);
        }

        /// <summary>
        /// 返回指定的 SQL 数据类型的默认映射关系
        /// </summary>
        /// <param name="sqlDbType">指定的 SQL 数据类型</param>
        /// <param name="registerIfNotExist">如果不存在，是否建立新的映射关系</param>
        /// <returns>返回指定的 SQL 数据类型的默认映射关系</returns>
        protected TypeMap FindDefaultMap(SqlDbType sqlDbType, bool registerIfNotExist)
        {
            TypeMap map = null;
            // A missing key yields null unless registerIfNotExist is true. In that case a new map
            // is registered and stored as the default, so later calls find it.
            if (defaultMaps.ContainsKey(sqlDbType))
            {
                map = defaultMaps[sqlDbType];
            }
            else if (registerIfNotExist)
            {
                map = RegisterNew(this, sqlDbType);
                defaultMaps.Add(sqlDbType, map);
            }
            return map;
        }

        #endregion protected methods

        #region private methods

        #region RegisterDefaults

        /// <summary>
        /// 注册缺省映射关系
        /// </summary>
        private static void RegisterDefaults()
        {
            // Order matters. SetDefaultMap overwrites earlier entries, so a later call with
            // setAsDefault true replaces the default for the same SqlDbType. For example, the
            // cloned SqlDbType registrations run after the DbType registrations.
            RegisterDefaultsByDbMapper();
            RegisterDefaultsBySqlMapper();
            RegisterDefaultsByTypeMapper();
        }

        /// <summary>
        /// 注册缺省映射关系
        /// </summary>
        /// <param name="type">.NET 数据类型</param>
        /// <param name="sqlDbType">SQL 数据类型</param>
        /// <param name="setAsDefault">是否设置为 SQL 数据类型的默认映射</param>
        /// <returns>返回注册的映射关系</returns>
        private static TypeMap RegisterDefaults(Type type, SqlDbType sqlDbType, bool setAsDefault)
        {
            // The map is the shared default map of the runtime type, created if absent. Adding the
            // SqlDbType entry to it is visible to every lookup that goes through that map.
            TypeMap map = TypeMapper.Instance.FindDefaultMap(type, true);
            map.Add(Instance, sqlDbType);
            if (setAsDefault)
            {
                SetDefaultMap(sqlDbType, map);
            }
            return map;
        }

        /// <summary>
        /// 为 SQL 数据类型建立新的映射关系并关联 .NET 数据类型
        /// </summary>
        /// <param name="type">.NET 数据类型</param>
        /// <param name="sqlDbType">SQL 数据类型</param>
        /// <param name="setAsDefault">是否设置为 SQL 数据类型的默认映射</param>
        /// <returns>返回注册的映射关系</returns>
        private static TypeMap RegisterNewDefaults(Type type, SqlDbType sqlDbType, bool setAsDefault)
        {
            // Unlike the other helpers, this one starts from a fresh SQL map rather than an
            // existing type or DbType map.
            TypeMap map = Instance.RegisterNew(Instance, sqlDbType);
            map.Add(TypeMapper.Instance, type);
            if (setAsDefault)
            {
                SetDefaultMap(sqlDbType, map);
            }
            return map;
        }

        /// <summary>
        /// 注册缺省映射关系
        /// </summary>
        /// <param name="dbType">.NET 的 DbType</param>
        /// <param name="sqlDbType">SQL 数据类型</param>
        /// <param name="setAsDefault">是否设置为 SQL 数据类型的默认映射</param>
        /// <returns>返回注册的映射关系</returns>
        private static TypeMap RegisterDefaults(DbType dbType, SqlDbType sqlDbType, bool setAsDefault)
        {
            // The map is shared with DbTypeMapper, and the SqlDbType entry is added to it in
            // place.
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            map.Add(Instance, sqlDbType);
            if (setAsDefault)
            {
                SetDefaultMap(sqlDbType, map);
            }
            return map;
        }

        /// <summary>
        /// 复制 DbType 的默认映射关系，并以副本注册 SQL 数据类型的映射
        /// </summary>
        /// <param name="dbType">.NET 的 DbType</param>
        /// <param name="sqlDbType">SQL 数据类型</param>
        /// <param name="setAsDefault">是否设置为 SQL 数据类型的默认映射</param>
        /// <returns>返回注册的映射关系</returns>
        private static TypeMap RegisterClonedDefaults(DbType dbType, SqlDbType sqlDbType, bool setAsDefault)
        {
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            // A copy is taken so that adding the SqlDbType entry leaves the DbType's own default
            // map unchanged. Several SqlDbTypes (Binary, Image, Timestamp) then each get their own
            // map built from the same DbType.
            TypeMap clone = map.Clone() as TypeMap;
            clone.Add(Instance, sqlDbType);
            // The clone is registered as a new map of this mapper, so FindAllMaps can list it
            // alongside the shared maps.
            Instance.RegisterNew(clone);
            if (setAsDefault)
            {
                SetDefaultMap(sqlDbType, clone);
            }
            return clone;
        }

        /// <summary>
        /// 注册与 DbType 类型相关联的映射
        /// </summary>
        private static void RegisterDefaultsByDbMapper()
        {
            RegisterDefaults(DbType.AnsiString, SqlDbType.VarChar, true);
            RegisterDefaults(DbType.Binary, SqlDbType.VarBinary, true);
            RegisterDefaults(DbType.Byte, SqlDbType.TinyInt, true);
            RegisterDefaults(DbType.Boolean, SqlDbType.Bit, true);
            RegisterDefaults(DbType.Currency, SqlDbType.Money, true);
            // DateTime is registered with setAsDefault true, and the Date and Time calls pass
            // false. The default for SqlDbType.DateTime is therefore the DateTime map, while Date
            // and Time still gain a DateTime entry.
            RegisterDefaults(DbType.Date, SqlDbType.DateTime, false);
            RegisterDefaults(DbType.DateTime, SqlDbType.DateTime, true);
            RegisterDefaults(DbType.Decimal, SqlDbType.Decimal, true);
            RegisterDefaults(DbType.Double, SqlDbType.Float, true);
            RegisterDefaults(DbType.Guid, SqlDbType.UniqueIdentifier, true);
            RegisterDefaults(DbType.Int16, SqlDbType.SmallInt, true);
            RegisterDefaults(DbType.Int32, SqlDbType.Int, true);
            RegisterDefaults(DbType.Int64, SqlDbType.BigInt, true);
            RegisterDefaults(DbType.Object, SqlDbType.Variant, true);
            RegisterDefaults(DbType.Single, SqlDbType.Real, true);
            RegisterDefaults(DbType.String, SqlDbType.NVarChar, true);
            RegisterDefaults(DbType.Time, SqlDbType.DateTime, false);
            RegisterDefaults(DbType.AnsiStringFixedLength, SqlDbType.Char, true);
            RegisterDefaults(DbType.StringFixedLength, SqlDbType.NChar, true);
            RegisterDefaults(DbType.Xml, SqlDbType.Xml, true);
            RegisterDefaults(DbType.DateTime2, SqlDbType.DateTime2, true);
            RegisterDefaults(DbType.DateTimeOffset, SqlDbType.DateTimeOffset, true);
        }

        /// <summary>
        /// 注册与 SqlDbType 类型相关联的映射
        /// </summary>
        private static void RegisterDefaultsBySqlMapper()
        {
            RegisterClonedDefaults(DbType.Binary, SqlDbType.Binary, true);
            RegisterClonedDefaults(DbType.Binary, SqlDbType.Image, true);
            RegisterClonedDefaults(DbType.String, SqlDbType.NText, true);
            RegisterClonedDefaults(DbType.DateTime, SqlDbType.SmallDateTime, true);
            RegisterClonedDefaults(DbType.Currency, SqlDbType.SmallMoney, true);
            RegisterClonedDefaults(DbType.AnsiString, SqlDbType.Text, true);
            RegisterClonedDefaults(DbType.Binary, SqlDbType.Timestamp, true);
            RegisterClonedDefaults(DbType.Object, SqlDbType.Udt, true);
            RegisterClonedDefaults(DbType.Object, SqlDbType.Structured, true);
            RegisterClonedDefaults(DbType.Date, SqlDbType.Date, true);
            RegisterClonedDefaults(DbType.Time, SqlDbType.Time, true);
        }

        /// <summary>
        /// 注册与 .NET 类型相关联的映射
        /// </summary>
        private static void RegisterDefaultsByTypeMapper()
        {
            // These run after the DbType registrations and map unsigned types to wider SQL types
            // without replacing the signed defaults for Int, BigInt and Decimal.
            RegisterDefaults(DbType.UInt16, SqlDbType.Int, false);
            RegisterDefaults(DbType.UInt32, SqlDbType.BigInt, false);
            RegisterDefaults(DbType.UInt64, SqlDbType.Decimal, false);
        }

        #endregion RegisterDefaults

        /// <summary>
        /// 设置指定类型的映射关系
        /// </summary>
        /// <param name="sqlDbType">指定类型</param>
        /// <param name="map">指定的映射关系</param>
        private static void SetDefaultMap(SqlDbType sqlDbType, TypeMap map)
        {
            // Overwriting is intended, since it lets later registrations replace earlier defaults.
            if (defaultMaps.ContainsKey(sqlDbType))
            {
                defaultMaps[sqlDbType] = map;
            }
            else
            {
                defaultMaps.Add(sqlDbType, map);
            }
        }

        #endregion private methods
    }
}
