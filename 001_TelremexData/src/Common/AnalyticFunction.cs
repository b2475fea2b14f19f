/*
 * Base for analytic function components. Each IStoredFunction member is an explicit interface
 * implementation that forwards to a protected abstract template method. Derived classes supply the
 * name, the raw parameters and the parameter components, and callers see them only through the
 * interface. Nothing is cached here, so every property read calls the derived method again.
 */
namespace Telremex.Data.Common {
    using System.ComponentModel;

    /// <summary>
    /// 表示分析函数组件的基类函数类。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public abstract class AnalyticFunction : SqlComponentContainerBase, IStoredFunction {
        /// <summary>
        /// 当在派生类中重写时，获取存储函数(代表运算结果的函数)的名称。
        /// </summary>
        protected abstract string GetName();

        /// <summary>
        /// 当在派生类中重写时，获取传递给存储函数的参数集合。
        /// </summary>
        protected abstract object[] GetParameters();

        /// <summary>
        /// 当在派生类中重写时，获取传递给存储函数的参数的SQL对应组件集合。
        /// </summary>
        protected abstract ISqlComponent[] GetParameterComponents();

        /// <summary>
        /// 当在派生类中重写时，获取存储函数返回值的SQL对应组件集合。
        /// </summary>
        protected abstract ColumnComponent GetReturnComponent();

        #region IStoredFunction 成员
        /// <summary>
        /// 获取存储函数(代表运算结果的函数)的名称。
        /// </summary>
        string IStoredFunction.Name {
            // Forwarded on every read, so a derived GetName that builds its string anew does that
            // work each time.
            get { return GetName(); }
        }

        /// <summary>
        /// 获取传递给存储函数的参数集合。
        /// </summary>
        object[] IStoredFunction.Parameters {
            get { return GetParameters(); }
        }

        /// <summary>
        /// 获取传递给存储函数的参数的SQL对应组件集合。
        /// </summary>
        ISqlComponent[] IStoredFunction.ParameterComponents {
            get { return GetParameterComponents(); }
        }
        #endregion
    }
}
