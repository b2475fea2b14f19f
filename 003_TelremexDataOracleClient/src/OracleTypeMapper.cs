using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

using Telremex.Data.Common;

namespace Telremex.Data.OracleClient {
  /// <summary>Defines an .NET/Oracle and a ADO.NET type mapper.</summary>
  public class OracleTypeMapper : DbTypeMapper
  {
    #region Static Fields and Constants
    private static readonly string MapID = typeof(OracleTypeMapper).FullName;
    private static Dictionary<OracleType, TypeMap> DefaultMaps = null;
    private static OracleTypeMapper Mapper = null;
    #endregion // Static Fields and Constants

    #region Static Constructors
    /// <summary>
    /// The static constructor fills DefaultMaps through Instance, so the singleton is created here,
    /// before any caller can reach the getter.
    /// </summary>
    static OracleTypeMapper()
    {
      DefaultMaps = new Dictionary<OracleType, TypeMap>();

      //  Map default OracleType with CLR type and DbType.
      RegisterDefault(DbType.AnsiString, OracleType.VarChar, true);
      RegisterDefault(DbType.Binary, OracleType.Raw, true);
      RegisterDefault(DbType.Byte, OracleType.Byte, true);
      RegisterDefault(DbType.Boolean, OracleType.Byte, false);
      RegisterDefault(DbType.Currency, OracleType.Number, true);
      RegisterDefault(DbType.Date, OracleType.DateTime, true);
      RegisterDefault(DbType.DateTime, OracleType.DateTime, false);
      RegisterDefault(DbType.Decimal, OracleType.Number, false);
      RegisterDefault(DbType.Double, OracleType.Double, true);
      RegisterDefault(DbType.Guid, OracleType.Raw, false);
      RegisterDefault(DbType.Int16, OracleType.Int16, true);
      RegisterDefault(DbType.Int32, OracleType.Int32, true);
      RegisterDefault(DbType.Int64, OracleType.Number, false);
      RegisterDefault(DbType.Object, OracleType.Blob, true);
      RegisterDefault(DbType.SByte, OracleType.SByte, true);
      RegisterDefault(DbType.Single, OracleType.Float, true);
      RegisterDefault(DbType.String, OracleType.NVarChar, true);
      RegisterDefault(DbType.Time, OracleType.DateTime, false);
      RegisterDefault(DbType.UInt16, OracleType.UInt16, true);
      RegisterDefault(DbType.UInt32, OracleType.UInt32, true);
      RegisterDefault(DbType.UInt64, OracleType.Number, false);
      RegisterDefault(DbType.VarNumeric, OracleType.Number, false);
      RegisterDefault(DbType.AnsiStringFixedLength, OracleType.Char, true);
      RegisterDefault(DbType.StringFixedLength, OracleType.NChar, true);

      // RegisterNew clones the DbType's default map, so these Oracle types gain a map of their own
      // without changing what the DbType maps to by default.
      RegisterNew(DbType.Binary, OracleType.BFile, true);
      RegisterNew(DbType.AnsiString, OracleType.Clob, true);
      RegisterNew(DbType.Object, OracleType.Cursor, true);
      RegisterNew(DbType.Object, OracleType.IntervalDayToSecond, true);
      // IntervalYearToMonth takes a clone of the Int32 map, so its default .NET type and DbType
      // are those of Int32.
      RegisterNew(DbType.Int32, OracleType.IntervalYearToMonth, true);
      RegisterNew(DbType.Binary, OracleType.LongRaw,  true);
      RegisterNew(DbType.AnsiString, OracleType.LongVarChar, true);
      RegisterNew(DbType.String, OracleType.NClob, true);
      RegisterNew(DbType.AnsiString, OracleType.RowId, true);
      RegisterNew(DbType.DateTime, OracleType.Timestamp, true);
      RegisterNew(DbType.DateTime, OracleType.TimestampLocal, true);
      RegisterNew(DbType.DateTime, OracleType.TimestampWithTZ, true);
    }
    #endregion // Static Constructors

    /// <summary>Gets the singleton instance of this class.</summary>
    /// <value>The singleton instance of OracleTypeMapper class.</value>
    public static OracleTypeMapper Instance
    {
      get
      {
        // The check is not locked; two threads may each create a mapper, and the last assignment
        // wins.
        if (Mapper == null)
        {
          Mapper = new OracleTypeMapper();
        }

        return Mapper;
      }
    }

    #region Constructors
    /// <summary>Initializes a new instance of OracleTypeMapper class.</summary>
    protected OracleTypeMapper(): base(MapID)
    {
    }
    #endregion // Constructors

    #region Methods
    /// <summary>Gets the default .NET type to which the specified OracleType can be converted.</summary>
    /// <param name="oracleType">The OracleType supported to convert.</param>
    /// <returns>The default .NET Type to which the OracleType can be converted.</returns>
    public Type GetDefaultType(OracleType oracleType)
    {
      Type oraType = null;
      TypeMap map = FindDefaultMap(oracleType);
      if (map != null)
      {
        // Returns null when the Oracle type has no default map or the map holds no entry for
        // TypeMapper.
        oraType = (map[TypeMapper.Instance.MapperID]) as Type;
      }

      return oraType;
    }

    /// <summary>Gets the default ADO.NET DbType enumeration for the specified Oracle data type.</summary>
    /// <param name="oracleType">The OracleType supported to convert.</param>
    /// <returns>One of the DbType values.</returns>
    public DbType GetDefaultDbType(OracleType oracleType)
    {
      // Falls back to DbType.Object when no default map exists for the Oracle type.
      DbType dbType = DbType.Object;
      TypeMap map = FindDefaultMap(oracleType);
      if (map != null)
      {
        dbType = (DbType)map[DbTypeMapper.Instance.MapperID];
      }

      return dbType;
    }

    /// <summary>Gets the default Oracle type enumeration for the specified CLR Type.</summary>
    /// <param name="type">The .NET Type to convert from.</param>
    /// <returns>One of the OracleType values.</returns>
    public OracleType GetDefaultOracleType(Type type)
    {
      // Falls back to VarChar when the CLR type has no default map.
      OracleType oracleType = OracleType.VarChar;
      TypeMap map = this.FindDefaultMap(type);
      if (map != null)
      {
        oracleType = (OracleType)map[OracleTypeMapper.Instance.MapperID];
      }

      return oracleType;
    }

    /// <summary>Gets the default Oracle type enumeration for the specified ADO.NET DbType value.</summary>
    /// <param name="dbType">The DbType value to convert from.</param>
    /// <returns>One of the OracleType values.</returns>
    public OracleType GetDefaultOracleType(DbType dbType)
    {
      // Falls back to VarChar when the DbType has no default map.
      OracleType oracleType = OracleType.VarChar;
      TypeMap map = this.FindDefaultMap(dbType);
      if (map != null)
      {
        oracleType = (OracleType)map[OracleTypeMapper.Instance.MapperID];
      }

      return oracleType;
    }

    /// <summary>Gets all type maps to which the specified OracleType value can be converted.</summary>
    /// <param name="oracleType">The OracleType value to convert from.</param>
    /// <returns>All type maps to which the specifed OracleType value can be converted.</returns>
    public TypeMap[] FindAllMaps(OracleType oracleType)
    {
      return base.FindAllMaps(OracleTypeMapper.Instance, oracleType);
    }

    /// <summary>Gets the default Oracle-to-.NET(and DbType) TypeMap for the specified OracleType value.</summary>
    /// <param name="oracleType">The OracleType value to get the default map.</param>
    /// <returns>An instance of TypeMap class.</returns>
    /// <remarks>The return value can be a null reference if not find.</remarks>
    protected TypeMap FindDefaultMap(OracleType oracleType)
    {
      return FindDefaultMap(oracleType, false);
    }

    /// <summary>Gets the default Oracle-to-.NET(and DbType) TypeMap for the specified OracleType value.</summary>
    /// <param name="oracleType">The OracleType value to get the default map.</param>
    /// <param name="registerIfNotExist">true register the new TypeMap object based on the specified OracleType value if not find; otherwise, false.</param>
    /// <returns>An instance of TypeMap class.</returns>
    /// <remarks>The return value can be a null reference if not find.</remarks>
    protected TypeMap FindDefaultMap(OracleType oracleType, bool registerIfNotExist)
    {
      TypeMap map = null;
      // With registerIfNotExist false a missing Oracle type yields null and DefaultMaps is left
      // unchanged.
      if (DefaultMaps.ContainsKey(oracleType))
      {
        map = DefaultMaps[oracleType];
      }
      else if (registerIfNotExist)
      {
        // A new map is created and stored as the default, so later lookups for this Oracle type
        // return the same instance.
        map = RegisterNew(this, oracleType);
        DefaultMaps.Add(oracleType, map);
      }

      return map;
    }
    #endregion // Methods

    #region Entry Helper Methods
    private static TypeMap RegisterDefault(Type sqlType, OracleType OracleType,
      bool reverse)
    {
      // Passing true makes sure the CLR type has a default map, so Add never runs on null.
      TypeMap map = Instance.FindDefaultMap(sqlType, true);
      map.Add(Instance, OracleType);

      //  Make the TypeMap the default map of the OracleType.
      if (reverse)
      {
        RegisterOracleType(OracleType, map);
      }

      return map;
    }

    private static TypeMap RegisterNew(Type sqlType, OracleType OracleType,
      bool register)
    {
      // The new map is registered for the Oracle type and then linked to the CLR type, without
      // touching the CLR type's own default map.
      TypeMap map = Instance.RegisterNew(Instance, OracleType);
      map.Add(TypeMapper.Instance, sqlType);

      //  Make the TypeMap the default map of the OracleType.
      if (register)
      {
        RegisterOracleType(OracleType, map);
      }

      return map;
    }

    private static TypeMap RegisterDefault(DbType dbType, OracleType oracleType,
      bool reverse)
    {
      TypeMap map = Instance.FindDefaultMap(dbType, true);
      map.Add(Instance, oracleType);

      if (reverse)
      {
        RegisterOracleType(oracleType, map);
      }

      return map;
    }

    private static TypeMap RegisterNew(DbType dbType, OracleType oracleType,
      bool register)
    {
      // Cloning keeps the DbType's default map free of the added Oracle entry; the clone holds
      // both the DbType data and the new Oracle type.
      TypeMap newMap = (Instance.FindDefaultMap(dbType, true)).Clone() as TypeMap;
      newMap.Add(Instance, oracleType);
      Instance.RegisterNew(newMap);

      if (register)
      {
        RegisterOracleType(oracleType, newMap);
      }

      return newMap;
    }

    private static void RegisterOracleType(OracleType oracleType, TypeMap map)
    {
      // Overwrites any earlier default, so the last registration with reverse or register true
      // decides the reverse mapping.
      if (DefaultMaps.ContainsKey(oracleType))
      {
        DefaultMaps[oracleType] = map;
      }
      else
      {
        DefaultMaps.Add(oracleType, map);
      }
    }
    #endregion // Entry Helper Methods
  }
}
