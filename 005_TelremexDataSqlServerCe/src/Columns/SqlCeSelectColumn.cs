/*
 * Represents one column in a SQL Server CE SELECT list and builds its select-list fragment from
 * three derived names: the ordering name, the AS name and the alias. Every constructor runs the
 * base constructor first and then InitInstance, which creates SqlBuilder, so the builder is null
 * until the base constructor returns. ComponentSqlBuilder rebuilds the fragment only while Changed
 * is set, hands the text to the container and then clears Changed. An alias change on the schema
 * sets Changed, which triggers the next rebuild.
 */
#region using

using System.ComponentModel;
using Telremex.Data.Common;
using Telremex.Data.SqlServerCe.Tables;

#endregion

namespace Telremex.Data.SqlServerCe.Columns
{
    public class SqlCeSelectColumn : ColumnComponent
    {
        #region Internal Fields

        /// <summary>
        /// Holds the tokens of the fragment; it is cleared and refilled on every rebuild, so it
        /// never keeps tokens from an earlier build.
        /// </summary>
        internal SqlTextBuilder SqlBuilder;

        #endregion

        #region Public Properties

        /// <summary>
        /// Hides the base Table; because of the as cast, it reads null when the stored table is not
        /// a SqlCeSelectTable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new SqlCeSelectTable Table
        {
            get { return GetTable() as SqlCeSelectTable; }
            internal set { SetTable(value); }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// These three properties recompute their text from the current table, name and schema on
        /// each read, so nothing here is cached.
        /// </summary>
        internal string SqlOrderName
        {
            get { return ConvertToSqlOrder(); }
        }

        internal string SqlParameterName
        {
            get { return ConvertToSqlParameter(); }
        }

        internal string SqlName
        {
            get { return ConvertToSql(); }
        }

        #endregion

        #region Events Handler

        protected override void ColumnSchemaPropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An alias change only marks the column dirty because the alias feeds SqlName, the AS
            // part of the fragment; any other schema change is left to the base handler.
            if (e.PropertyName == "AliasName")
                Changed = true;
            else
                base.ColumnSchemaPropertyChanged(sender, e);
        }

        #endregion

        #region Constructors
        
        protected internal SqlCeSelectColumn(Column schema, SqlCeSelectTable table,
            ISqlContainer schemaMapper)
            : base(schema, table, schemaMapper)
        {
            InitInstance();
        }

        /// <summary>
        /// The changed flag goes to the base, which presumably sets the initial Changed state that
        /// decides whether the first build does any work.
        /// </summary>
        protected internal SqlCeSelectColumn(Column schema, SqlCeSelectTable table,
            ISqlContainer schemaMapper, bool changed)
            : base(schema, table, schemaMapper, changed)
        {
            InitInstance();
        }

        /// <summary>
        /// Builds the column from another column; InitInstance gives the new column its own empty
        /// SqlBuilder instead of sharing the source's builder.
        /// </summary>
        protected internal SqlCeSelectColumn(SqlCeSelectColumn source,
            ISqlContainer schemaMapper)
            : base(source, schemaMapper)
        {
            InitInstance();
        }

        protected internal SqlCeSelectColumn(SqlCeSelectColumn source,
            ISqlContainer schemaMapper, bool changed)
            : base(source, schemaMapper, changed)
        {
            InitInstance();
        }
        
        #endregion

        #region Internal Method

        /// <summary>
        /// With table reference "o" and name "Total" this gives "[o].[Total]"; with no table it
        /// gives "[Total]". Name is inserted as-is.
        /// </summary>
        internal virtual string ConvertToSqlOrder()
        {
            if (Table != null)
                return string.Format("[{0}].[{1}]", 
                    Table.ReferenceSql, 
                    Name);
            else
                return string.Format("[{0}]", Name);
        }

        /// <summary>
        /// A non-empty alias wins; otherwise the name joins table SQL name, column name and
        /// UniqueID with dots, e.g. "Orders.Total.7". Without a schema the UniqueID part is left
        /// out.
        /// </summary>
        internal virtual string ConvertToSql()
        {
            if (ColumnSchema != null && !string.IsNullOrEmpty(ColumnSchema.AliasName))
                return ColumnSchema.AliasName;
            else if (ColumnSchema == null)
                return Table != null ? string.Format("{0}.{1}", Table.ReferenceSql, Name) : Name;
            else if (Table != null)
                return string.Format("{0}.{1}.{2}", Table.ReferenceSql,
                    Name, ColumnSchema.UniqueID);
            else
                return string.Format("{0}.{1}", Name,
                    ColumnSchema.UniqueID);
        }

        /// <summary>
        /// Wraps SqlName in brackets so the dotted default name stays one identifier, e.g.
        /// "[Orders.Total.7]".
        /// </summary>
        /// <summary>
        /// The alias given to the column schema, or empty.
        /// </summary>
        internal string Alias
        {
            get { return GetAlias(); }
        }

        /// <summary>
        /// Passes through whatever AliasName holds, including null; callers test it with
        /// IsNullOrEmpty, so null and empty are treated alike.
        /// </summary>
        internal virtual string GetAlias()
        {
            return ColumnSchema != null ? ColumnSchema.AliasName : string.Empty;
        }

        /// <summary>
        /// The name other clauses (ORDER BY) use for the column: its alias when it has one,
        /// otherwise [table].[column].
        /// </summary>
        internal string GetNewName()
        {
            string alias = GetAlias();
            // Alias "Sum1" gives "[Sum1]"; with no alias, the result falls back to the ordering
            // form, such as "[o].[Total]".
            return string.IsNullOrEmpty(alias) ? SqlOrderName : string.Format("[{0}]", alias);
        }

        /// <summary>
        /// With alias "Sum1" this gives "[Sum1]", so the AS name and GetNewName agree whenever an
        /// alias is set.
        /// </summary>
        internal virtual string ConvertToSqlParameter()
        {
            return string.Format("[{0}]", SqlName);
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Returns true on both paths, so the result never signals failure; only the Changed path
        /// does any work.
        /// </summary>
        protected override bool ComponentSqlBuilder()
        {
            bool flag = false;

            if (Changed)
            {
                ISqlContainer schemaMapper = GetSqlContainer();

                SqlBuilder.Clear();
                SqlBuilder.Add(SqlOrderName);
                SqlBuilder.Add("AS");
                // The tokens are added in this order: ordering name, AS, bracketed SqlName, for
                // example "[o].[Total]", "AS", "[o.Total.7]".
                SqlBuilder.Add(SqlParameterName);

                // Without a container the text is built but not registered, and Changed is still
                // cleared below.
                if (schemaMapper != null)
                {
                    schemaMapper.RegisterSql(this, SqlBuilder.ToString());
                }

                flag = true;
                // Clearing Changed after registering stops repeat calls from rebuilding until an
                // alias or other change sets Changed again.
                Changed = false;
            }
            else
                flag = true;

            return flag;
        }

        /// <summary>
        /// An override that does not call this base version leaves SqlBuilder null, which
        /// ComponentSqlBuilder then dereferences.
        /// </summary>
        protected virtual void InitInstance()
        {
            SqlBuilder = new SqlTextBuilder();
        }

        #endregion

    }
}
