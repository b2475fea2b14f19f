/*
 * Builds the SQL text and bound parameters for an Oracle DENSE_RANK call, either in its analytic
 * form with an OVER clause or in its form with a list of values followed by a WITHIN GROUP clause.
 * Child components are attached through AddComponent, which gives each one a site on this
 * function. Each child's SqlBuilder then reports its text and parameters back through RegisterSql
 * and RegisterParameter: WITHIN GROUP output lands in a separate command buffer, and everything
 * else goes to the base class. ComponentSqlBuilder works only when Changed is set. It validates,
 * builds the value list, the OVER or WITHIN GROUP part and the alias in that order, then joins the
 * pieces and hands them to the outer container. The nested ParameterCollectionComponent turns the
 * value array into a parenthesised list of parameter markers or DEFAULT keywords, with matching
 * OracleParameter objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.OracleClient.Columns;
using Telremex.Data.OracleClient.Common;
using Telremex.Data.OracleClient.Tables;
using Oracle.DataAccess.Client;

namespace Telremex.Data.OracleClient.Functions.Analytic
{

    /// <summary>
    /// Provides the DENSE_RANK <see cref="OracleAnalyticFunction"/>.
    /// <para>
    /// The DENSE_RANK function lets you calculate, for each row in a query result set, the "rank", or ordinal position, of that row in a particular ordering of the rows. 
    /// DENSE_RANK is similar to the <see cref="OracleRankFunction">Rank</see> function, 
    /// but leaves no gaps in the ranking sequence when there are ties. 
    /// That is, if you specify DENSE_RANK instead of RANK, and two or more rows tie for a rank, each tied row receives the same rank, with no gaps in the sequence.
    /// </para>
    /// </summary>
    public sealed class OracleDenseRankFunction : OracleAnalyticFunction
    {
        /// <summary>
        /// The WITHIN GROUP child, if one is attached; AddComponent and RemoveComponent set and
        /// clear it, and its presence selects the WITHIN GROUP branch in Validation and
        /// ComponentSqlBuilder.
        /// </summary>
        private OracleWithinGroup _parameterCollectionComponent;
        /// <summary>
        /// Holds the SQL text and parameters that the WITHIN GROUP child registers; it is created
        /// in InitInstance, and ComponentSqlBuilder appends its contents right after the OVER text.
        /// </summary>
        private CommandData _innerCommand;

        public OracleWithinGroup WithinGroup 
        { 
            get { return GetGroupComponent(); } 
        }

        #region Constructors

        /// <summary>
        /// Builds the function without values; the name passed to the base is the text written
        /// before the parentheses in the generated SQL.
        /// </summary>
        public OracleDenseRankFunction(OracleSelectTableCollection tables, ISqlContainer container)
            : base("DENSE_RANK", tables, container)
        {
        }

        /// <summary>
        /// Passes the values on to the base; in the WITHIN GROUP form Validation requires exactly
        /// one ordering column per value.
        /// </summary>
        public OracleDenseRankFunction(OracleSelectTableCollection tables, ISqlContainer container, params object[] values)
            : base("DENSE_RANK", values, tables, container)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// When no group child is held, it constructs an OracleWithinGroup owned by this function
        /// and then reads the field again.
        /// </summary>
        protected OracleWithinGroup GetGroupComponent()
        {
            if (this._parameterCollectionComponent == null)
            {
                new OracleWithinGroup(this._tables, this);
            }
            return _parameterCollectionComponent;
        }

        /// <summary>
        /// Value and column components go to the base, the value list takes the parameter slot, and
        /// OVER and WITHIN GROUP are handled as alternatives; any other type throws, naming the
        /// accepted types.
        /// </summary>
        protected override void AddComponent(ISqlComponent component)
        {
            if (component is OracleValueComponent || component is OracleSelectColumn)
            {
                base.AddComponent(component);
                return;
            }
            // The value list of the WITHIN GROUP form takes the parameter place.
            if (component is ParameterCollectionComponent)
            {
                // Sets the slot, gives the component a site on this function and marks Changed so
                // the next build regenerates the text.
                this._parameter = component;
                component.Site = this.CreateSqlSite(component);
                base.Changed = true;
                return;
            }
            if (component is OracleOver)
            {
                // Switching to the OVER form detaches any WITHIN GROUP child and empties the
                // buffer holding its SQL and parameters, so stale group text is not emitted.
                RemoveComponent(this._parameterCollectionComponent);
                _innerCommand.Clear();
                base.AddComponent(component);
                return;
            }
            if (component is OracleWithinGroup)
            {
                // The WITHIN GROUP and OVER by-expression forms exclude each other, so adding a
                // group drops any by-expressions first, with the SQL and parameters they had
                // registered.
                RemoveComponent(this._overComponent);
                _overCommand.Clear();
                // Re-adding the group already held only repairs its site when it is missing or
                // belongs to another container; Changed is left as it is.
                if (component == _parameterCollectionComponent)
                {
                    if (component.Site == null || component.Site.Container != this)
                    {
                        component.Site = this.CreateSqlSite(component);
                    }
                }
                else
                {
                    if ((_parameterCollectionComponent) != null)
                    {
                        component.Site = null;
                    }

                    // A different group becomes the held one and gets a fresh site on this
                    // function, which marks the function changed.
                    _parameterCollectionComponent = (component as OracleWithinGroup);
                    component.Site = this.CreateSqlSite(component);
                    base.Changed = true;
                }
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponentType("component", this, new Type[] { typeof(OracleValueComponent), typeof(OracleOver), typeof(OracleWithinGroup), typeof(OracleSelectColumn) });
            }
        }

        protected override bool ContainsComponent(ISqlComponent component)
        {
            // A null argument gives false; the ordinary value and column components handled by the
            // base are not checked here.
            return component != null
                && (this._parameter == component
                    || component == this._overComponent
                    || component == this._parameterCollectionComponent
                    || this._returnComponent == component);
        }

        /// <summary>
        /// Only the OVER and WITHIN GROUP children can be removed. For them the field is cleared,
        /// the site detached and Changed set, and true is returned. Null or unknown components
        /// return false with no side effects.
        /// </summary>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            bool removed = false;
            if (component != null)
            {
                // The values and the alias are fixed parts of the function. Trying to remove
                // either one throws instead of returning false.
                if (this._parameter == component || this._returnComponent == component)
                {
                    ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
                }
                else if (this._overComponent == component)
                {
                    this._overComponent = null;
                    removed = true;
                }
                else if (this._parameterCollectionComponent == component)
                {
                    this._parameterCollectionComponent = null;
                    removed = true;
                }
                if (removed)
                {
                    if (component.Site != null)
                    {
                        component.Site = null;
                    }
                    base.Changed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// Text from the WITHIN GROUP child replaces what the inner buffer held instead of going to
        /// the base; other components are forwarded to the base, and null gives false.
        /// </summary>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool success = false;
            if (component != null)
            {
                if (this._parameterCollectionComponent == component)
                {
                    _innerCommand.SqlText = sql;
                    success = true;
                }
                else
                {
                    success = base.RegisterSql(component, sql);
                }
            }
            return success;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool success = false;
            if (component != null)
            {
                if (this._parameterCollectionComponent == component)
                {
                    // Clearing first means a rebuild replaces the group's parameters instead of
                    // appending duplicates.
                    _innerCommand.Parameters.Clear();
                    _innerCommand.Parameters.AddRange(parameters);
                    success = true;
                }
                else
                {
                    success = base.RegisterParameter(component, parameters);
                }
            }
            return success;
        }

        /// <summary>
        /// Returns true without work when nothing changed. Otherwise Validation can throw before
        /// any list is cleared. The value list builds first, then at most one of OVER or WITHIN
        /// GROUP, with OVER taking precedence if both are set, then the alias. The pieces are
        /// joined only if every step succeeded.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool success = false;
            if (base.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                Validation();
                // Both output lists are emptied so that a rebuild never carries pieces over from
                // the previous build.
                _valueList.Clear(); _parameters.Clear();
                if (this._parameter != null)
                {
                    success = this._parameter.SqlBuilder();
                }
                else
                {
                    // With no value list the function still counts as built and goes on to the
                    // OVER or group part.
                    success = true;
                }

                if (success)
                {
                    if (this._overComponent != null)
                    {
                        success = ((ISqlComponent)this._overComponent).SqlBuilder();
                    }
                    else if (this._parameterCollectionComponent !=  null)
                    {
                        success = ((ISqlComponent)this._parameterCollectionComponent).SqlBuilder();
                    }
                }

                if (success)
                {
                    success = ((ISqlComponent)this._returnComponent).SqlBuilder();
                }

                if (success)
                {
                    // The order text goes between the parentheses: text X gives DENSE_RANK(X), and
                    // empty text gives DENSE_RANK().
                    if (string.IsNullOrEmpty(this._orderComponent.SqlText))
                    {
                        _valueList.Add(this._name + "()");
                    }
                    else
                    {
                        _valueList.Add(this._name + "(" + this._orderComponent.SqlText + ")");
                    }
                    // Both the OVER and the group buffers are added, then AS and the alias; adding
                    // one form clears the other's buffer, so normally only one of them has text.
                    _valueList.Add(this._overCommand.SqlText);
                    _valueList.Add(this._innerCommand.SqlText);
                    _valueList.Add("AS");
                    _valueList.Add(base._returnCommand.SqlText);

                    // Parameters are appended in the same sequence as the text pieces, so their
                    // positions line up with the markers.
                    _parameters.AddRange(this._orderComponent.Parameters);
                    _parameters.AddRange(this._overCommand.Parameters);
                    _parameters.AddRange(this._innerCommand.Parameters);
                    _parameters.AddRange(base._returnCommand.Parameters);

                    // Without a container the text is built but not registered, and Changed is
                    // still cleared below.
                    if (container != null)
                    {
                        container.RegisterSql(this, _valueList.ToString());
                        container.RegisterParameter(this, _parameters.ToArray());
                    }
                }
                if (success)
                {
                    base.Changed = false;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Wraps the stored array in a ParameterCollectionComponent whose container is this
        /// function; nothing is created when no values were given.
        /// </summary>
        protected override void CreateParameterComponents()
        {
            if (this._param != null)
            {
                new OracleDenseRankFunction.ParameterCollectionComponent(this, (object[])this._param);
            }
        }

        protected override void InitInstance()
        {
            base.InitInstance();
            // Created after the base initialisation so that the buffer exists before any group
            // child registers text into it.
            this._innerCommand = new CommandData();
        }

        /// <summary>
        /// With OVER, its ORDER BY must already be built. With WITHIN GROUP, the value list must be
        /// the collection type, the group must have a parameter, and its column count must equal
        /// the value count; for example, two values need exactly two ordering columns. When neither
        /// form is set, nothing is checked.
        /// </summary>
        protected override void Validation()
        {
            if (this._overComponent != null)
            {
                if (!this.Over.OrderByBuilded)
                {
                    ExceptionHelper.ThrowInvalidComponent("Over", this);
                }
            }
            else if (this._parameterCollectionComponent != null)
            {
                if (!(this._parameter is ParameterCollectionComponent) || !this._parameterCollectionComponent.HasParameter || ((IColumnCollection)this._parameterCollectionComponent.Order.Columns).Count != ((ParameterCollectionComponent)this._parameter).Length)
                {
                    ExceptionHelper.ThrowInvalidComponent("WithinGroup", this);
                }
            }
        }

        #endregion Methods

        #region Internal Components

        /// <summary>
        /// Renders an object array as a parenthesised, comma-joined list in which each value
        /// becomes a named Oracle input parameter, except Column.DEFAULT, which is written as the
        /// keyword DEFAULT.
        /// </summary>
        public sealed class ParameterCollectionComponent : SqlComponentBase
        {
            private ParameterCollection _parameters;
            private SqlTextBuilder _sqlParts;
            /// <summary>
            /// Kept across builds, so each position reuses the same generated name every time the
            /// text is rebuilt.
            /// </summary>
            private List<string> _parameterNames;
            private object[] _values;

            /// <summary>
            /// Number of values, or 0 when none; Validation compares it with the WITHIN GROUP
            /// column count.
            /// </summary>
            internal int Length 
            {
                get 
                {
                    return this._values == null ? 0 : this._values.Length; 
                }
            }

            #region Constructors

            internal ParameterCollectionComponent(ISqlContainer container, params object[] values)
            {
                // Order matters: the collections must exist before SetValues generates names into
                // them, and the container is set last.
                CreateCollections();
                SetValues(values);
                SetSqlContainer(container);
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// The version check runs only when a new, non-null site is assigned; assigning the
            /// same site again does nothing.
            /// </summary>
            protected override void SetSqlSite(ISqlSite site)
            {
                if (GetSqlSite() != site)
                {
                    if (site != null)
                    {
                        ValidationOracleVersion();
                    }
                    base.SetSqlSite(site);
                }
            }

            /// <summary>
            /// A null array throws; otherwise the array is kept as given, names are generated for
            /// any new positions, and the next build is forced.
            /// </summary>
            private void SetValues(object[] values)
            {
                if (values == null)
                {
                    ExceptionHelper.ThrowArgumentNull("values");
                }
                this._values = values;
                EnsureParameterNames();
                base.Changed = true;
            }

            /// <summary>
            /// For example, values {5, Column.DEFAULT, null} give the text (m0,DEFAULT,m2), where
            /// m0 and m2 are the markers from the generated names. Two parameters are bound, and
            /// the null is sent as DBNull.
            /// </summary>
            protected override bool ComponentSqlBuilder()
            {
                bool success = false;
                if (base.Changed)
                {
                    _sqlParts.Clear();
                    _parameters.Clear();
                    string name = string.Empty;
                    string sqlName = string.Empty;
                    string parameterName = string.Empty;
                    OracleParameter parameter = null;
                    object value = null;
                    for (int i = 0; i < _values.Length; i++)
                    {
                        value = _values[i];
                        // Reference comparison: only the Column.DEFAULT object itself writes
                        // DEFAULT and binds no parameter, so the name at that position goes
                        // unused.
                        if (value == (object)Column.DEFAULT)
                        {
                            _sqlParts.Add("DEFAULT");
                        }
                        else
                        {
                            name = _parameterNames[i];
                            // The marker goes into the SQL text and the parameter name onto the
                            // OracleParameter; both come from the same generated name, so they
                            // match.
                            sqlName = OracleDataFactory.Instance.GetParameterMarker(name);
                            parameterName = OracleDataFactory.Instance.GetParameterName(name);
                            parameter = new OracleParameter(parameterName, value);
                            parameter.DbType = DbType.Object;
                            parameter.Direction = ParameterDirection.Input;
                            parameter.Value = value == null ? DBNull.Value : value;
                            _sqlParts.Add(sqlName);
                            _parameters.Add(parameter);
                        }
                    }
                    ISqlContainer container = GetSqlContainer();
                    if (container != null)
                    {
                        container.RegisterSql(this, string.Format("({0})", _sqlParts.ToString()));
                        container.RegisterParameter(this, _parameters.ToArray());
                    }
                    success = true;
                    base.Changed = false;
                }
                else
                {
                    success = true;
                }
                return success;
            }

            /// <summary>
            /// The comma separator produces the value list between the parentheses that
            /// ComponentSqlBuilder adds.
            /// </summary>
            private void CreateCollections()
            {
                _sqlParts = new SqlTextBuilder(",");
                _parameters = new ParameterCollection();
                _parameterNames = new List<string>();
            }

            /// <summary>
            /// Names are only ever added, never removed, so a later shorter array keeps the
            /// existing names, and positions keep their names across SetValues calls.
            /// </summary>
            private void EnsureParameterNames()
            {
                if (_parameterNames.Count < _values.Length)
                {
                    for (int i = _parameterNames.Count; i <= _values.Length; i++)
                    {
                        _parameterNames.Add(UniqueNames.Parameter.Next());
                    }
                }
            }

            /// <summary>
            /// Reads the provider version from the site's mapper. If it cannot be cast to
            /// OracleVersion, the exception is swallowed and the check is skipped; a version below
            /// Oracle9 throws as not supported.
            /// </summary>
            private void ValidationOracleVersion()
            {
                ISqlSite site = GetSqlSite();
                if (site != null && site.Mapper != null && site.Mapper.ProviderVersion != null)
                {
                    bool converted = false;
                    OracleVersion version = OracleVersion.Oracle9;
                    try
                    {
                        version = (OracleVersion)site.Mapper.ProviderVersion;
                        converted = true;
                    }
                    catch
                    {
                    }
                    if (converted && version < OracleVersion.Oracle9)
                    {
                        ExceptionHelper.ThrowVersionNotSupported(this, OracleVersion.Oracle9);
                    }
                }
            }

            #endregion Methods
        }

        #endregion Internal Components
    }
}
