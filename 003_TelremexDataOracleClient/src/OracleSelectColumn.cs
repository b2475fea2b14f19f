/*
 * Represents one column of an Oracle SELECT list and renders it as a fragment of the form
 * "table-alias"."NAME" AS "alias". The column name is taken from the column schema and
 * upper-cased. The alias comes from the schema's AliasName, the owning table's alias or the schema
 * UniqueID. ComponentSqlBuilder rebuilds the token list only while Changed is set, passes the text
 * to the SQL container and clears the flag. Every constructor calls InitInstance, so sqlTokens
 * exists before any build.
 */
using System;
using System.Data.Common;
using System.Data.OracleClient;
using Telremex.Collections.Generic;
using Telremex.Data.Common;
using Telremex.Data.Schema;

namespace Telremex.Data.OracleClient {
	public class OracleSelectColumn : ColumnComponent {
		internal SqlTokenList sqlTokens;

		public OracleSelectTable Table {
			get { return GetTable() as OracleSelectTable; }
			internal set { SetTable(value); }
		}

		internal String QualifiedName {
			get { return BuildQualifiedName(); }
		}

		internal String QuotedAlias {
			get { return BuildQuotedAlias(); }
		}

		internal String Alias {
			get { return BuildAlias(); }
		}

		protected internal OracleSelectColumn(OracleSelectColumn source, ISqlContainer container)
			: base(source, container) {
			
			InitInstance();
		}

		protected internal OracleSelectColumn(OracleSelectColumn source, ISqlContainer container, bool deep)
			: base(source, container, deep) {

			InitInstance();
		}

		protected internal OracleSelectColumn(
				Column column,
				OracleSelectTable table,
				ISqlContainer container)
			: base(column,
				  table,
				  container) {
			
			InitInstance();
		}

		protected internal OracleSelectColumn(
				Column column,
				OracleSelectTable table,
				ISqlContainer container,
				bool deep)
			: base(column,
				  table,
				  container, deep) {
			
			InitInstance();
		}

		/// <summary>
		/// Returns true on both paths; when nothing changed, the SQL registered earlier is left as
		/// it is.
		/// </summary>
		protected override bool ComponentSqlBuilder() {
			bool b = false;
			
			if(Changed) {
				ISqlContainer c = GetSqlContainer();
				// Clearing first keeps tokens from an earlier build from piling up in the
				// fragment.
				sqlTokens.Clear();
				sqlTokens.Add(QualifiedName);
				sqlTokens.Add("AS");
				sqlTokens.Add(QuotedAlias);

				if(c != null) {
					c.RegisterSql(this, sqlTokens.ToString());
				}
				
				b = true;
				// The flag is reset only after registration, so the next call skips the rebuild.
				Changed = false;
			} else {
				b = true;
			}

			return b;
		}

		protected override void InitFromColumnSchema() {
			// With no schema the name becomes empty.
			if(ColumnSchema == null) {
				SetName(String.Empty);
				return;
			}
			
			SetName(ColumnSchema.Name.ToUpper());
		}

		internal virtual String BuildQualifiedName() {
			if(Table != null) {
				// Both parts are double-quoted, so Oracle matches them case-sensitively against
				// the upper-cased name.
				return String.Format("\"{0}\".\"{1}\"", Table.TableAlias, Name);
			}
			
			return String.Format("\"{0}\"", Name);
		}

		internal virtual String BuildAlias() {
			// An explicit AliasName wins; otherwise, for example, table alias T1, name ID and
			// UniqueID 7 give T1_ID_7.
			if(ColumnSchema != null && !String.IsNullOrEmpty(ColumnSchema.AliasName)) {
				return ColumnSchema.AliasName;
			}
			
			if(Table != null) {
				if(ColumnSchema == null) {
					return String.Format("{0}_{1}", Table.TableAlias, Name);
				}
				return String.Format("{0}_{1}_{2}", Table.TableAlias, Name, ColumnSchema.UniqueID);
			}
			
			if(ColumnSchema == null) {
				return Name;
			}
			
			return String.Format("{0}_{1}", Name, ColumnSchema.UniqueID);
		}

		internal virtual String BuildQuotedAlias() {
			return String.Format("\"{0}\"", Alias);
		}

		protected virtual void InitInstance() {
			sqlTokens = new SqlTokenList();
		}
	}
}
