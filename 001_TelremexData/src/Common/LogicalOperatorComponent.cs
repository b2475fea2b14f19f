/*
 * Holds an AND/OR connective as a statement part and turns it into text for its container. The
 * setter records a new enum value, discards the cached text and marks the component Changed. The
 * build step then maps the value to its keyword through GetOperatorText, caches it in
 * operatorText, registers it with the container and clears Changed. Unlike the keyword components,
 * it registers no parameters.
 */
using System;
using System.Security.Permissions;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 逻辑运算符组件。
    /// </summary>
    public class LogicalOperatorComponent : SqlComponentBase
    {
        #region Constructors

        /// <summary>
        /// 新建一个逻辑运算符组件对象。
        /// </summary>
        /// <param name="value">设置逻辑运算符。</param>
        /// <param name="container">指定组件容器。</param>
        public LogicalOperatorComponent(LogicalOperator value, ISqlContainer container)
        {
            SetSqlContainer(container);
            SetLogicalOperator(value);
        }

        #endregion

        #region Variables

        private string operatorText = String.Empty;
        private LogicalOperator logicalOperator;

        #endregion

        #region Properties

        /// <summary>
        /// 逻辑运算符。
        /// </summary>
        public LogicalOperator Operator
        {
            get { return GetLogicalOperator(); }
            set { SetLogicalOperator(value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// 获取逻辑运算符。
        /// </summary>
        /// <returns>返回逻辑运算符枚举值。</returns>
        protected virtual LogicalOperator GetLogicalOperator()
        {
            return logicalOperator;
        }
        
        /// <summary>
        /// 设置逻辑运算符。
        /// </summary>
        /// <param name="value">逻辑运算符枚举值。<example>Telremex.Data.Common.LogicalOperator.And</example></param>
        protected virtual void SetLogicalOperator(LogicalOperator value)
        {
            // Assigning the same value again leaves Changed untouched, so no rebuild follows;
            // because the field starts at the enum's default, a constructor call with that default
            // value does not set Changed here.
            if (logicalOperator.Equals(value) == false)
            {
                logicalOperator = value;
                operatorText = String.Empty;
                base.Changed = true;
            }
        }

        /// <summary>
        /// SQL组件的SQL语句构造器。
        /// </summary>
        /// <returns>返回true表示构造成功，反之false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool state = false;
            if (base.Changed == true)
            {
                ISqlContainer container = GetSqlContainer();
                // The text is computed before the container check, so operatorText is refreshed
                // even when there is no container; an undefined enum value fails here before
                // anything is registered.
                operatorText = GetOperatorText(this.logicalOperator);
                if (container != null)
                {
                    container.RegisterSql(this, operatorText);
                }
                base.Changed = false;
                state = true;
            }
            else
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// Maps And to "AND" and Or to "OR"; any other value goes to
        /// ExceptionHelper.ThrowArgumentOutOfRange under the name "Operator", and the empty string
        /// is returned only if that call comes back.
        /// </summary>
        internal static string GetOperatorText(LogicalOperator value)
        {
            switch (value)
            {
                case LogicalOperator.And:
                    return "AND";
                case LogicalOperator.Or:
                    return "OR";
                default:
                    ExceptionHelper.ThrowArgumentOutOfRange("Operator", value);
                    return String.Empty;
            }
        }
        #endregion
    }
}
