/*
 * Adapts the generic parameter collection to MySQL by supplying the MySQL data factory and
 * building one MySqlParameterComponent per non-null parameter. Each new component gets the
 * collection's current FixedName value. Parameters that return values can be listed separately.
 */
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data;

namespace Telremex.Data.MySql.Common
{
    public class MySqlParameterCollectionComponent : ParameterCollectionComponent
    {
        private bool fixedName;

        public bool FixedName
        {
            get
            {
                return fixedName;
            }
            set
            {
                // Changed is raised only when the value actually differs, so assigning the same
                // value does not mark the collection as modified.
                if (fixedName != value)
                {
                    fixedName = value;
                    base.Changed = true;
                }
            }
        }

        /// <summary>
        /// Uses false for usingCurveBracket.
        /// </summary>
        public MySqlParameterCollectionComponent(ISqlContainer container)
            : base(false, container)
        { }

        public MySqlParameterCollectionComponent(bool usingCurveBracket,ISqlContainer container)
            : base(usingCurveBracket, container)
        { }

        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
        {
            ISqlComponent result = null;

            // A null parameter yields a null component instead of throwing.
            if (param != null)
            {
                result = new MySqlParameterComponent(param, fixedName, container);
            }

            return result;
        }

        /// <summary>
        /// The components of the parameters that return a value (Output, InputOutput, ReturnValue).
        /// </summary>
        internal IEnumerable<ISqlComponent> GetOutputParameterComponents()
        {
            // The loop runs lazily on each enumeration, so it reflects the collection's contents
            // at that moment. The cast throws if any item is not a ParameterComponent.
            foreach (ParameterComponent component in this.ParameterComponents)
            {
                if (component.Parameter.ParameterDirection != System.Data.ParameterDirection.Input)
                {
                    yield return component;
                }
            }
        }
    }
}
