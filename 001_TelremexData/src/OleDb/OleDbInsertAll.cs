using System.Collections.Generic;

using Telremex.Data.OleDb.Columns;
using Telremex.Data.OleDb.Tables;
namespace Telremex.Data.OleDb
{
    /// <summary>
    /// The class indicated with asterisk in a select statement
    /// </summary>
    public sealed class OleDbInsertAll : OleDbInsertColumn
    {
        private OleDbInsertColumnCollection _Columns = null;

        /// <summary>
        /// Gets the column collection of schema
        /// </summary>
        private OleDbInsertColumnCollection Columns
        {
            get
            {
                return this._Columns;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="table">The parent of this instance</param>
        /// <param name="owner">The container of the sql statements</param>
        internal OleDbInsertAll(OleDbInsertTable table, ISqlContainer owner)
            : base(new Column(), table, owner)
        {
            // This private InitInstance hides the inherited one; it does not override it. The base
            // constructor has already run the inherited version, which created the parameter name.
            // This call only finds the owning collection and sets the name to "*".
            this.InitInstance();
            this.CreateData();
        }

        /// <summary>
        /// Do the inherited method
        /// </summary>
        /// <returns>True if do baseof method, otherwise return false</returns>
        protected override bool ComponentSqlBuilder()
        {
            // The asterisk registers no SQL of its own. Its effect comes from the schema columns
            // that CreateData adds to the collection.
            return true;
        }

        /// <summary>
        /// Init this instance
        /// </summary>
        private void InitInstance()
        {
            //Get parent
            this._Columns = this.GetSqlContainer() as
                OleDbInsertColumnCollection;
            this.SetName("*");
        }

        /// <summary>
        /// Create data space
        /// </summary>
        private void CreateData()
        {
            // If the owner is not an OleDbInsertColumnCollection, nothing is expanded and "*"
            // contributes nothing.
            if (this.Columns != null)
            {
                //Merge the schema data
                this.Columns.Clear();
                // Clearing first means the collection ends up holding exactly the table's schema
                // columns, with no duplicates from earlier entries.
                this.Columns.AddRange(this.Table.Columns.Schema);
            }
        }
    }
}
