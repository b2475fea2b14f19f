/*
 * Produces the SQL fragment for one table in an Oracle select: the table's name followed by its
 * alias. InitInstance gives each instance a generated alias and the cache that ComponentSqlBuilder
 * needs, so it must run before any build. A build runs only while Changed is set; it refills the
 * cache and registers the text with the SQL container if one exists. Columns exposes the base
 * schema as the Oracle select type made by CreateColumnSchema.
 */
using Telremex;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Text;


namespace Telremex.Data.OracleClient {
    public class OracleSelectTable : TableComponent {
        #region Fields
		private string _TableAlias = string.Empty;
		internal StringBuilderList _SqlCache;
        #endregion Fields
        #region Properties
        public OracleSelectColumnSchema Columns {
            get { return GetColumnSchema() as OracleSelectColumnSchema; }
        }
		internal string TableAlias {
			get { return _TableAlias; }
			set { _TableAlias = value; }
		}
		internal string TableSql {
			get { return SQLBy(); }
		}
		internal string AliasSql {
			get { return AliasBy(); }
		}
		#endregion Properties
		#region Constructors
		protected internal OracleSelectTable(object dataFactory, ISqlContainer sqlContainer) : base(dataFactory, sqlContainer) { }
		#endregion Constructors
		#region Methods
		protected override bool ComponentSqlBuilder() {
			bool result = false;
			if (Changed) {
				ISqlContainer container = GetSqlContainer();
				// Clearing first keeps a rebuild from adding a second name and alias after the old
				// ones.
				_SqlCache.Clear();
				_SqlCache.Add(TableSql);
				_SqlCache.Add(AliasSql);
				if (container != null) {
					container.RegisterSql(this, _SqlCache.ToString());
				}
				result = true;
				// With Changed reset, later calls skip the rebuild and return true without
				// registering again, until Changed is set once more.
				Changed = false;
			}
			else {
				result = true;
			}
			return result;
		}
		
		protected OracleDataFactory GetDataFactory() {
			return OracleDataFactory.Instance;
		}
		
		protected override ColumnSchema CreateColumnSchema(Telremex.Data.Common.Column[] schema, TableComponent table) {
			return new OracleSelectColumnSchema(schema, table as OracleSelectTable);
		}
		
		protected override void InitInstance() {
			base.InitInstance();
			// Every instance takes a new alias from the shared generator, and AliasBy returns it.
			TableAlias = AliasProvider.Generator.NextAlias();
			_SqlCache = new StringBuilderList();
		}
		
		/// <summary>
		/// Subclasses override SQLBy or AliasBy to change what TableSql or AliasSql put into the
		/// cached SQL.
		/// </summary>
		internal virtual string SQLBy() {
			return Name;
		}
		
		internal virtual string AliasBy() {
			return TableAlias;
		}
		#endregion Methods
    }
}
