/*
 * Defines the OleDb MAX and MIN aggregate functions as thin sealed subclasses that pass their SQL
 * keyword to OleDbAggregateFunction, taking either a column with its table collection or an
 * arbitrary argument.
 */
namespace Telremex.Data.OleDb.Functions.Aggregate {
	public sealed class OleDbMax : OleDbAggregateFunction {
		public OleDbMax(Column param, Tables.OleDbSelectTableCollection tables, ISqlContainer container)
			: base("MAX", param, tables, container) {
		}

		public OleDbMax(object param, ISqlContainer container)
			: base("MAX", param, container) {
		}
	}

	public sealed class OleDbMin : OleDbAggregateFunction {
		public OleDbMin(Column param, Tables.OleDbSelectTableCollection tables, ISqlContainer container)
			: base("MIN", param, tables, container) {
		}

		public OleDbMin(object param, ISqlContainer container)
			: base("MIN", param, container) {
		}
	}
}
