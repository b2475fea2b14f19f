/*
 * Holds the result sets that a stored procedure returns. Each MySqlSpTableResult is a list of
 * columns, and the collection maps a data-schema object to one such result through a dictionary,
 * so both adding and reading go by that key.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data.MySql.Procedures
{
    /// <summary>
    /// 存储过程返回的一个结果集的列。
    /// </summary>
    public class MySqlSpTableResult
    {
        /// <summary>
        /// Created empty by the internal constructor; Columns hands out this same list as an IList,
        /// so callers fill it in place.
        /// </summary>
        private List<Column> columns;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IList<Column> Columns
        {
            get { return columns; }
        }

        internal MySqlSpTableResult()
        {
            columns = new List<Column>();
        }
    }

    /// <summary>
    /// 存储过程返回的结果集，以描述结果集的数据架构对象为键。
    /// </summary>
    public class MySqlSpTableResultCollection : IEnumerable<KeyValuePair<object, MySqlSpTableResult>>
    {
        /// <summary>
        /// Dictionary rules apply: Add throws on a duplicate or null schema key, and the indexer
        /// throws for a schema that was never added.
        /// </summary>
        private Dictionary<object, MySqlSpTableResult> tables;

        public int Count { get { return tables.Count; } }

        public MySqlSpTableResult this[object dataSchema]
        {
            get { return tables[dataSchema]; }
        }

        public MySqlSpTableResultCollection()
        {
            tables = new Dictionary<object, MySqlSpTableResult>();
        }

        public void Add(object dataSchema, MySqlSpTableResult table)
        {
            tables.Add(dataSchema, table);
        }

        IEnumerator<KeyValuePair<object, MySqlSpTableResult>> IEnumerable<KeyValuePair<object, MySqlSpTableResult>>.GetEnumerator()
        {
            return tables.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }
}
