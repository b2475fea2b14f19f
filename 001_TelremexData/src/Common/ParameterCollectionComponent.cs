using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Represents a parameter collection as SQL component.
    /// </summary>
    public class ParameterCollectionComponent : SqlComponentContainerBase, ICollection<Parameter>
    {
        private bool usingCurveBracket;
        private Dictionary<Parameter, ContainerItem> sqlComponentsCache;
        internal SqlTextBuilder sqlText;
        internal ParameterCollection parameters;
        private string splitter = ",";
        private KeyValuePair<Parameter, ContainerItem>? paramKvp = null;

        /// <summary>
        /// Gets an array contains the parameter component items of the parameter collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ParameterComponent[] ParameterComponents
        {
            get
            {
                return GetParameterComponents();
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether parenthesis are enclosured parameters.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool UsingCurveBracket
        {
            get
            {
                return usingCurveBracket;
            }
            set
            {
                // Changed is set only when the value really changes, so setting the same value
                // does not force a rebuild.
                if (usingCurveBracket != value)
                {
                    usingCurveBracket = value;
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the ParameterCollectionComponent class.
        /// </summary>
        /// <param name="container">Represnets container.</param>
        public ParameterCollectionComponent(ISqlContainer container)
            : this(false, container)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ParameterCollectionComponent class.
        /// </summary>
        /// <param name="usingCurveBracket">Indicates whether parenthesis are enclosured parameters.</param>
        /// <param name="container">Represnets container.</param>
        public ParameterCollectionComponent(bool usingCurveBracket, ISqlContainer container)
        {
            // The cache, text builder and parameter list are created first, so the later steps
            // work on initialized state.
            InitInstance();
            UsingCurveBracket = usingCurveBracket;
            SetSqlContainer(container);
        }

        /// <summary>
        /// Adds a range of parameters to the collection.
        /// </summary>
        /// <param name="items">Represents parameters.</param>
        public virtual void AddRange(params Parameter[] items)
        {
            // Null entries are skipped. A parameter that is already present makes Add throw, and
            // the items before it stay added.
            foreach (Parameter param in items)
            {
                if (param != null)
                {
                    Add(param);
                }
            }
        }

        /// <summary>
        /// Returns a collection component contains children of the component.
        /// </summary>
        /// <returns>A component collection.</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            List<ISqlComponent> sqlComponents = new List<ISqlComponent>();
            // This returns a snapshot of the current child components, including null entries for
            // parameters not built yet.
            foreach (ContainerItem item in sqlComponentsCache.Values)
            {
                sqlComponents.Add(item.SqlComponent);
            }
            return new SqlComponentCollection(sqlComponents.ToArray());
        }

        /// <summary>
        /// Returns a instance of data factory.
        /// </summary>
        /// <returns>A instance of data factory.</returns>
        protected override DataFactory GetDataFactory()
        {
            return DataFactory.Instance;
        }

        /// <summary>
        /// Returns a array of parameter components belonged to the component.
        /// </summary>
        /// <returns>A parameter component array.</returns>
        protected virtual ParameterComponent[] GetParameterComponents()
        {
            List<ParameterComponent> list = new List<ParameterComponent>();
            foreach (ISqlComponent c in GetSqlComponents())
            {
                // Only ParameterComponent children are returned. Any other kind of component is
                // skipped.
                if (c is ParameterComponent)
                {
                    list.Add(c as ParameterComponent);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns all components owned by this one.
        /// </summary>
        /// <returns>A set of components.</returns>
        internal IEnumerable<ISqlComponent> GetSqlComponents()
        {
            // The wrapper is a live view over the cache. Adding or removing parameters while
            // enumerating it makes the dictionary enumerator throw InvalidOperationException.
            return new SqlComponentWrapper(sqlComponentsCache);
        }

        /// <summary>
        /// Returns a container item that is paired with the specified component.
        /// </summary>
        /// <param name="component">The specified component.</param>
        /// <returns>A container item or null.</returns>
        private ContainerItem GetContainerItem(ISqlComponent component)
        {
            KeyValuePair<Parameter, ContainerItem>? result = GetParameterKvp(component);
            if (result != null)
            {
                return result.Value.Value;
            }
            return null;
        }

        /// <summary>
        /// Adds sql component that related to specified parameter to this instance.
        /// </summary>
        /// <param name="component">Represents the SQL component need to be added.</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // A component is attached only while an entry is marked by BeginCreateComponent.
            // Outside that window the call has no effect.
            if (paramKvp != null)
            {
                KeyValuePair<Parameter, ContainerItem> param = paramKvp.Value;
                param.Value.SqlComponent = component;
                paramKvp.Value.Value.SqlComponent.Site = CreateSqlSite(paramKvp.Value.Value.SqlComponent);
                Changed = true;
            }
        }

        /// <summary>
        /// Indicates whether the spectified component has exists.
        /// </summary>
        /// <param name="component">Component to find.</param>
        /// <returns>Return true if exists.</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            KeyValuePair<Parameter, ContainerItem>? result = GetParameterKvp(component);
            return result != null;
        }

        /// <summary>
        /// Remove the specified component that is belonged to this instance.
        /// </summary>
        /// <param name="component">Represents the SQL component need to be removed.</param>
        /// <returns>Returns true if the component is removed.</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            KeyValuePair<Parameter, ContainerItem>? result = GetParameterKvp(component);
            if (result != null)
            {
                KeyValuePair<Parameter, ContainerItem> param = result.Value;
                // The site is detached from the component before the item's link to it is dropped.
                result.Value.Value.SqlComponent.Site = null;
                param.Value.SqlComponent = null;
                Changed = true;
            }
            return result != null;
        }

        /// <summary>
        /// Registers SQL to the specific child component.
        /// </summary>
        /// <param name="component">Represents the specific child component.</param>
        /// <param name="sql">Represents the SQL value.</param>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            bool result = false;
            ContainerItem item = GetContainerItem(component);
            if (item != null)
            {
                // The SQL for the item is overwritten and later joined by ComponentSqlBuilder.
                item.CommandData.SqlText = sql;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Registers parameters to the specific child component.
        /// </summary>
        /// <param name="component">Represents the specific child component.</param>
        /// <param name="parameters">Represents the parameters need to be registered.</param>
        protected override bool RegisterParameter(ISqlComponent component
            , IDataParameter[] parameters)
        {
            bool result = false;
            ContainerItem item = GetContainerItem(component);
            if (item != null)
            {
                // The previous parameter values of the item are replaced, not added to.
                item.CommandData.Parameters.Clear();
                item.CommandData.Parameters.AddRange(parameters);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds the SQL statement in the component.
        /// </summary>
        /// <returns>Returns true if build successful.</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            // Building runs only when something changed since the last build. Otherwise the text
            // and parameters already registered with the container stay as they are, and the
            // result is true.
            if (Changed)
            {
                // The output is rebuilt from scratch each time, so earlier text and parameters are
                // never appended twice.
                sqlText.Clear();
                parameters.Clear();
                // An empty collection counts as a successful build. It registers empty text, or
                // "()" when brackets are on.
                if (sqlComponentsCache.Count > 0)
                {
                    foreach (KeyValuePair<Parameter, ContainerItem> kvp in sqlComponentsCache)
                    {
                        // Each rebuild makes a fresh component for every parameter. paramKvp marks
                        // the entry being built, so AddComponent can attach the new component to
                        // it while CreateExpressionComponent runs with this instance as its
                        // container.
                        try
                        {
                            BeginCreateComponent(kvp.Key);
                            CreateExpressionComponent(this, kvp.Key);
                        }
                        finally
                        {
                            EndCreateComponent(kvp.Key);
                        }

                        if (kvp.Value.SqlComponent != null)
                        {
                            result = kvp.Value.SqlComponent.SqlBuilder();
                            // The first child that fails to build stops the loop, and nothing is
                            // registered with the container.
                            if (!result)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    result = true;
                }

                if (result)
                {
                    ISqlContainer container = GetSqlContainer();
                    // Parts are joined in the dictionary's enumeration order, which is the same
                    // order used for the parameters.
                    foreach (KeyValuePair<Parameter, ContainerItem> kvp in sqlComponentsCache)
                    {
                        // Children with empty SQL add no text, and the splitter goes only between
                        // non-empty parts. For example, "a", "" and "b" join to "a,b". Their
                        // parameters are still collected.
                        if (!String.IsNullOrEmpty(kvp.Value.CommandData.SqlText))
                        {
                            if (sqlText.Count > 0)
                            {
                                sqlText.Add(splitter);
                            }
                            sqlText.Add(kvp.Value.CommandData.SqlText);
                        }
                        if (kvp.Value.CommandData.Parameters != null)
                        {
                            parameters.AddRange(kvp.Value.CommandData.Parameters);
                        }
                    }

                    // The brackets wrap the whole joined list, not each part: "a,b" becomes
                    // "(a,b)".
                    if (usingCurveBracket)
                    {
                        sqlText.Insert(0, "(");
                        sqlText.Add(")");
                    }

                    // With no container the text is built but not passed up.
                    if (container != null)
                    {
                        container.RegisterSql(this, sqlText.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }

                // Changed is reset only after a successful build, so a failed build is tried
                // again on the next call.
                if (result)
                {
                    Changed = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Creates a expression component that is used to represents an item of the parameter collection.
        /// </summary>
        /// <param name="container">Represents the container holds the new component.</param>
        /// <param name="param">Represents the source parameter.</param>
        /// <returns>A SQL component.</returns>
        protected virtual ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
        {
            DataFactory factory = GetDataFactory();
            return factory.CreateParameterComponent(param, container);
        }

        /// <summary>
        /// Initialize the instance.
        /// </summary>
        protected virtual void InitInstance()
        {
            sqlComponentsCache = new Dictionary<Parameter, ContainerItem>();
            sqlText = new SqlTextBuilder();
            parameters = new ParameterCollection();
        }

        /// <summary>
        /// Marks the specified parameter as the one whose component is being created.
        /// </summary>
        /// <param name="param">Represents the parameter.</param>
        /// <returns>Returns true if no other parameter was being processed.</returns>
        private bool BeginCreateComponent(Parameter param)
        {
            // The mark is set only when none is pending, so a nested call cannot take over the
            // entry being built. The return value reports whether this call set the mark.
            bool result = !paramKvp.HasValue;
            if (result)
            {
                paramKvp = FindParameterKvp(param);
            }
            return result;
        }

        /// <summary>
        /// Clears the mark set for the specified parameter.
        /// </summary>
        /// <param name="param">Represents the parameter.</param>
        private void EndCreateComponent(Parameter param)
        {
            if (paramKvp.HasValue)
            {
                // The mark is cleared only for the parameter that set it, so an unmatched End call
                // leaves another creation in progress untouched.
                if (paramKvp.Value.Key.Equals(param))
                {
                    paramKvp = null;
                }
            }
        }

        /// <summary>
        /// Returns the entry that belongs to the specified parameter.
        /// </summary>
        /// <param name="param">Represents the parameter.</param>
        /// <returns>An entry or null.</returns>
        private KeyValuePair<Parameter, ContainerItem>? FindParameterKvp(Parameter param)
        {
            KeyValuePair<Parameter, ContainerItem>? result = null;
            // This is a linear search over the keys using Equals, rather than a dictionary lookup.
            foreach (KeyValuePair<Parameter, ContainerItem> kvp in sqlComponentsCache)
            {
                if (kvp.Key.Equals(param))
                {
                    result = kvp;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the entry that holds the specified component.
        /// </summary>
        /// <param name="component">Represents the component.</param>
        /// <returns>An entry or null.</returns>
        private KeyValuePair<Parameter, ContainerItem>? GetParameterKvp(ISqlComponent component)
        {
            KeyValuePair<Parameter, ContainerItem>? result = null;
            // This is a linear search over all entries, comparing each item's component with
            // Equals.
            foreach (KeyValuePair<Parameter, ContainerItem> kvp in sqlComponentsCache)
            {
                if (kvp.Value.SqlComponent.Equals(component))
                {
                    result = kvp;
                    break;
                }
            }
            return result;
        }

        #region Members of ICollection<Parameter>

        public virtual void Add(Parameter item)
        {
            // A null item is ignored rather than rejected.
            if (item == null)
            {
                return;
            }
            // Dictionary.Add throws ArgumentException for a parameter that is already present, so
            // each parameter appears only once.
            sqlComponentsCache.Add(item, new ContainerItem());
            Changed = true;
        }

        public void Clear()
        {
            sqlComponentsCache.Clear();
            Changed = true;
        }

        public bool Contains(Parameter item)
        {
            // Dictionary.ContainsKey throws ArgumentNullException for a null item.
            return sqlComponentsCache.ContainsKey(item);
        }

        public void CopyTo(Parameter[] array, int arrayIndex)
        {
            sqlComponentsCache.Keys.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return sqlComponentsCache.Count;
            }
        }

        bool ICollection<Parameter>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual bool Remove(Parameter item)
        {
            // Changed is set only when an entry was actually removed. A null item makes
            // Dictionary.Remove throw.
            bool result = sqlComponentsCache.Remove(item);
            if (result)
            {
                Changed = true;
            }
            return result;
        }

        public IEnumerator<Parameter> GetEnumerator()
        {
            return ((IEnumerable<Parameter>)sqlComponentsCache.Keys).GetEnumerator();
        }

        #endregion

        #region Members of IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)sqlComponentsCache.Keys).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// This exposes the component of each cache entry as a sequence, without copying the
        /// entries.
        /// </summary>
        private class SqlComponentWrapper : IEnumerable<ISqlComponent>
        {
            private IDictionary<Parameter, ContainerItem> source;

            public SqlComponentWrapper(IDictionary<Parameter, ContainerItem> source)
            {
                this.source = source;
            }

            IEnumerator<ISqlComponent> IEnumerable<ISqlComponent>.GetEnumerator()
            {
                return new SqlComponentEnumerator(source);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new SqlComponentEnumerator(source);
            }
        }

        private class SqlComponentEnumerator : IEnumerator<ISqlComponent>
        {
            private IDictionary<Parameter, ContainerItem> source;
            private IEnumerator<KeyValuePair<Parameter, ContainerItem>> enumerator;

            public SqlComponentEnumerator(IDictionary<Parameter, ContainerItem> source)
            {
                this.source = source;
                enumerator = source.GetEnumerator();
            }

            ISqlComponent IEnumerator<ISqlComponent>.Current
            {
                // This can be null for a parameter whose component has not been created or has
                // been removed.
                get { return enumerator.Current.Value.SqlComponent; }
            }

            void IDisposable.Dispose()
            {
                // Dispose only drops the dictionary reference and leaves the inner enumerator as
                // it is.
                source = null;
            }

            object IEnumerator.Current
            {
                get { return enumerator.Current.Value.SqlComponent; }
            }

            bool IEnumerator.MoveNext()
            {
                return enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                enumerator.Reset();
            }
        }
    }
}
