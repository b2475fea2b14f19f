using System.Collections.Generic;
using System.Data.Common;
using Core = Telremex.Data.Common;

namespace Telremex.Data.Common
{
    /// <summary>
    /// 表示复合条件的容器。
    /// </summary>
    public abstract partial class Where
    {
        #region IComplexCondition 成员

        /// <summary>
        /// 这是一个 OpenCurveBracket 方法的英文版。
        /// </summary>
        void IComplexCondition.OpenCurveBracket()
        {
            // Each explicit interface member forwards to the public method of the same name; the
            // fluent Where return value is dropped to fit the void signature.
            OpenCurveBracket();
        }

        /// <summary>
        /// 这是一个 CloseCurveBracket 方法的英文版。
        /// </summary>
        void IComplexCondition.CloseCurveBracket()
        {
            CloseCurveBracket();
        }

        /// <summary>
        /// 这是一个 And 方法的英文版。
        /// </summary>
        void IComplexCondition.And()
        {
            And();
        }

        /// <summary>
        /// 这是一个 Or 方法的英文版。
        /// </summary>
        void IComplexCondition.Or()
        {
            Or();
        }

        /// <summary>
        /// 这是一个 Add 方法的英文版。
        /// </summary>
        void IComplexCondition.Add(ICondition condition)
        {
            // Add goes through AddComponent, so a ComplexCondition or WhereComponent passed here
            // replaces that child rather than being nested as a condition.
            AddComponent(condition);
        }

        /// <summary>
        /// 这是一个 Remove 方法的英文版。
        /// </summary>
        bool IComplexCondition.Remove(ICondition condition)
        {
            // Passing the current complex condition removes it entirely; passing the WHERE
            // component throws.
            return RemoveComponent(condition);
        }

        /// <summary>
        /// 这是一个 Clear 方法的英文版。
        /// </summary>
        void IComplexCondition.Clear()
        {
            Clear();
        }

        #endregion
    }
}
