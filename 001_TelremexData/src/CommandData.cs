using Telremex.Data;
using System.Security.Permissions;
namespace Telremex.Data
{
    /// <summary>
    ///  提供命令数据。
    /// </summary>
    public class CommandData
    {
        /// <summary>
        /// SQL 语句。
        /// </summary>
        private string _sqlText;
        /// <summary>
        /// 参数集合。
        /// </summary>
        private ParameterCollection _parameters = null;

        /// <summary>
        /// 初始化类的实例。
        /// </summary>
        public CommandData()
        {
            // The collection is created once and is never replaced; Clear only empties it, so
            // references held by callers stay valid.
            _parameters = new ParameterCollection();
        }
        /// <summary>
        /// 获取或设置 SQL 语句。
        /// </summary>
        public string SqlText
        {
            get { return _sqlText; }
            set { _sqlText = value; }
        }

        /// <summary>
        /// 获取参数集合。
        /// </summary>
        public ParameterCollection Parameters
        {
            get { return _parameters; }
        }
        /// <summary>
        /// 移除当前数据。
        /// </summary>
        public void Clear()
        {
            // After Clear, SqlText is an empty string, whereas a new instance starts with SqlText
            // as null.
            _sqlText = string.Empty;
            _parameters.Clear();
        }
    }
}
