namespace Telremex.Data.Common
{
    /// <summary>
    /// Defines a abstract class for an aggregate function.
    /// </summary>
    public abstract class AggregateFunction : SqlComponentContainerBase, IAggregateFunction
    {

        #region IAggregateFunction members

        /// <summary>
        /// The interface members pass through to protected abstract methods, so derived classes
        /// supply every value.
        /// </summary>
        object IAggregateFunction.Return
        {
            get
            {
                return this.GetReturn();
            }
        }
        IColumnComponent IAggregateFunction.ReturnComponent
        {
            get
            {
                return this.GetReturnComponent();
            }
        }

        #endregion

        #region IStoredFunction members

        /// <summary>
        /// The name comes from the derived class through GetName. Nothing is cached, so each read
        /// calls GetName again.
        /// </summary>
        string IStoredFunction.Name
        {
            get
            {
                return this.GetName();
            }
        }
        /// <summary>
        /// Parameters and parameter components are exposed separately, as plain values and as SQL
        /// components.
        /// </summary>
        object[] IStoredFunction.Parameters
        {
            get
            {
                return this.GetParameters();
            }
        }
        ISqlComponent[] IStoredFunction.ParameterComponents
        {
            get
            {
                return this.GetParameterComponents();
            }
        }

        #endregion

        /// <summary>
        /// When overriding in a derived class, gets the name of the aggregate function.
        /// </summary>
        /// <returns>The name of the aggregate function.</returns>
        protected abstract string GetName();
        /// <summary>
        /// When overriding in a derived class, gets the parameters for the aggregate function.
        /// </summary>
        /// <returns>The parameters for the aggregate function.</returns>
        protected abstract object[] GetParameters();
        /// <summary>
        /// When overriding in a derived class, gets the parameter components for the aggregate function.
        /// </summary>
        /// <returns>The parameter components for the aggregate function.</returns>
        protected abstract ISqlComponent[] GetParameterComponents();
        /// <summary>
        /// When overriding in a derived class, gets return value for the aggregate function.
        /// </summary>
        /// <returns>The return value for the aggregate function.</returns>
        protected abstract object GetReturn();
        /// <summary>
        /// When overriding in a derived class, gets the return value component for the aggregate function.
        /// </summary>
        /// <returns>The return value component for the aggregate function.</returns>
        protected abstract ColumnComponent GetReturnComponent();
    }
}
