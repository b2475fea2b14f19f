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
        internal override int Insert(InsertInto insertInto, object parameter)
        {
            // Only OLE DB statement objects run through their own Into; any other InsertInto
            // falls back to the base factory, so objects from other factories still work.
            if (insertInto is OleDbInsertInto)
            {
                return ((OleDbInsertInto)insertInto).Into(parameter);
            }

            return base.Insert(insertInto, parameter);
        }

        /// <summary>
        /// 使用指定参数执行更新SQL对象
        /// </summary>
        /// <param name="update">更新SQL对象</param>
        /// <param name="parameter">执行参数</param>
        /// <returns>
        /// 执行结果值
        /// </returns>
        internal override int Update(Update update, object parameter)
        {
            // Same dispatch as for inserts: OleDbUpdate runs itself, any other Update goes to the
            // base implementation.
            if (update is OleDbUpdate)
            {
                return ((OleDbUpdate)update).Execute(parameter);
            }

            return base.Update(update, parameter);
        }

        /// <summary>
        /// 构造Telremex.Data.OleDb.Common.OleDbTableFactory类的实例
        /// </summary>
        public OleDbTableFactory()
        {

        }
    }
}
