using System.Data.OleDb;

using Telremex.Data.Common;

namespace Telremex.Data.OleDb.Common
{
    /// <summary>
    /// 使用OLE DB访问数据库的程序可通过该工厂类创建SQL表对象
    /// </summary>
    public class OleDbTableFactory : TableFactory
    {
        /// <summary>
        /// 使用指定参数执行插入SQL对象
        /// </summary>
        /// <param name="insertInto">插入SQL对象</param>
        /// <param name="parameter">执行参数</param>
        /// <returns>
        /// 执行结果值
        /// </returns>
        internal virtual int ExecuteInsertInto(InsertInto insertInto, object parameter)
        {
            // OLE DB statement objects and those of other factories alike run through the base
            // factory's Insert, which copies the row's values and calls the statement's Execute.
            if (insertInto is OleDbInsertInto)
            {
                return Insert(insertInto, parameter);
            }

            return Insert(insertInto, parameter);
        }

        /// <summary>
        /// 使用指定参数执行更新SQL对象
        /// </summary>
        /// <param name="update">更新SQL对象</param>
        /// <param name="parameter">执行参数</param>
        /// <returns>
        /// 执行结果值
        /// </returns>
        internal virtual int ExecuteUpdate(Update update, object parameter)
        {
            // Same as for inserts: the base factory's Update copies the values and runs the
            // statement's Execute.
            if (update is OleDbUpdate)
            {
                return Update(update, parameter);
            }

            return Update(update, parameter);
        }

        /// <summary>
        /// 构造Telremex.Data.OleDb.Common.OleDbTableFactory类的实例
        /// </summary>
        public OleDbTableFactory()
        {

        }
    }
}
