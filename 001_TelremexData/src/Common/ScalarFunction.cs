/*
 * Base for scalar function components that implements IScalarFunction and its IStoredFunction
 * members explicitly, each forwarding to a protected abstract method. The derived class decides
 * the name, the parameters and their components, the literal return value and the return column
 * component. Callers reach these only by casting to the interfaces, and every read calls the
 * derived method again.
 */
namespace Telremex.Data.Common {
    /// <summary>
    /// 表示标量函数组件的基类函数类。
    /// </summary>
    public abstract class ScalarFunction : SqlComponentContainerBase, IScalarFunction {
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
        /// 当在派生类中重写时，获取存储函数返回的字面值。
        /// </summary>
        protected abstract object GetReturn();

        /// <summary>
        /// 当在派生类中重写时，获取存储函数返回值的SQL对应组件集合。
        /// </summary>
        protected abstract ColumnComponent GetReturnComponent();

        #region IScalarFunction 成员

        /// <summary>
        /// 获取存储函数返回的字面值。
        /// </summary>
        object IScalarFunction.Return {
            get { return GetReturn(); }
        }

        /// <summary>
        /// The ColumnComponent from GetReturnComponent is handed out typed only as ISqlComponent,
        /// so interface callers lose the column-specific members unless they cast back.
        /// </summary>
        ISqlComponent IScalarFunction.ReturnComponent {
            get { return GetReturnComponent(); }
        }

        #endregion

        #region IStoredFunction 成员

        /// <summary>
        /// 获取存储函数(代表运算结果的函数)的名称。
        /// </summary>
        string IStoredFunction.Name {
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
