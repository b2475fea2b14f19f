/*
 * Describes a function that returns a table, holding a column list that is linked back to this
 * return. Every constructor assigns the columns through the Columns setter, which raises changing,
 * swaps the list, sets the list's ReturnParent to this, checks the names of a non-empty list and
 * raises changed. ContainsAllColumns tests whether a Table offers every one of these columns.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// A function that return a table.
    /// </summary>
    [TypeConverter(typeof(ReturnTableFunctionConverter))]
    [DefaultProperty("Columns")]
    public class ReturnTableFunction : ReturnFunction
    {
        internal const string ReturnTypeName = "Table-Return";

        #region Column

        private TableFuncColumnList columns;

        internal static class PropertyNames
        {
            public const string Columns = "Columns";
        }

        /// <summary>
        /// The columns of returned table.
        /// </summary>
        [Category("Data-schema")]
        [XmlElement(typeof(Column), ElementName = "Column", Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [ReadOnly(true)]
        public TableFuncColumnList Columns
        {
            get
            {
                return columns;
            }
            set
            {
                // Casting to object forces a reference comparison, so reassigning the same list
                // does nothing and raises no events.
                if ((object)columns != (object)value)
                {
                    NotifyPropertyChanging(PropertyNames.Columns);
                    columns = value;
                    if (columns != null)
                    {
                        columns.ReturnParent = this;
                        // An empty list skips the name check.
                        if (columns.Count > 0)
                        {
                            columns.CheckColumnNames();
                        }
                    }
                    NotifyPropertyChanged(PropertyNames.Columns);
                }
            }
        }
        #endregion

        #region 构造函数
        public ReturnTableFunction() : this(null, null) { }

        public ReturnTableFunction(Function f) : this(f, null) { }

        public ReturnTableFunction(Function f, TableFuncColumnList cols) : base(f)
        {
            // Goes through the setter so the parent link and name check apply; with null columns
            // the field is already null, so no events fire.
            Columns = cols;
        }
        #endregion

        /// <summary>
        /// Writes the field directly, bypassing the setter, so no change events are raised and no
        /// name check runs.
        /// </summary>
        internal void InitColumnCollection()
        {
            columns = new TableFuncColumnList(this);
        }

        /// <summary>
        /// True only if every column of c has a same-named column in s that Equals it; if c has 3
        /// columns and s has 2, it returns false before any lookup.
        /// </summary>
        internal static bool ContainsAllColumns(ReturnTableFunction c, Table s)
        {
            if (c.Columns.Count <= s.Columns.Count)
            {
                Column cc;
                foreach (Column cb in c.Columns)
                {
                    cc = s.Columns.Find(cb.Name);
                    // A missing name or an unequal column ends the check with false at once.
                    if (cc == null || !cb.Equals(cc))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
