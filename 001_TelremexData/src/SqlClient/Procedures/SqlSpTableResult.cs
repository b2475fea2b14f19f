/*
 * Groups columns into numbered, named table results and keys each result by a data-schema object.
 * SqlSpTableResult keeps its columns in an ordered list. SqlSpTableResultCollection wraps a
 * Dictionary, so keys follow its equality rules: Add throws on a duplicate key, the indexer setter
 * replaces the entry, and enumeration yields key/result pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Telremex.Data.SqlClient.Procedures
{
    public class SqlSpTableResult
    {
        private List<Column> columns;
        private int number = 0;
        private string name = string.Empty;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Column[] ColumnSchema
        {
            get { return GetColumnSchema(); }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IList<Column> Columns
        {
            // Returns the live list, so callers can add or remove columns, and ColumnSchema will
            // then reflect those changes.
            get { return columns; }
        }

        internal SqlSpTableResult()
            : this((Column[])null)
        {
        }

        /// <summary>
        /// A null array gives an empty list; otherwise the columns are copied, so later changes to
        /// the array do not reach this result.
        /// </summary>
        public SqlSpTableResult(Column[] columns)
        {
            if (columns == null)
            {
                this.columns = new List<Column>();
            }
            else
            {
                this.columns = new List<Column>(columns);
            }
        }

        protected virtual Column[] GetColumnSchema()
        {
            // Returns a new array on each call; editing it leaves Columns unchanged.
            return columns.ToArray();
        }

    }

    public class SqlSpTableResultCollection : System.Collections.Generic.IEnumerable<KeyValuePair<object,SqlSpTableResult>>
    {
        private Dictionary<object, SqlSpTableResult> tables;

        public int Count { get { return tables.Count; } }

        public SqlSpTableResult this[object dataschema]
        {
            // Reading a key that is not present throws KeyNotFoundException.
            get { return tables[dataschema]; }
            set { tables[dataschema] = value; }
        }

        public SqlSpTableResultCollection()
        {
            tables = new Dictionary<object, SqlSpTableResult>();
        }

        public void Add(object dataSchema, SqlSpTableResult table)
        {
            // Throws ArgumentException when the key is already present; use the indexer to replace
            // an entry instead.
            tables.Add(dataSchema, table);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Clear()
        {
            tables.Clear();
        }

        public bool ContainsDataSchema(object dataSchema)
        {
            return tables.ContainsKey(dataSchema);
        }

        public bool Remove(object dataSchema)
        {
            return tables.Remove(dataSchema);
        }

        System.Collections.Generic.IEnumerator<KeyValuePair<object, SqlSpTableResult>> System.Collections.Generic.IEnumerable<KeyValuePair<object, SqlSpTableResult>>.GetEnumerator()
        {
            return tables.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }
}
