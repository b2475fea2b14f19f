namespace Telremex.Data.Common {
    using System;
    using System.Collections;

    /// <summary>
    /// 表示分组依据(PARTITION BY)组件的表达式的集合。
    /// </summary>
    public abstract class PartitionByExpressionCollection : SqlComponentContainerBase, IEnumerable {
        #region IEnumerable 成员

        /// <summary>
        /// 当在派生类中重写时，返回一个循环访问集合的枚举数。
        /// </summary>
        /// <returns>可用于循环访问集合的 IEnumerator 对象。</returns>
        public abstract IEnumerator GetEnumerator();

        #endregion

        #region 公共成员

        /// <summary>
        /// 当在派生类中重写时，将一个表达式添加到集合的结尾。
        /// </summary>
        /// <param name="expr">添加到集合末尾的分组依据(PARTITION BY)组件的表达式。</param>
        public abstract void Add(Object expr);

        /// <summary>
        /// 当在派生类中重写时，移除集合中的所有对象。
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// 当在派生类中重写时，从集合中移除特定表达式的第一个匹配项。
        /// </summary>
        /// <param name="expr">要从集合中移除的表达式。</param>
        /// <returns>如果已从集合移除表达式，则为 true；否则为 false。</returns>
        public abstract bool Remove(Object expr);

        #endregion
    }
}
