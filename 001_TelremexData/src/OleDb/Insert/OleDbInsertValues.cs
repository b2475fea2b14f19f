/*
 * Builds and caches the VALUES clause of an OleDb INSERT and registers its SQL text and parameters
 * with the owning container. A Changed flag gates rebuilding: assigning a different column
 * collection, or a column-collection change broadcast by the container, sets it, and
 * ComponentSqlBuilder clears it. Each column's Variable becomes a CommandData through the
 * inherited BuildValues, and the pieces are joined into one clause.
 */
using System.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.OleDb.Columns;

namespace Telremex.Data.OleDb.Insert {
	public class OleDbInsertValues : InsertValuesComponent {
		#region Fields
		private Dictionary<ISqlComponent, CommandData> commandDatas;
		private OleDbInsertColumnCollection columnSource;
		private SqlTextBuilder sqlSource;
		private ParameterCollection parameters;
		#endregion

		#region Define Properties
		/// <summary>
		/// 获取选中的列集合。
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public new OleDbInsertColumnCollection Columns {
			get { return GetSelectedColumns() as OleDbInsertColumnCollection; }
		}
		#endregion

		#region Construct
		/// <summary>
		/// InitInstance must run first so that the caches exist before anything can trigger a
		/// build.
		/// </summary>
		public OleDbInsertValues(OleDbInsertColumnCollection columns, ISqlContainer container) {
			InitInstance();
			SetInsertColumns(columns);
			SetSqlContainer(container);
		}
		#endregion

		#region Override Methods
		protected override DataFactory GetDataFactory() {
			return Common.OleDbDataFactory.Instance;
		}

		protected override InsertColumnCollection GetSelectedColumns() {
			return columnSource;
		}
		#endregion

		#region Define Methods
		protected virtual void SetInsertColumns(OleDbInsertColumnCollection columns) {
			// Only a different collection instance marks the component for rebuilding.
			if (columnSource != columns) {
				columnSource = columns;
				Changed = true;
			}
		}
		#endregion

		#region SqlComponentBase Methods
		protected override void SetSqlContainer(ISqlContainer container) {
			base.SetSqlContainer(container);
			ISqlSite site = GetSqlSite();
			// The handler is subscribed only when the site's container can broadcast component
			// changes.
			if (site != null && (site.Container is IBroadcastSqlContainerChanged)) {
				((IBroadcastSqlContainerChanged)site.Container).SqlComponentChanged += new SqlComponentChangedEventHandler(
					OleDbInsertValues_SqlComponentChanged
				);
			}
		}

		private void OleDbInsertValues_SqlComponentChanged(ISqlContainer sender, SqlComponentChangedEventArgs e) {
			if (e != null && e.SqlComponent is OleDbInsertColumnCollection) {
				Changed = true;
			}
		}

		protected override bool ComponentSqlBuilder() {
			bool result = false;
			if (Changed) {
				// All three caches are cleared so that a rebuild carries over no markers or
				// parameters from an earlier column set.
				commandDatas.Clear();
				sqlSource.Clear();
				parameters.Clear();
				// With no columns, nothing is built or registered and the method returns false.
				if (((IColumnCollection)columnSource).Count > 0) {
					SqlTextBuilder sqlStrings = new SqlTextBuilder(",");
					CommandData data = null;
					foreach (OleDbInsertColumn column in columnSource.InsertColumns) {
						// A column is a dictionary key, so a column listed twice makes
						// Dictionary.Add throw.
						data = BuildValues(column, column.Variable);
						commandDatas.Add(column, data);
					}
					foreach (var item in commandDatas) {
						// For example, one column holding 5 and one holding Column.DEFAULT give a
						// marker and DEFAULT joined by a comma inside the parentheses, with a
						// single parameter registered.
						if (!string.IsNullOrEmpty(item.Value.SqlText)) {
							sqlStrings.Add(item.Value.SqlText);
						}
						if (item.Value.Parameters != null){
							parameters.AddRange(item.Value.Parameters);
						}
					}
					sqlSource.Add("VALUES");
					sqlSource.Add("(");
					sqlSource.Add(sqlStrings.ToString());
					sqlSource.Add(")");
					if (GetSqlContainer() != null) {
						GetSqlContainer().RegisterSql(this, sqlSource.ToString());
						GetSqlContainer().RegisterParameter(this, parameters.ToArray());
					}
					result = true;
				}
				Changed = false;
			} else {
				// An unchanged component reports success without registering again.
				result = true;
			}
			return result;
		}
		#endregion

		protected virtual void InitInstance() {
			commandDatas = new Dictionary<ISqlComponent, CommandData>();
			sqlSource = new SqlTextBuilder();
			parameters = new ParameterCollection();
		}
	}
}
