/*
 * Base for PARTITION BY components that exposes IPartitionBy only through explicit members. Adding
 * an expression and reading the expression list both pass straight to the derived class, which
 * owns the storage.
 */
namespace Telremex.Data.Common {
    using System;
    using Telremex;

    /// <summary>
    /// 表示分组依据(PARTITION BY)组件的基类。
    /// </summary>
    public abstract class PartitionBy : SqlComponentContainerBase, IPartitionBy {
        /// <summary>
        /// 当在派生类中重写时，添加分组依据(PARTITION BY)的表达式。
        /// </summary>
        protected abstract void ByExpression(Object expr);

        /// <summary>
        /// 当在派生类中重写时，获取一组分组依据(PARTITION BY)所使用的表达式。
        /// </summary>
        protected abstract Object[] GetExpressions();

        #region IPartitionBy 成员
        Object[] IPartitionBy.Expressions {
            get { return GetExpressions(); }
        }

        void IPartitionBy.By(Object expr) { ByExpression(expr); }
        #endregion
    }
}
