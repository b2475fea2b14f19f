using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using Telremex.Collections;
using Telremex.Data;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
	/// <summary>
	/// MultiResults
	/// </summary>
	[DefaultProperty("Tables")]
	[TypeConverter(typeof(ProcedureObjectResultConverter))]
	public sealed class MultiResults : ProcedureObjectResult
	{
		private MultiResultsTableList tables;

		#region properties

		/// <summary>
		/// Gets or sets the tables.
		/// </summary>
		/// <value>
		/// The tables.
		/// </value>
		[XmlElement(typeof(TableProcedureReference), ElementName = "TableRef",
			Namespace = "http://www.vendor.example/2013/1/TelremexData")]
		[Category("Table-Results")]
		[ReadOnly(true)]
		public MultiResultsTableList Tables
		{
			get
			{
				return tables;
			}
			set
			{
				if (tables != value)
				{
					NotifyPropertyChanging("Tables");

					if (tables != null)
					{
						// The handler is detached before the old list is cleared and its owner
						// dropped, so that teardown does not reach this procedure's
						// PropertiesByName.
						tables.CollectionChanged -= OnTablesRefsListCollectionChanged;

						if (tables.Count > 0)
						{
							tables.ClearResultTables();
						}

						tables.Owner = null;
					}

					tables = value;

					if (tables != null)
					{
						// Owner is set before AddResultTables. The handler is attached last, so
						// events raised while existing entries are added do not reach it.
						tables.Owner = this;

						if (tables.Count > 0)
						{
							tables.AddResultTables();
						}

						tables.CollectionChanged += OnTablesRefsListCollectionChanged;
					}

					NotifyPropertyChanged("Tables");
				}
			}
		}

		/// <summary>
		/// Gets or sets the procedure that owns the result.
		/// </summary>
		internal override ProcedureObject Procedure
		{
			get
			{
				return base.Procedure;
			}
			set
			{
				ProcedureObject current = base.Procedure;

				if (current != value)
				{
					// Names are removed from the old procedure before the switch and added to the
					// new one after it, so a procedure's PropertiesByName holds these names only
					// while it owns this result.
					if (current != null && tables != null && tables.Count > 0)
					{
						tables.RemovePropertyReferences();
					}

					base.Procedure = value;

					if (value != null && tables != null && tables.Count > 0)
					{
						tables.AddPropertyReferences();
					}
				}
			}
		}

		#endregion properties

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiResults"/> class.
		/// </summary>
		public MultiResults()
			: this(null, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiResults"/> class.
		/// </summary>
		/// <param name="result">The result.</param>
		public MultiResults(ProcedureResults result)
			: this(result, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiResults" /> class.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="autoInit">
		/// El valor de <c>true</c> indica que todos los objetos internos de la referencia se inicializan
		/// automaticamente.
		/// </param>
		public MultiResults(ProcedureResults result, bool autoInit)
			: base(result, autoInit)
		{
		}

		#endregion constructors

		#region methodos

		/// <summary>
		/// Gets the results, creating them when needed.
		/// </summary>
		/// <returns>
		/// The results.
		/// </returns>
		internal override ProcedureResults GetResults()
		{
			// The results are created once and cached. Tables are filled from them only on that
			// first creation, and only when AutoInit is set.
			if (cachedResults == null)
			{
				cachedResults = CreateResults();

				if (cachedResults != null && AutoInit)
				{
					InitTables();
				}
			}

			return cachedResults;
		}

		/// <summary>
		/// Sets the results.
		/// </summary>
		/// <param name="results">The rs.</param>
		internal override void SetResults(ProcedureResults results)
		{
			if (cachedResults != results)
			{
				cachedResults = results;

				if (cachedResults != null)
				{
					// A multi-table result needs at least two tables; zero or one throws.
					if (cachedResults.Tables.Count <= 1)
					{
						throw new ApplicationException(Resources.TableRefNotFound);
					}

					// The reference list is rebuilt only when the result object changes and
					// AutoInit is set.
					if (AutoInit)
					{
						InitTables();
					}
				}
			}
		}

		/// <summary>
		/// Inits the tables.
		/// </summary>
		internal void InitTables()
		{
			InitTables(false);
		}

		/// <summary>
		/// Inits the tables.
		/// </summary>
		/// <param name="addResultTables">The add result tables.</param>
		internal void InitTables(bool addResultTables)
		{
			if (tables == null)
			{
				// True goes through the Tables setter, which sets Owner and attaches the handler.
				// False sets the field directly, so the handler is not attached here and later
				// adds register no names.
				if (addResultTables)
				{
					Tables = new MultiResultsTableList(this);
				}
				else
				{
					tables = new MultiResultsTableList(this);
				}
			}
			else
			{
				// An existing list is emptied and refilled rather than replaced.
				tables.Clear();
			}

			// Si existe un resultado, se añade todas las tablas de referencia.
			if (cachedResults != null)
			{
				InitTables(cachedResults.Tables);
			}
		}

		/// <summary>
		/// Inits the tables.
		/// </summary>
		/// <param name="tablas">The tablas.</param>
		internal void InitTables(IList<TableProcedure> tablas)
		{
			InitTables(tablas, false);
		}

		/// <summary>
		/// Inits the tables.
		/// </summary>
		/// <param name="tablas">The tablas.</param>
		/// <param name="addResultTables">The add result tables.</param>
		internal void InitTables(IList<TableProcedure> tablas, bool addResultTables)
		{
			TableProcedureReference nuevoReferencia = null;

			if (tables == null)
			{
				if (addResultTables)
				{
					Tables = new MultiResultsTableList(this);
				}
				else
				{
					tables = new MultiResultsTableList(this);
				}
			}
			else
			{
				tables.Clear();
			}

			for (int i = 0; i < tablas.Count; i++)
			{
				// The loop index is the table's position in the result. For example, the third
				// table gets index 2.
				nuevoReferencia = new TableProcedureReference(tablas[i], i, AutoInit);

				tables.Add(nuevoReferencia);
			}
		}

		#endregion methodos

		#region eventos

		/// <summary>
		/// Handles changes of the table reference list.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">Arguments of the event.</param>
		private void OnTablesRefsListCollectionChanged(object sender, Telremex.Collections.NotifyCollectionChangedEventArgs e)
		{
			// Without a procedure nothing is registered; the Procedure setter calls
			// AddPropertyReferences once one is assigned.
			if (Procedure == null)
			{
				return;
			}

			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Only the first new item is registered; adding the same reference again is
				// accepted, while a different reference under a taken name throws.
				if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is TableProcedureReference)
				{
					TableProcedureReference newReferencia = e.NewItems[0] as TableProcedureReference;

					if (string.IsNullOrEmpty(newReferencia.PropertyName))
					{
						throw new NullReferenceException(Resources.PropertyNameRefIsNull);
					}

					if (!Procedure._properties.ContainsKey(newReferencia.PropertyName))
					{
						Procedure._properties.Add(newReferencia.PropertyName, newReferencia);
					}
					else
					{
						if (Procedure._properties[newReferencia.PropertyName] != newReferencia)
						{
							throw new ApplicationException(
								string.Format(Resources.PropertiesByNameDuplicateErrorText, newReferencia.PropertyName, Procedure.TypeName));
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Clear)
			{
				if (e.OldItems != null && e.OldItems.Count > 0)
				{
					TableProcedureReference oldReferencia = null;

					foreach (object registro in e.OldItems)
					{
						oldReferencia = registro as TableProcedureReference;

						Procedure._properties.Remove(oldReferencia.PropertyName);
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Replace)
			{
				// Only the first old item's name is removed.
				if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is TableProcedureReference)
				{
					TableProcedureReference oldReferencia = e.OldItems[0] as TableProcedureReference;

					Procedure._properties.Remove(oldReferencia.PropertyName);
				}
			}
		}

		#endregion eventos

		/// <summary>
		/// Names of the properties of the object.
		/// </summary>
		internal static class PropertyNames
		{
			/// <summary>
			/// Name of the Tables property.
			/// </summary>
			public const string TablesPropertyName = "Tables";
		}
	}
}
