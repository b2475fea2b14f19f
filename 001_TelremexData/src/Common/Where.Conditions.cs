using System.ComponentModel;
using System.Data;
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
        /// 获取复合条件中条件的数量。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Count
        {
            // Reads from the current complex condition and throws if it has been removed.
            get { return complexCondition.Count; }
        }

        /// <summary>
        /// 获取一个值，表示这个组件可用。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsActive
        {
            get
            {
                // Whether the whole clause produces SQL depends only on the complex condition; the
                // SQL builder registers empty text when this is false.
                return complexCondition.IsActive;
            }
        }

        /// <summary>
        /// 清除复合条件中的所有条件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Clear()
        {
            //-- 设置复合条件
            complexCondition.Clear();
        }

        /// <summary>
        /// 将开括号添加到复合条件。
        /// </summary>
        public Where OpenCurveBracket()
        {
            //-- 设置复合条件
            complexCondition.OpenCurveBracket();
            // Returning this lets calls be chained, for example
            // OpenCurveBracket().Compare(...).Or().Compare(...).CloseCurveBracket().
            return this;
        }

        /// <summary>
        /// 将闭括号添加到复合条件。
        /// </summary>
        public Where CloseCurveBracket()
        {
            //-- 设置复合条件
            complexCondition.CloseCurveBracket();
            return this;
        }

        /// <summary>
        /// 将 AND 组件添加到复合条件。
        /// </summary>
        public Where And()
        {
            //-- 设置复合条件
            complexCondition.And();
            return this;
        }

        /// <summary>
        /// 将 OR 组件添加到复合条件。
        /// </summary>
        public Where Or()
        {
            //-- 设置复合条件
            complexCondition.Or();
            return this;
        }

        /// <summary>
        /// 添加“BETWEEN”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        public Where Between(DbType dbType, object leftValue, object minValue, object maxValue)
        {
            //-- 设置复合条件
            complexCondition.Between(dbType, leftValue, minValue, maxValue);
            // All builder methods only delegate to the complex condition; bracket balance and
            // operator placement are whatever it enforces.
            return this;
        }

        /// <summary>
        /// 添加“BETWEEN”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="cond">生成的“BETWEEN”条件。</param>
        public Where Between(DbType dbType, object leftValue, object minValue, object maxValue, out BetweenCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Between(dbType, leftValue, minValue, maxValue, out cond);
            // The out overloads hand back the created condition so the caller can later change it
            // or pass it to Remove.
            return this;
        }

        /// <summary>
        /// 添加“BETWEEN”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        public Where Between(Column column, object minValue, object maxValue)
        {
            //-- 设置复合条件
            complexCondition.Between(column, minValue, maxValue);
            return this;
        }

        /// <summary>
        /// 添加“BETWEEN”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="cond">生成的“BETWEEN”条件。</param>
        public Where Between(Column column, object minValue, object maxValue, out BetweenCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Between(column, minValue, maxValue, out cond);
            return this;
        }

        /// <summary>
        /// 添加“比较”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右值。</param>
        public Where Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue)
        {
            //-- 设置复合条件
            complexCondition.Compare(dbType, leftValue, op, rightValue);
            return this;
        }

        /// <summary>
        /// 添加“比较”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="rightValue">右值。</param>
        /// <param name="cond">生成的“比较”条件。</param>
        public Where Compare(DbType dbType, object leftValue, ComparisonOperator op, object rightValue, out ComparisonCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Compare(dbType, leftValue, op, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// 添加“比较”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="value">右值。</param>
        public Where Compare(Column column, ComparisonOperator op, object value)
        {
            //-- 设置复合条件
            complexCondition.Compare(column, op, value);
            return this;
        }

        /// <summary>
        /// 添加“比较”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="op">比较操作符。</param>
        /// <param name="value">右值。</param>
        /// <param name="cond">生成的“比较”条件。</param>
        public Where Compare(Column column, ComparisonOperator op, object value, out ComparisonCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Compare(column, op, value, out cond);
            return this;
        }

        /// <summary>
        /// 添加“IN”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="rightValues">右值。</param>
        public Where In(DbType dbType, object leftValue, params object[] rightValues)
        {
            //-- 设置复合条件
            complexCondition.In(dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 添加“IN”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="rightValues">右值。</param>
        /// <param name="cond">生成的“IN”条件。</param>
        public Where In(out InCondition cond, DbType dbType, object leftValue, params object[] rightValues)
        {
            //-- 设置复合条件
            complexCondition.In(out cond, dbType, leftValue, rightValues);
            return this;
        }

        /// <summary>
        /// 添加“IN”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="rightValues">右值。</param>
        public Where In(Column column, params object[] rightValues)
        {
            //-- 设置复合条件
            complexCondition.In(column, rightValues);
            return this;
        }

        /// <summary>
        /// 添加“IN”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="rightValues">右值。</param>
        /// <param name="cond">生成的“IN”条件。</param>
        public Where In(out InCondition cond, Column column, params object[] rightValues)
        {
            //-- 设置复合条件
            complexCondition.In(out cond, column, rightValues);
            return this;
        }

        /// <summary>
        /// 添加“LIKE”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="rightValue">右值。</param>
        public Where Like(DbType dbType, object leftValue, object rightValue)
        {
            //-- 设置复合条件
            complexCondition.Like(dbType, leftValue, rightValue);
            return this;
        }

        /// <summary>
        /// 添加“LIKE”条件到复合条件。
        /// </summary>
        /// <param name="dbType">左值的类型。</param>
        /// <param name="leftValue">左值。</param>
        /// <param name="rightValue">右值。</param>
        /// <param name="cond">生成的“LIKE”条件。</param>
        public Where Like(DbType dbType, object leftValue, object rightValue, out LikeCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Like(dbType, leftValue, rightValue, out cond);
            return this;
        }

        /// <summary>
        /// 添加“LIKE”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="value">右值。</param>
        public Where Like(Column column, object value)
        {
            //-- 设置复合条件
            complexCondition.Like(column, value);
            return this;
        }

        /// <summary>
        /// 添加“LIKE”条件到复合条件。
        /// </summary>
        /// <param name="column">表中的列。</param>
        /// <param name="value">右值。</param>
        /// <param name="cond">生成的“LIKE”条件。</param>
        public Where Like(Column column, object value, out LikeCondition cond)
        {
            //-- 设置复合条件
            complexCondition.Like(column, value, out cond);
            return this;
        }

        #endregion
    }
}
