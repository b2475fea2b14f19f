/*
 * Wraps a Parameter as an Oracle bind parameter for a SQL container. On construction it picks a
 * base name, either newly generated or the parameter's own name when fixed. It asks the Oracle
 * data factory to turn that name into a bind name and a marker for the SQL text. When the
 * component is marked changed, ComponentSqlBuilder builds an OracleParameter from the Parameter's
 * direction, mapped type, size and value. It then registers the marker text and that parameter
 * with the container and clears the changed flag.
 */
using System.Data;
using System.Data.Common;
using System.ComponentModel;

using Telremex.Data;
using Telremex.Data.Common;

using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Common
{
    public class OracleParameterComponent: ParameterComponent
    {
        #region - Predefined variants -
        /// <summary>
        /// Base name before the factory formats it; both the bind name and the marker text are
        /// derived from it.
        /// </summary>
        private string encCntParameterName = string.Empty;
        private string encParameterName = string.Empty;
        private string encParameterText = string.Empty;

        private bool fixedName = false;
        private OracleParameter oracleParam;
        #endregion

        #region -- Public --
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OracleDbType OracleDbType
        {
            get
            {
                // Derived from Parameter.DbType through the mapper's default mapping on every
                // read, so it follows later DbType changes.
                return GetOracleDbType();
            }
        }
        #endregion

        #region -- Internal --
        internal string ParameterName
        {
            get
            {
                return encParameterName;
            }
        }

        internal OracleDataFactory OracleFactory
        {
            get
            {
                return GetDataFactory() as OracleDataFactory;
            }
        }
        #endregion

        #region - Construct functions -
        public OracleParameterComponent(Parameter param, ISqlContainer container) 
            : this(param, false, container) 
        {
        }

        public OracleParameterComponent(Parameter param, bool fixedName, ISqlContainer container) 
            : base(param, container)
        {
            // Must run before InitOracleParameter, which reads fixedName to choose where the name
            // comes from.
            SetFixedName(fixedName);

            InitOracleParameter();
        }
        #endregion

        #region - Protected functions -
        protected override DataFactory GetDataFactory()
        {
            return OracleDataFactory.Instance;
        }

        protected virtual bool GetFixedName()
        {
            return fixedName;
        }

        protected virtual OracleDbType GetOracleDbType()
        {
            return OracleTypeMapper.Instance.GetDefaultOracleDbType(Parameter.DbType);
        }

        protected virtual OracleParameter GetOracleParameter()
        {
            return oracleParam;
        }

        protected virtual void SetFixedName(bool value)
        {
            // Only a real change marks the component changed, so setting the same value doesn't
            // force a rebuild.
            if (fixedName != value)
            {
                fixedName = value;
                Changed = true;
            }
        }

        protected virtual void SetOracleParameter(OracleParameter param)
        {
            oracleParam = param;
        }

        protected override bool ComponentSqlBuilder()
        {
            bool result = false;

            if (Changed)
            {
                ISqlContainer sqlContainer = GetSqlContainer();

                // Each build replaces any earlier OracleParameter with a new one holding the
                // Parameter's current values.
                oracleParam = new OracleParameter(encParameterName, null);
                oracleParam.Direction = Parameter.ParameterDirection;
                oracleParam.OracleDbType = OracleDbType;
                oracleParam.Size = Parameter.Size;
                oracleParam.Value = Parameter.Value;

                // Without a container the parameter is still built and the component reports
                // success, but nothing is registered.
                if (sqlContainer != null)
                {
                    sqlContainer.RegisterSql(this, encParameterText);
                    sqlContainer.RegisterParameter(this, new IDataParameter[] { oracleParam });
                }

                result = true;
                Changed = false;
            }
            else
            {
                // An unchanged component reports success without rebuilding or registering again.
                result = true;
            }

            return result;
        }

        protected virtual void InitOracleParameter()
        {
            if (!fixedName)
            {
                // A non-fixed component binds under a newly generated name; a fixed one uses
                // Parameter.Name as it is.
                encCntParameterName = UniqueNames.Parameter.Next();
            }
            else
            {
                encCntParameterName = Parameter.Name;
            }

            // Both values come from the same base name, so the marker in the SQL text and the
            // bound parameter refer to each other.
            encParameterName = OracleFactory.GetParameterName(encCntParameterName);

            encParameterText = OracleFactory.GetParameterMarker(encCntParameterName);
        }
        #endregion
    }
}
