/*
 * Represents one column of an OleDb UPDATE statement and builds its "name=marker" fragment,
 * registering the SQL and the parameter with its container. The column name is quoted according to
 * the site's provider. InitFromColumnSchema derives the stored name, uppercasing it for Oracle.
 * Every constructor calls InitInstance, which creates the text builder and a parameter prefix that
 * stays fixed for the instance's life. OleDbUpdateAll is a column named "*" that fills its
 * container with every column of the table's schema and registers no SQL of its own.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;

#region

using Telremex.Data.Common;
using Telremex.Data.OleDb.Common;

#endregion

namespace Telremex.Data.OleDb.Columns
{
    /// <summary>
    /// 单列更新描述对象
    /// </summary>
    public class OleDbUpdateColumn : ColumnComponent
    {
        #region	Properties

        /// <summary>
        /// Reused text buffer for the fragment. It is cleared on each rebuild so repeated builds do
        /// not accumulate text.
        /// </summary>
        private SqlTextBuilder _literal;

        /// <summary>
        /// 更新的表对象
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public OleDbUpdateTable Table
		{
			get
			{
				return this.GetTable() as OleDbUpdateTable;
			}
			internal set
			{
				this.SetTable(value);
			}
		}
		/// <summary>
		/// 获取参数前缀名称
		/// </summary>
		internal string sysColumnName
		{
			get
			{
				return this._parameterPrefixName;
			}
		}
		/// <summary>
		/// 处理数据库特殊的列名称
		/// </summary>
		internal string columnName
		{
			get
			{
				// Each provider uses its own identifier quoting. For a column named Price this
				// gives [Price] for SqlClient, SqlServerCe and MsAccess, "Price" for Oracle and
				// `Price` for MySql. Any other provider, or no site, gets the bare name.
				OleDbSite scsite = this.GetSqlSite() as OleDbSite;
				if (scsite != null)
				{
					if (scsite.ProviderID == DbProviderID.SqlClient
                        || scsite.ProviderID == DbProviderID.SqlServerCe
                        || scsite.ProviderID == DbProviderID.MsAccess)
					{
						return string.Format("[{0}]", this.Name);
					}
					else if (scsite.ProviderID == DbProviderID.Oracle)
					{
						return string.Format("\"{0}\"", this.Name);
					}
					else if (scsite.ProviderID == DbProviderID.MySql)
					{
						return string.Format("`{0}`", this.Name);
					}
				}
				return this.Name;
			}
		}
        /// <summary>
        /// 获取更新列容器集合
        /// </summary>
        internal OleDbUpdateColumnCollection ColumnCollection
        {
            get
            {
                return this.GetSqlContainer() as OleDbUpdateColumnCollection;
            }
        }
        /// <summary>
        /// The empty value is replaced in every constructor through InitInstance.
        /// </summary>
        private string _parameterPrefixName = string.Empty;

        #endregion
        #region	Constructors

        /// <summary>
		/// 初始化新实例对象
		/// </summary>
		/// <param name="original">原始列对象</param>
		/// <param name="container">SQL容器对象</param>
		protected internal OleDbUpdateColumn(OleDbUpdateColumn original, ISqlContainer container)
			: base(original, container)
		{
			this.InitInstance();
		}
		/// <summary>
		/// 初始化新实例对象
		/// </summary>
		/// <param name="original">原始列对象</param>
		/// <param name="container">SQL容器对象</param>
		/// <param name="saveconstant">是否拷贝常量对象值</param>
		protected internal OleDbUpdateColumn(OleDbUpdateColumn original, ISqlContainer container, bool saveconstant)
			: base(original, container, saveconstant)
		{
			this.InitInstance();
		}
        /// <summary>
		/// 初始化新实例对象
		/// </summary>
		/// <param name="column">列的描述</param>
		/// <param name="table">表对象</param>
		/// <param name="container">SQL容器对象</param>
		protected internal OleDbUpdateColumn(Column column, OleDbUpdateTable table, ISqlContainer container)
            : base(column, table, container)
		{
			this.InitInstance();
		}
		/// <summary>
		/// 初始化新实例对象
		/// </summary>
		/// <param name="column">列的描述</param>
		/// <param name="table">表对象</param>
		/// <param name="container">SQL容器对象</param>
		/// <param name="saveconstant">是否拷贝常量对象值</param>
        protected internal OleDbUpdateColumn(Column column, OleDbUpdateTable table, ISqlContainer container, bool saveconstant)
            : base(column, table, container, saveconstant)
		{
			this.InitInstance();
        }
        #endregion
        #region	Protected Methods

        /// <summary>
		/// 设置站点对象，同时完成内部动态初始化
		/// </summary>
        protected override void SetSqlSite(ISqlSite site)
        {
            base.SetSqlSite(site);
            // The name depends on the site's provider, since Oracle names are uppercased. It is
            // therefore recomputed whenever a site is attached.
            if (site != null)
            {
                this.InitFromColumnSchema();
            }
        }
        /// <summary>
		/// 处理SQL构建
		/// </summary>
		/// <returns>如果处理成功返回True</returns>
        protected override bool ComponentSqlBuilder()
        {
            bool result = false;
            // Rebuilding happens only when the column is marked changed. An unchanged column keeps
            // whatever was registered earlier and still reports success.
            if (this.Changed)
            {
                ISqlContainer container = this.GetSqlContainer();
                CommandData childData = null;
                this._literal.Clear();
                this._literal.Add(this.columnName);
                // Without an update column collection the fragment is just the column name, and a
                // null parameter list is registered.
                if (this.ColumnCollection != null)
                {
                    // The fixed per-instance prefix is passed in, so rebuilding the same column
                    // reuses the same parameter name instead of drawing a new one.
                    childData = this.ColumnCollection.GetChildSqlData(this, this._parameterPrefixName);
                    this._literal.Add("=");
                    this._literal.Add(childData.SqlText);
                }
                if (container != null)
                {
                    container.RegisterSql(this, this._literal.ToString());
                    if (childData != null)
                    {
                        container.RegisterParameter(this, childData.Parameters.ToArray());
                    }
                    else
                    {
                        container.RegisterParameter(this, null);
                    }
                }
                result = true;
                // The flag is reset only after registration, so the next call does nothing until
                // the column changes again.
                this.Changed = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 根据列架构初始化参数名称
        /// </summary>
        protected override void InitFromColumnSchema()
        {
            if (this._columnSchema == null)
            {
                this._name = string.Empty;
                return;
            }
            OleDbSite scsite = this.GetSqlSite() as OleDbSite;
			// If this column has no site of its own, the provider is looked up through its
			// container's site when the container is a component.
			if (scsite == null && this.GetSqlContainer() is ISqlComponent)
				scsite = ((ISqlComponent)this.GetSqlContainer()).Site as OleDbSite;
			if (scsite != null && scsite.ProviderID == DbProviderID.Oracle)
			{
				this._name = this._columnSchema.Name.ToUpper();
			}
			else
			{
				this._name = this._columnSchema.Name;
			}
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// 初始化该更新对象
        /// </summary>
        protected virtual void InitInstance()
        {
            this._literal = new SqlTextBuilder();
            // Each instance draws its parameter prefix once here. This is the value later handed
            // to GetChildSqlData.
            _parameterPrefixName = UniqueNames.Parameter.Next();
        }
	    #endregion
    }
    /// <summary>
	/// 更新所有列
	/// </summary>
	public sealed class OleDbUpdateAll : OleDbUpdateColumn
	{
		private OleDbUpdateColumnCollection _ColumnCollections;

		/// <summary>
		/// 更新所有列集合对象
		/// </summary>
		protected OleDbUpdateColumnCollection ColumnCollections
		{
			get
			{
				return _ColumnCollections;
			}
		}
		/// <summary>
		/// 初始化新实例对象
		/// </summary>
		/// <param name="table">插入列的表对象</param>
		/// <param name="container">SQL容器对象</param>
		internal OleDbUpdateAll(OleDbUpdateTable table, ISqlContainer container)
			: base(new Column(), table, container)
		{
			this.InitColumnCollection();
		}
        /// <summary>
        /// 构建器
        /// </summary>
        /// <returns>如果处理成功返回True</returns>
        protected override bool ComponentSqlBuilder()
        {
            // The "*" column registers no SQL itself. The individual columns added to its
            // collection produce the SET text.
            return true;
        }
        /// <summary>
        /// 初始化该更新对象
        /// </summary>
        protected override void InitInstance()
        {
            base.InitInstance();
            // This override runs from the base constructor, before the OleDbUpdateAll constructor
            // body, so the collection field is already set when InitColumnCollection runs.
            this._ColumnCollections = this.GetSqlContainer() as OleDbUpdateColumnCollection;
            this.SetName("*");
        }
        private void InitColumnCollection()
		{
			if (this.ColumnCollections != null)
			{
				// The collection is emptied first so the result is exactly the table's full column
				// schema, with nothing left over from earlier additions.
				this.ColumnCollections.Clear();
                this.ColumnCollections.AddRange(this.Table.Columns.Schema);
			}
		}
	}
}
