/*
 * Keeps a single mapper that links OleDbType values with DbType values and CLR types through
 * TypeMap objects shared with DbTypeMapper and TypeMapper. The static constructor first creates a
 * dictionary of default maps keyed by OleDbType and then fills it in two groups. The first group
 * attaches an OleDbType to the existing default map of a DbType, so one map links all three kinds
 * of type. The second group gives provider-specific OleDbTypes a copied DbType map of their own.
 * Lookups find a map by OleDbType, DbType or Type, read the entry stored under the wanted mapper's
 * MapperID, and return a fixed fallback when no map is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using System.Linq;
using System.Data.OleDb;

namespace Telremex.Data.OleDb.Common
{
    /// <summary>
    /// <see cref="OleDbType"/>é¡å‹æ˜ å°„å™¨ã€‚
    /// </summary>
    public class OleDbTypeMapper : DbTypeMapper
    {
        #region Members

        /// <summary>
        /// Passed to the base constructor as this mapper's identifier; OleDbType entries are later
        /// read back from maps with Instance.MapperID.
        /// </summary>
        private static readonly string MAPPER_ID = typeof(OleDbTypeMapper).FullName;

        /// <summary>
        /// Holds the default map for each OleDbType. When several registrations touch the same
        /// OleDbType, the last one stored by SetDefaultMap wins.
        /// </summary>
        private static Dictionary<OleDbType, TypeMap> defaultMaps = null;
        private static OleDbTypeMapper instance = null;

        #endregion


        #region Static Members

        /// <summary>
        /// èŽ·å–å”¯ä¸€å®žä¾‹ã€‚
        /// </summary>
        public static OleDbTypeMapper Instance
        {
            get
            {
                // Created on first read, without locking. The static constructor already reads
                // Instance while it registers maps, so the instance exists before any outside
                // call.
                if (null == instance)
                {
                    instance = new OleDbTypeMapper();
                }
                return instance;
            }
        }


        /// <summary>
        /// å”¯ä¸€æž„é€ å‡½æ•°ã€‚
        /// </summary>
        static OleDbTypeMapper()
        {
            // The order matters: InitializeMaps writes into defaultMaps through SetDefaultMap, so
            // the dictionary must be created first.
            InitializeMembers();
            InitializeMaps();
        }


        private static void InitializeMembers()
        {
            // åˆå§‹åŒ–é™æ€å˜é‡
            defaultMaps = new Dictionary<OleDbType, TypeMap>();
        }


        private static void InitializeMaps()
        {
            // åˆå§‹åŒ–DbType-OleDbTypeæ˜ å°„é›†
            RegisterNew(DbType.AnsiString, OleDbType.VarChar, true);
            // Each call in this group adds the OleDbType to the DbType's default map, and with
            // true also makes that map the OleDbType's default. For example,
            // GetDefaultDbType(OleDbType.VarBinary) gives DbType.Binary and
            // GetDefaultOleDbType(DbType.Binary) gives OleDbType.VarBinary.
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
            // Registered with false, so the DbType.Xml map gains a VarWChar entry but VarWChar's
            // default stays the DbType.String map set above. As a result,
            // GetDefaultDbType(OleDbType.VarWChar) gives String while
            // GetDefaultOleDbType(DbType.Xml) gives VarWChar.
            RegisterNew(DbType.Xml, OleDbType.VarWChar, false);

            // åˆå§‹åŒ–OleDbType-DbType-Typeæ˜ å°„é›†
            RegisterClone(DbType.Object, OleDbType.Empty, true);
            // Each clone copies the DbType's default map and adds the OleDbType to the copy,
            // leaving the DbType's own default map alone. After this line,
            // GetDefaultDbType(OleDbType.Date) gives DateTime while
            // GetDefaultOleDbType(DbType.DateTime) still gives DBTimeStamp.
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
        /// Looks up the CLR type's default map in TypeMapper and adds the OleDbType to it. With
        /// register set to true, that shared map also becomes the OleDbType's default.
        /// </summary>
        private static TypeMap RegisterNew(Type type, OleDbType oleDbType, bool register)
        {
            TypeMap map = TypeMapper.Instance.FindDefaultMap(type, true);
            map.Add(Instance, oleDbType);

            if (register)
            {
                SetDefaultMap(oleDbType, map);
            }

            return map;
        }


        /// <summary>
        /// Starts from a new map registered with this mapper for the OleDbType and then attaches
        /// the CLR type. Unlike RegisterNew, the OleDbType therefore gets a map not shared with an
        /// existing DbType or Type map.
        /// </summary>
        private static TypeMap RegisterType(Type type, OleDbType oleDbType, bool register)
        {
            TypeMap map = Instance.RegisterNew((TypeMapper)Instance, (object)oleDbType);
            map.Add(TypeMapper.Instance, type);

            if (register)
            {
                SetDefaultMap(oleDbType, map);
            }

            return map;
        }


        private static TypeMap RegisterNew(DbType dbType, OleDbType oleDbType, bool register)
        {
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            map.Add(Instance, oleDbType);

            if (register)
            {
                SetDefaultMap(oleDbType, map);
            }

            return map;
        }


        private static TypeMap RegisterClone(DbType dbType, OleDbType oleDbType, bool register)
        {
            TypeMap map = DbTypeMapper.Instance.FindDefaultMap(dbType, true);
            // The copy is recorded with this mapper through Instance.RegisterNew, so it exists
            // apart from defaultMaps, and the source map is never modified.
            TypeMap map4oleDbType = map.Clone() as TypeMap;
            map4oleDbType.Add(Instance, oleDbType);
            Instance.RegisterNew(map4oleDbType);

            if (register)
            {
                SetDefaultMap(oleDbType, map4oleDbType);
            }

            return map4oleDbType;
        }


        /// <summary>
        /// Inserts or replaces, so a later registration for the same OleDbType overrides an earlier
        /// default instead of throwing on the duplicate key.
        /// </summary>
        private static void SetDefaultMap(OleDbType oleDbType, TypeMap map)
        {
            if (defaultMaps.ContainsKey(oleDbType))
            {
                defaultMaps[oleDbType] = map;
            }
            else
            {
                defaultMaps.Add(oleDbType, map);
            }
        }

        #endregion


        #region Methods

        protected OleDbTypeMapper()
            : base(MAPPER_ID)
        {
        }


        /// <summary>
        /// çŠæŸ„æŒ‡å®š<see cref="OleDbType"/>å€¼çš„é»˜è®¤<see cref="System.Type"/>å€¼ã€‚
        /// </summary>
        /// <param name="oleDbType"><see cref="OleDbType"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®š<see cref="OleDbType"/>å€¼çš„é»˜è®¤<see cref="System.Type"/>å€¼ã€‚</returns>
        public Type GetDefaultType(OleDbType oleDbType)
        {
            // Stays null when the OleDbType has no default map, and also when the map's entry
            // under TypeMapper's ID is not a Type, because of the as cast.
            Type type = null;
            TypeMap map = FindDefaultMap(oleDbType);

            if (map != null)
            {
                type = map[TypeMapper.Instance.MapperID] as Type;
            }

            return type;
        }


        /// <summary>
        /// ä»ŽæŒ‡å®šçš„<paramref name="oleDbType"/>å€¼ç¡®å®šå…¶å¯¹åº”çš„ç¼ºçœ<see cref="OleDbType"/>å€¼ã€‚
        /// </summary>
        /// <param name="oleDbType"><see cref="OleDbType"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®š<see cref="OleDbType"/>éœ€è¦ç¼ºçœçš„<see cref="DbType"/>å€¼ã€‚</returns>
        public DbType GetDefaultDbType(OleDbType oleDbType)
        {
            // DbType.Object is the fallback for an OleDbType with no default map. FindDefaultMap
            // is called without registering, so this lookup never adds entries.
            DbType dbType = DbType.Object;
            TypeMap map = FindDefaultMap(oleDbType);

            if (map != null)
            {
                dbType = (DbType)map[DbTypeMapper.Instance.MapperID];
            }

            return dbType;
        }


        /// <summary>
        /// ä»ŽæŒ‡å®šçš„<paramref name="type"/>å€¼ç¡®å®šå…¶å¯¹åº”çš„ç¼ºçœ<see cref="OleDbType"/>å€¼ã€‚
        /// </summary>
        /// <param name="type"><see cref="System.Type"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®š<see cref="System.Type"/>å€¼çš„ç¼ºçœ<see cref="OleDbType"/>å€¼ã€‚</returns>
        public OleDbType GetDefaultOleDbType(Type type)
        {
            // OleDbType.Variant is returned when the CLR type has no default map. This lookup by
            // Type comes from the base mapper, not from defaultMaps.
            OleDbType oleDbType = OleDbType.Variant;
            TypeMap map = FindDefaultMap(type);

            if (map != null)
            {
                oleDbType = (OleDbType)map[Instance.MapperID];
            }

            return oleDbType;
        }


        /// <summary>
        /// ä»ŽæŒ‡å®šçš„<paramref name="dbType"/>å€¼ç¡®å®šå…¶å¯¹åº”çš„ç¼ºçœ<see cref="OleDbType"/>å€¼ã€‚
        /// </summary>
        /// <param name="dbType"><see cref="DbType"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®š<see cref="DbType"/>å€¼éœ€è¦ç¼ºçœçš„<see cref="OleDbType"/>å€¼ã€‚</returns>
        public OleDbType GetDefaultOleDbType(DbType dbType)
        {
            OleDbType oleDbType = OleDbType.Variant;
            // Uses the DbType default maps kept by the base mapper. For example, DbType.Date gives
            // OleDbType.DBDate through the registration in InitializeMaps.
            TypeMap map = base.FindDefaultMap(dbType);

            if (map != null)
            {
                oleDbType = (OleDbType)map[Instance.MapperID];
            }

            return oleDbType;
        }


        /// <summary>
        /// æŸ¥æ‰¾æŒ‡å®šç±»åž‹çš„æ‰€æœ‰æ˜ å°„ã€‚
        /// </summary>
        /// <param name="oleDbType"><see cref="OleDbType"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®šç±»åž‹çš„æ‰€æœ‰æ˜ å°„ã€‚</returns>
        public TypeMap[] FindAllMaps(OleDbType oleDbType)
        {
            // Unlike FindDefaultMap, which reads only defaultMaps, this defers to the base search
            // and passes this mapper as the key mapper.
            return FindAllMaps(Instance, oleDbType);
        }

        #endregion


        #region Functions

        /// <summary>
        /// èŽ·å–æŒ‡å®šç±»åž‹çš„é»˜è®¤æ˜ å°„ã€‚
        /// </summary>
        /// <param name="oleDbType"><see cref="OleDbType"/>å€¼ã€‚</param>
        /// <returns>æŒ‡å®šç±»åž‹çš„é»˜è®¤æ˜ å°„ã€‚</returns>
        protected TypeMap FindDefaultMap(OleDbType oleDbType)
        {
            // Used by the public getters. Passing false means a missing OleDbType yields null and
            // is never registered.
            return FindDefaultMap(oleDbType, false);
        }


        /// <summary>
        /// èŽ·å–æŒ‡å®šç±»åž‹çš„é»˜è®¤æ˜ å°„ã€‚
        /// </summary>
        /// <param name="oleDbType"><see cref="OleDbType"/>å€¼ã€‚</param>
        /// <param name="registerIfNotExist">å¦‚æžœä¸å­˜åœ¨æŒ‡å®šçš„<paramref name="oleDbType"/>çš„æ˜ å°„ï¼Œæ˜¯å¦æ–°å»ºä¸€ä¸ªç±»åž‹æ˜ å°„ã€‚</param>
        /// <returns>æŒ‡å®šç±»åž‹çš„é»˜è®¤æ˜ å°„ã€‚</returns>
        protected TypeMap FindDefaultMap(OleDbType oleDbType, bool registerIfNotExist)
        {
            TypeMap map = null;
            
            // Only the default map is consulted here, so a cloned map registered with false would
            // not be found through this method.
            if (defaultMaps.ContainsKey(oleDbType))
            {
                map = defaultMaps[oleDbType];
            }
            else if (registerIfNotExist)
            {
                // Creates a new map for this OleDbType through the mapper's RegisterNew and stores
                // it as the default, so later lookups return it instead of null.
                map = RegisterNew((TypeMapper)this, (object)oleDbType);
                defaultMaps.Add(oleDbType, map);
            }

            return map;
        }

        #endregion
    }
}
