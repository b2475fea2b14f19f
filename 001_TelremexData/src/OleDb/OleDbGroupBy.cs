/*
 * Builds the GROUP BY clause of an OLE DB select from two child components: a column collection
 * and a HAVING part, created in that order by the constructor. The children push their SQL and
 * parameters back through RegisterSql and RegisterParameter, which store them in the two
 * CommandData fields. While Changed is set, ComponentSqlBuilder asks the columns and then the
 * having part to build. It then joins "GROUP BY" with their stored text and hands that text and
 * the merged parameters to the container.
 */
using System;
using System.ComponentModel;

using Telremex.Data;
using Telremex.Data.Common;

namespace Telremex.Data.OleDb
{
	/// <summary>
	/// Represent a GROUP BY component of OLE DB data.
	/// </summary>	
	public sealed class OleDbGroupBy : GroupBy
	{
		private OleDbSelectTableCollection tables;
		/// <summary>
		/// Receives the SQL text and parameters that the column collection registers, not those of
		/// the having part.
		/// </summary>
		private CommandData parameter;
		/// <summary>
		/// Receives the SQL text and parameters that the having part registers.
		/// </summary>
		private CommandData column;
		private OleDbGroupByColumnCollection columns;
		private OleDbHaving having;
		private bool hasColumn = false;
		private ParameterCollection sqlParameters;
		/// <summary>
		/// Holds the pieces of the clause, rebuilt from scratch by each build that runs while
		/// Changed is set.
		/// </summary>
		private SqlTextCollection sqlText;
		
		/// <summary>
		/// Gets a OleDbHaving object.
		/// </summary>
		public OleDbHaving Having
		{
			get { return this.GetHaving() as OleDbHaving; }
		}

		/// <summary>
		/// Gets the collection of columns.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public OleDbGroupByColumnCollection Columns
		{
			get { return columns; }
		}

		/// <summary>
		/// True only while a column collection is attached and holds at least one column.
		/// </summary>
		internal bool HasColumn
		{
			get { return HasColumnData(); }
		}

		#region Constructor
		public OleDbGroupBy( OleDbSelectTableCollection tables , ISqlContainer container )
		{
			parameter = new CommandData();
			column = new CommandData();
			sqlText = new SqlTextCollection();
			sqlParameters = new ParameterCollection();

			// The tables field starts null, so SetTables marks the object changed here unless the
			// argument is also null.
			SetTables( tables );
			SetSqlContainer( container );

			// Runs after SetTables because the column collection is built from the tables field,
			// and the having part is built from that collection.
			InitializeComponents();
		}
		#endregion

		#region GroupBy
		/// <summary>
		/// Groups by the column list.
		/// </summary>
		/// <param name="column">The column list.</param>
		public override void By( Column column )
		{
			// Setting Changed makes the next build regenerate the clause with the new column.
			columns.Add( column );
			Changed = true;
		}
		#endregion

		#region Override methods
		/// <summary>
		/// Accepts only a column collection or having part that differs from the one held; adding
		/// the same instance again, or any other component type, throws.
		/// </summary>
		protected override void AddComponent( ISqlComponent component )
		{
			if ( component is OleDbGroupByColumnCollection && component != columns )
			{
				columns = component as OleDbGroupByColumnCollection;
				component.Site = this.CreateSqlSite( component );
				Changed = true;
			}
			else if ( component is OleDbHaving && component != having )
            {
				having = component as OleDbHaving;
				component.Site = this.CreateSqlSite( component );
				Changed = true;
            }
			else
				throw GetDataFactory().CreateSqlObjectException( "Only column collection" , null );
		}

		protected override bool ContainsComponent( ISqlComponent component )
		{
			bool ret = false;

			if ( component != null &&  ( component == columns || component == having ) )
				ret = true;

			return ret;
		}

		/// <summary>
		/// Clears the stored SQL and parameters of the removed child, so a later build cannot reuse
		/// them; for a component that is neither child it changes nothing and returns false.
		/// </summary>
		protected override bool RemoveComponent( ISqlComponent component )
		{
			bool ret = false;

			if ( component == columns )
			{
				columns = null;
				parameter.SqlText = String.Empty;
				parameter.Parameters.Clear();
				ret = true;
			}
			else if ( component == having )
			{
				having = null;
				column.SqlText = String.Empty;
				column.Parameters.Clear();
				ret = true;
			}

			if ( ret )
			{
				if ( component.Site != null )
					component.Site = null;

				Changed = true;
			}

			return ret;
		}

		/// <summary>
		/// A child calls this back during its own build; the text goes to the slot for that child,
		/// and false is returned for any other component.
		/// </summary>
		protected override bool RegisterSql( ISqlComponent component , string sql )
		{
			bool ret = false;
			
			if ( component == columns )
			{
				parameter.SqlText = sql;
				ret = true;
			}
			else if ( component == having )
			{
				column.SqlText = sql;
				ret = true;
			}

			return ret;
		}

		protected override bool RegisterParameter( ISqlComponent component , System.Data.IDataParameter[] parameters )
		{
			bool ret = false;

			if ( component == columns )
			{				
				// Clearing first makes each registration replace, not extend, the earlier
				// parameters of this child.
				this.parameter.Parameters.Clear();
				this.parameter.Parameters.AddRange( parameters );
				ret = true;
			}
			else if ( component == having )
			{				
				this.column.Parameters.Clear();
				this.column.Parameters.AddRange( parameters );
				ret = true;
			}

			return ret;
		}

		/// <summary>
		/// A change in either child only marks this clause for rebuilding; the rebuild waits for
		/// the next ComponentSqlBuilder call.
		/// </summary>
		protected override void BroadcastComponentChanged( ISqlComponent component , SqlComponentChangedEventArgs arg )
		{
			if ( component == columns )
				Changed = true;
			else if ( component == having )
                Changed = true;
		}

		protected override bool ComponentSqlBuilder()
		{
			bool ret = false;

			// 判断SQL代码是否已经创建
			if ( Changed )
			{
				// 获得组件容器
				ISqlContainer container = this.GetSqlContainer();
			
				// 清空现有SQL代码
				sqlText.Clear();
				
				// 清空现有SQL参数
				sqlParameters.Clear();

				// 判断COLUMN成员是否可用
				if ( HasColumnData() )
				{
					// 构造Column SQL代码
					ret = ( (ISqlComponent) columns ).SqlBuilder();

					// 构造Having SQL代码
					if (ret && having != null)
						ret = ( (ISqlComponent) having ).SqlBuilder();

					// 创建完整SQL代码
					if (ret)
					{
						// 创建SQL代码
						sqlText.Add("GROUP BY");
						// The columns' text follows GROUP BY and the having text comes last; both
						// were filled by the children's RegisterSql calls during the builds above.
						sqlText.Add(parameter.SqlText);
						sqlText.Add(column.SqlText);

						// 创建完整SQL参数
						sqlParameters.AddRange(parameter.Parameters);
						// Parameters are merged in the same order as the text, columns first.
						sqlParameters.AddRange(column.Parameters);
					}
				}
				else
				{
					// With no columns the having part is not built, and the container receives the
					// just-cleared, empty text and parameter list.
					ret = true;
				}

				// 输出SQL代码
				if (ret && container != null)
				{
					// Registration happens only when both builds succeed; on failure Changed is
					// kept, so the next build tries again.
					container.RegisterSql(this, sqlText.ToString());
					container.RegisterParameter(this, sqlParameters.ToArray());
				}

				// 标识SQL代码已经创建
				if (ret)
					Changed = false;
			}
			else
			{
				// Nothing has changed since the last successful build, so the container keeps what
				// it was given before.
				ret = true;
			}

			return ret;
		}

		protected override GroupByColumnCollection GetColumns()
		{
			return columns;
		}

		protected override DataFactory GetDataFactory()
		{
			return OleDbDataFactory.Instance;
		}

		protected override Having GetHaving()
		{
			return having;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			return new SqlComponentCollection( new ISqlComponent[] { columns ,
                this.having } );
		}
		#endregion

		#region Private operator
		private OleDbSelectTableCollection GetTables()
		{
			return tables;
		}

		private void SetTables( OleDbSelectTableCollection tables )
		{
			if ( this.tables != tables )
			{
				this.tables = tables;
				Changed = true;
			}
		}

		private void InitializeComponents()
		{
			columns = new OleDbGroupByColumnCollection( this.tables , this );

			having = new OleDbHaving( columns , this );
		}

		private bool HasColumnData()
		{
			bool ret = false;

			// Reports no data if the columns were removed, since columns is then null.
			if ( columns != null && ( (IColumnCollection) columns ).Count > 0 )
				ret = true;

			return ret;
		}
		#endregion
	}
}
