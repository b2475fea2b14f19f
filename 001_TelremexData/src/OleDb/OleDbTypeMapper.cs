/*
 * Maps OleDbType codes to and from DbType and .NET types by adding OleDbType entries to TypeMap
 * objects that the DbTypeMapper and TypeMapper registries also hold. The static constructor builds
 * a private dictionary from each OleDbType to its default map, seeded from a fixed table of DbType
 * pairs plus cloned maps for extra OleDbType aliases. Lookups read that dictionary when given an
 * OleDbType, or the base registries when given a DbType or Type, then index the found map by a
 * mapper's ID to get the counterpart value. When no map is found they fall back to Variant,
 * DbType.Object or null. OleDbDataFactory calls GetDefaultOleDbType(DbType) to choose the
 * OleDbType of each value component it creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
    /// <summary>
    ///   提供在表示一个值的 <see cref = "OleDbType" /> 和指定的 .NET Framework 类型之间映射的行为
    /// </summary>
    public class OleDbTypeMapper : DbTypeMapper
    {
        #region  字段

        /// <summary>
        ///   返回基于此类型的唯一标识符
        /// </summary>
        /// <remarks>
        ///   默认实现使用此类型的名称作为映射器的标识符
        /// </remarks>
        private static readonly string RegisterID = typeof (OleDbTypeMapper).FullName;

        /// <summary>
        ///   缓存
        /// </summary>
        private static Dictionary<OleDbType, TypeMap> oleDbTypeMap;

        /// <summary>
        ///   私有的静态类型映射器的实例
        /// </summary>
        private static OleDbTypeMapper instance;

        #endregion

        #region  构造函数
        /// <summary>
        ///   初始化 <see cref = "OleDbTypeMapper" /> 类
        /// </summary>
        static OleDbTypeMapper()
        {
            // RegisterID is already set by its field initializer before this body runs. The cache
            // must exist before InitializeMaps, because every registration writes into it through
            // Register.
            oleDbTypeMap = null;
            // The Instance getter is first called from inside InitializeMaps, so the shared
            // instance is created there, on demand, while the maps are built.
            instance = null;
            InitializeCache();
            InitializeMaps();
        }

        /// <summary>
        ///   初始化 <see cref = "OleDbTypeMapper" /> 类
        /// </summary>
        protected OleDbTypeMapper() : base(RegisterID)
        {
        }

        #endregion

        #region  属性
        /// <summary>
        ///   返回 <see cref = "OleDbTypeMapper" /> 类的一个共享的实例
        /// </summary>
        public static OleDbTypeMapper Instance
        {
            get
            {
                // Lazy creation without locking; after the static constructor has run, this branch
                // is already skipped, because InitializeMaps has created the instance.
                if (instance == null)
                {
                    instance = new OleDbTypeMapper();
                }
                return instance;
            }
        }
        #endregion

        #region  方法
        /// <summary>
        ///   返回表示值的 <see cref = "OleDbType" /> 的默认的 .NET Framework 类型
        /// </summary>
        /// <param name = "oleDbType">
        ///   值的 <see cref = "OleDbType" />
        /// </param>
        /// <returns>
        ///   表示值的 <see cref = "OleDbType" /> 的默认的 .NET Framework 类型
        /// </returns>
        public Type GetDefaultType(OleDbType oleDbType)
        {
            Type type = null;

            // Only reads the OleDbType cache and never registers, so an OleDbType that is not in
            // the table gives a null map and a null type.
            TypeMap map = FindDefaultMap(oleDbType);
            if (map != null)
            {
                // The "as" cast gives null instead of throwing when the map holds no Type under
                // the TypeMapper's ID.
                type = map[TypeMapper.Instance.MapperID] as Type;
            }
            
            return type;
        }

        /// <summary>
        ///   返回表示值的 <see cref="OleDbType"/> 的默认的 <see cref="DbType"/>
        /// </summary>
        /// <param name="oleDbType">
        ///   值的 <see cref="OleDbType"/>
        /// </param>
        /// <returns>
        ///   表示值的 <see cref="OleDbType"/> 的默认的 <see cref="DbType"/>
        /// </returns>
        public DbType GetDefaultDbType(OleDbType oleDbType)
        {
            // DbType.Object is the result when the OleDbType has no cached map.
            DbType dbType = DbType.Object;

            TypeMap map = FindDefaultMap(oleDbType);
            if (map != null)
            {
                dbType = (DbType) map[DbTypeMapper.Instance.MapperID];
            }

            return dbType;
        }

        /// <summary>
        ///   返回指定的 .NET Framework 类型默认表示的 <see cref = "OleDbType" />
        /// </summary>
        /// <param name = "type">
        ///   .NET Framework 类型
        /// </param>
        /// <returns>
        ///   返回指定的 .NET Framework 类型默认表示的 <see cref = "OleDbType" />
        /// </returns>
        public OleDbType GetDefaultOleDbType(Type type)
        {
            // Variant is the fallback for a .NET type with no default map.
            OleDbType oleDbType = OleDbType.Variant;

            TypeMap map = FindDefaultMap(type);
            if (map != null)
            {
                oleDbType = (OleDbType)map[Instance.MapperID];
            }

            return oleDbType;
        }

        /// <summary>
        ///   返回与指定查询值类型对应的默认的 <see cref = "OleDbType" />
        /// </summary>
        /// <param name = "dbType">
        ///   查询值的 <see cref = "DbType" />
        /// </param>
        /// <returns>
        ///   返回与指定查询值类型对应的默认的 <see cref = "OleDbType" />
        /// </returns>
        public OleDbType GetDefaultOleDbType(DbType dbType)
        {
            OleDbType oleDbType = OleDbType.Variant;

            // Looks up the DbType's default map in the base registry. For example, DbType.Int32
            // finds the map to which InitializeMaps added OleDbType.Integer, so Integer is
            // returned. DbType.Xml gives VarWChar, because its false flag only kept it out of the
            // reverse cache.
            TypeMap map = base.FindDefaultMap(dbType);
            if (map != null)
            {
                oleDbType = (OleDbType)map[OleDbTypeMapper.Instance.MapperID];
            }
            
            return oleDbType;
        }
        /// <summary>
        ///   返回基于指定类型代码的所有已注册的类型映射
        /// </summary>
        /// <param name="oleDbType">
        ///   类型代码
        /// </param>
        /// <returns>
        ///   类型映射的列表
        /// </returns>
        public TypeMap[] FindAllMaps(OleDbType oleDbType)
        {
            return base.FindAllMaps(Instance, oleDbType);
        }

        /// <summary>
        ///   返回指定类型代码的默认的类型映射
        /// </summary>
        /// <param name="oleDbType">
        ///   类型代码
        /// </param>
        /// <returns>
        ///   返回找到的类型映射，如果映射不存在，则返回 null
        /// </returns>
        protected TypeMap FindDefaultMap(OleDbType oleDbType)
        {
            // Passing false keeps plain lookups from adding entries to the cache.
            return FindDefaultMap(oleDbType, false);
        }

        /// <summary>
        ///   返回指定类型代码的默认的类型映射
        /// </summary>
        /// <param name="oleDbType">
        ///   类型代码
        /// </param>
        /// <param name="registerIfNotExist">
        ///   指示如果映射不存在是否注册一个新的默认映射
        /// </param>
        /// <returns>
        ///   返回找到的类型映射，如果映射不存在，则返回 null 或者新注册的类型映射
        /// </returns>
        protected TypeMap FindDefaultMap(OleDbType oleDbType, bool registerIfNotExist)
        {
            TypeMap map = null;

            if (oleDbTypeMap.ContainsKey(oleDbType))
            {
                map = oleDbTypeMap[oleDbType];
            }
            else if (registerIfNotExist)
            {
                // Creates a new map tied to this mapper and caches it, so later lookups of the
                // same OleDbType return this map.
                map = RegisterNew(this, oleDbType);
                oleDbTypeMap.Add(oleDbType, map);
            }

            return map;
        }
        private static void InitializeCache()
        {
            oleDbTypeMap = new Dictionary<OleDbType, TypeMap>();
        }
        private static void InitializeMaps()
        {
            // Each pair adds the OleDbType to the DbType's default map and, when the flag is true,
            // makes that map the OleDbType's default. The order matters because Register
            // overwrites: String and Xml both use VarWChar, and only String passes true, so
            // VarWChar keeps pointing to the String map.
            RegisterNew(DbType.AnsiString, OleDbType.VarChar, true);
            RegisterNew(DbType.Binary, OleDbType.VarBinary, true);
            RegisterNew(DbType.Byte, OleDbType.UnsignedTinyInt, true);
            RegisterNew(DbType.Boolean, OleDbType.Boolean, true);
            RegisterNew(DbType.Currency, OleDbType.Currency, true);
            RegisterNew(DbType.Date, OleDbType.DBDate, true);
            RegisterNew(DbType.DateTime, OleDbType.DBTimeStamp, true);
            RegisterNew(DbType.Decimal, OleDbType.Decimal, true);
            RegisterNew(DbType.Double, OleDbType.Double, true);
            RegisterNew(DbType.Guid, OleDbType.Guid, true);
            RegisterNew(DbType.Int16, OleDbType.SmallInt, true);
            RegisterNew(DbType.Int32, OleDbType.Integer, true);
            RegisterNew(DbType.Int64, OleDbType.BigInt, true);
            RegisterNew(DbType.Object, OleDbType.Variant, true);
            RegisterNew(DbType.SByte, OleDbType.TinyInt, true);
            RegisterNew(DbType.Single, OleDbType.Single, true);
            RegisterNew(DbType.String, OleDbType.VarWChar, true);
            RegisterNew(DbType.Time, OleDbType.DBTime, true);
            RegisterNew(DbType.UInt16, OleDbType.UnsignedSmallInt, true);
            RegisterNew(DbType.UInt32, OleDbType.UnsignedInt, true);
            RegisterNew(DbType.UInt64, OleDbType.UnsignedBigInt, true);
            RegisterNew(DbType.VarNumeric, OleDbType.VarNumeric, true);
            RegisterNew(DbType.AnsiStringFixedLength, OleDbType.Char, true);
            RegisterNew(DbType.StringFixedLength, OleDbType.WChar, true);
            RegisterNew(DbType.Xml, OleDbType.VarWChar, false);

            // Aliases take a clone of the DbType's default map, so the OleDbType is added to the
            // copy and not to the default map. DbType.DateTime therefore still maps to
            // DBTimeStamp, while OleDbType.Date and Filetime each get their own map that was
            // copied from the DateTime map.
            RegisterClone(DbType.Object, OleDbType.Empty, true);
            RegisterClone(DbType.DateTime, OleDbType.Date, true);
            RegisterClone(DbType.String, OleDbType.BSTR, true);
            RegisterClone(DbType.Object, OleDbType.IDispatch, true);
            RegisterClone(DbType.Int32, OleDbType.Error, true);
            RegisterClone(DbType.Object, OleDbType.IUnknown, true);
            RegisterClone(DbType.DateTime, OleDbType.Filetime, true);
            RegisterClone(DbType.Binary, OleDbType.Binary, true);
            RegisterClone(DbType.Decimal, OleDbType.Numeric, true);
            RegisterClone(DbType.Object, OleDbType.PropVariant, true);
            RegisterClone(DbType.AnsiString, OleDbType.LongVarChar, true);
            RegisterClone(DbType.String, OleDbType.LongVarWChar, true);
            RegisterClone(DbType.Binary, OleDbType.LongVarBinary, true);
        }

        /// <summary>
        /// Adds the OleDbType to the default map of a .NET type, creating that map if it does not
        /// exist, and optionally caches it as the OleDbType's default.
        /// </summary>
        private static TypeMap RegisterNew(Type type, OleDbType oleDbType, bool isDefault)
        {
            TypeMap map = TypeMapper.Instance.FindDefaultMap(type, true);

            map.Add(Instance, oleDbType);
            if (isDefault)
            {
                Register(oleDbType, map);
            }

            return map;
        }

        private static TypeMap RegisterNew(OleDbType oleDbType, Type type, bool isDefault)
        {
            // Starts from a fresh map tied to this mapper rather than an existing one, then adds
            // the .NET type to it under the TypeMapper.
            TypeMap map = Instance.RegisterNew(Instance, oleDbType);

            map.Add(TypeMapper.Instance, type);
            if (isDefault)
            {
                Register(oleDbType, map);
            }

            return map;
        }

        private static TypeMap RegisterNew(DbType dbType, OleDbType oleDbType, bool isDefault)
        {
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);

            map.Add(Instance, oleDbType);
            if (isDefault)
            {
                Register(oleDbType, map);
            }

            return map;
        }

        private static TypeMap RegisterClone(DbType dbType, OleDbType oleDbType, bool isDefault)
        {
            TypeMap defaultMap = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            TypeMap map = defaultMap.Clone() as TypeMap;

            map.Add(Instance, oleDbType);
            // Registers the clone with this mapper through the base registry, so it appears as one
            // of the OleDbType's maps as well as in the cache.
            Instance.RegisterNew(map);
            if (isDefault)
            {
                Register(oleDbType, map);
            }

            return map;
        }

        private static void Register(OleDbType oleDbType, TypeMap map)
        {
            // Insert-or-replace: a later default registration for the same OleDbType wins over an
            // earlier one.
            if (oleDbTypeMap.ContainsKey(oleDbType))
            {
                oleDbTypeMap[oleDbType] = map;
            }
            else
            {
                oleDbTypeMap.Add(oleDbType, map);
            }
        }
        #endregion
    }
}
