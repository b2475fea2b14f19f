/*
 * Runs a single SQL Server stored procedure and maps its output into DataView tables or a
 * DataScalar. Each execute method calls MapperSqlBuilder to get the EXECUTE text and parameters,
 * opens a new SqlConnection with ConnectionString, and copies m_Parameters into a SqlCommand. It
 * then reads the results against the column schemas declared by the procedure component.
 * Exceptions during execution are rethrown through ExceptionHelper.ThrowExecuteFailed, and command
 * parameters are cleared in every case so the same parameter objects can go on the next command. A
 * change of provider version marks the statement for rebuilding.
 */
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Common;
using Telremex.Data.SqlClient.Procedures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Telremex.Data.SqlClient
{
    public sealed partial class SqlExecuteStoredProcedure : ExecuteStoredProcedure
    {
        /// <summary>
        /// Parameters of the built statement; the same objects are added to every SqlCommand this
        /// class creates.
        /// </summary>
        private ParameterCollection m_Parameters;

        /// <summary>
        /// Text of the last built EXECUTE statement.
        /// </summary>
        private SqlTextBuilder m_SqlText;

        /// <summary>
        /// Text and parameters most recently registered by the stored procedure component.
        /// </summary>
        private CommandData m_Procedure;

        /// <summary>
        /// The only child component; it is assigned through AddComponent and stays null until then.
        /// </summary>
        private IStoredProcedure m_StoredProcedure;

        public SqlExecuteStoredProcedure(object dataSchema)
            : this(dataSchema, SqlServerVersion.Sql2005)
        {
        }

        /// <summary>
        /// This initializer runs before any constructor body, so passing Sql2005 to
        /// SetProviderVersion leaves Changed untouched.
        /// </summary>
        private SqlServerVersion m_Version = SqlServerVersion.Sql2005;

        public SqlExecuteStoredProcedure(object dataSchema, SqlServerVersion version)
            : base()
        {
            // Members must exist before the site is created and before LoadDataSchema creates the
            // procedure component.
            this.InitializeMembers();
            SetProviderVersion(version);
            this.InitializeComponent();
            this.LoadDataSchema(dataSchema);
        }

        public SqlExecuteStoredProcedure(
			object			dataSchema
            , SqlServerVersion	version
			, string		connectionString
		) : base()
        {
            this.InitializeMembers();
            SetProviderVersion(version);
            // The explicit connection string is set before the procedure loads, so
            // GetConnectionString does not fall back to the procedure's own string.
            SetConnectionString(connectionString);
            this.InitializeComponent();
            this.LoadDataSchema(dataSchema);
        }

        /// <summary>
        /// Skips InitializeMembers and the schema load, so every field except m_Version stays null.
        /// </summary>
        internal SqlExecuteStoredProcedure()
			: base()
		{
		}

        public DataViewResult ExecuteTableResults()
        {
			SqlUserDefinedStoredProcedure sp = m_StoredProcedure as SqlUserDefinedStoredProcedure;
			if (sp == null)
			{
				ExceptionHelper.ThrowArgumentNull("Procedure");
			}
			DataViewResult returnValue = new DataViewResult();
			// If no table results are declared, or the build fails, an empty DataViewResult is
			// returned without contacting the server.
			if (sp.HasTableResults)
			{
				ProviderName provider = (this as ISqlMapper).ProviderName;
				IEnumerator<KeyValuePair<object, SqlSpTableResult>> enumeratorResult = ((IEnumerable<KeyValuePair<object, SqlSpTableResult>>)sp.TableResults).GetEnumerator();
				KeyValuePair<object, SqlSpTableResult> currentResult;
				DataView table = null;
				DataRow row = null;
				if (MapperSqlBuilder())
				{
					using (SqlConnection conn = (new SqlConnection(ConnectionString)))
					{
						using (SqlCommand cmd = (new SqlCommand(m_SqlText.ToString(), conn)))
						{
							try
							{
								foreach (IDataParameter parameter in m_Parameters)	cmd.Parameters.Add(parameter);
								if (conn.State == ConnectionState.Closed) conn.Open();
								using (IDataReader reader = cmd.ExecuteReader())
								{
									// Result sets are paired with declared table results in order,
									// and the loop stops when either runs out. With two declared
									// results and three result sets, the third set is never read;
									// with one result set, only one table is added.
									do 
									{
										if (enumeratorResult.MoveNext())
										{
											currentResult = enumeratorResult.Current;
											if (currentResult.Value != null)
											{
												table = new DataView(provider, currentResult.Value.ColumnSchema, ConnectionString);
												while (reader.Read())
												{
													row = table.NewRow();
													table.Rows.Add(row);
													foreach (Column column in currentResult.Value.Columns)
													{
														// Values are looked up by column name, so each
														// declared column must exist in the result set;
														// otherwise the reader throws and the catch rewraps
														// the error.
														row[column] = reader[column.Name];
													}
												}
												returnValue.Add(currentResult.Key, table);
											}
											else
											{
												// A declared entry with no schema aborts the whole
												// call through the catch below.
												ExceptionHelper.ThrowArgumentNull("TableResults");
											}
										}
										else
										{
											break;
										}
									}
									while (reader.NextResult());
								}
							}
							catch (Exception exc)
							{
								ExceptionHelper.ThrowExecuteFailed(exc);
							}
							finally
							{
								// Detaching the parameters lets the same objects be added to
								// another command later, because an ADO.NET parameter can belong
								// to only one parameter collection at a time.
								cmd.Parameters.Clear();
								conn.Close();
							}
						}
					}
				}
			}
			return returnValue;
        }

        public DataView Execute()
        {
			SqlUserDefinedStoredProcedure sp = m_StoredProcedure as SqlUserDefinedStoredProcedure;
			if (sp == null)
			{
				ExceptionHelper.ThrowArgumentNull("Procedure");
			}
			DataView returnValue = null;
			// Returns null when no table results are declared or the build fails.
			if (sp.HasTableResults)
			{
				ProviderName provider = (this as ISqlMapper).ProviderName;
				IEnumerator<KeyValuePair<object, SqlSpTableResult>> enumeratorResult = ((IEnumerable<KeyValuePair<object, SqlSpTableResult>>)sp.TableResults).GetEnumerator();
				KeyValuePair<object, SqlSpTableResult> currentResult;
				DataRow row = null;
				if (MapperSqlBuilder())
				{
					using (SqlConnection conn = (new SqlConnection(ConnectionString)))
					{
						using (SqlCommand cmd = (new SqlCommand(m_SqlText.ToString(), conn)))
						{
							try
							{
								foreach (IDataParameter parameter in m_Parameters)	cmd.Parameters.Add(parameter);
								if (conn.State == ConnectionState.Closed) conn.Open();
								using (IDataReader reader = cmd.ExecuteReader())
								{
									// Only the first declared table result and the first result
									// set are read; any later result sets are ignored.
									if (enumeratorResult.MoveNext())
									{
										currentResult = enumeratorResult.Current;
										if (currentResult.Value != null)
										{
											returnValue = new DataView(provider, currentResult.Value.ColumnSchema, ConnectionString);
											while (reader.Read())
											{
												row = returnValue.NewRow();
												returnValue.Rows.Add(row);
												foreach (Column column in currentResult.Value.Columns)
												{
													row[column] = reader[column.Name];
												}
											}
										}
										else
										{
											ExceptionHelper.ThrowArgumentNull("TableResults");
										}
									}
								}
							}
							catch (Exception exc)
							{
								ExceptionHelper.ThrowExecuteFailed(exc);
							}
							finally
							{
								cmd.Parameters.Clear();
							}
						}
					}
				}
			}
			return returnValue;
        }
		  
        public override DataScalar ExecuteScalar()
        {
			SqlUserDefinedStoredProcedure sp = m_StoredProcedure as SqlUserDefinedStoredProcedure;
			if (sp == null)
			{
				ExceptionHelper.ThrowArgumentNull("Procedure");
			}
			DataScalar returnValue = new DataScalar();
			ProviderName provider = (this as ISqlMapper).ProviderName;
			SqlParameterComponent parameter = null;
			SqlValueComponent valueComp = null;
			Parameter r_parameter = null;
			Return r_value = null;
			if (MapperSqlBuilder())
			{
				using (SqlConnection conn = (new SqlConnection(ConnectionString)))
				{
					using (SqlCommand cmd = (new SqlCommand(m_SqlText.ToString(), conn)))
					{
						try
						{
							foreach(IDataParameter parameter1 in m_Parameters) cmd.Parameters.Add(parameter1);
							if (conn.State == ConnectionState.Closed) conn.Open();
							// The scalar value itself is discarded; only output parameters and the
							// return value are collected afterwards.
							cmd.ExecuteScalar();
							if (sp != null)
							{
								foreach (ISqlComponent item in ((ISqlContainer)sp).Components)
								{
									parameter = item as SqlParameterComponent;
									// For each Output parameter, the value the command left in the
									// SqlParameter of the same name is stored on a clone, not on
									// the procedure's own Parameter.
									if (parameter != null && parameter.Parameter.ParameterDirection == ParameterDirection.Output)
									{
										r_parameter = ((ICloneable)parameter.Parameter).Clone() as Parameter;
										if (r_parameter != null)
										{
											r_parameter.Value = cmd.Parameters[parameter.SqlParameterName].Value;
											returnValue.ParameterCol.Add(r_parameter);
										}
									}
								}
								// The return value is read only when the return component is a
								// SqlValueComponent, whose ParameterName locates the command
								// parameter.
								if (sp.Return != null && sp.ReturnComponent is SqlValueComponent)
								{
									r_value = ((ICloneable)sp.Return).Clone() as Return;
									valueComp = sp.ReturnComponent as SqlValueComponent;
									if (r_value != null)
									{
										r_value.Value = cmd.Parameters[valueComp.ParameterName].Value;
										returnValue.ReturnCol.Add(r_value);
									}
								}
							}
						}
						catch (Exception exc)
						{
							ExceptionHelper.ThrowExecuteFailed(exc);
						}
						finally
						{
							cmd.Parameters.Clear();
						}
					}
				}
			}
			else
			{
				// Unlike the table methods, a failed build here throws instead of returning an
				// empty result.
				ExceptionHelper.ThrowSqlBuildFailed();
			}
			return returnValue;
        }

        protected override string GetConnectionString()
        {
            // Falls back to the procedure's connection string when none is set, and stores it in
            // the base so later calls reuse it.
            if (string.IsNullOrEmpty(base.GetConnectionString())
				&& m_StoredProcedure is SqlUserDefinedStoredProcedure)
            {
                base.SetConnectionString(((SqlUserDefinedStoredProcedure)m_StoredProcedure).ConnectionString);
            }
            return base.GetConnectionString();
        }

		protected override DataFactory GetDataFactory()
		{
			return SqlDataFactory.Instance;
		}

		protected override SqlComponentCollection GetSqlComponentCollection()
		{
			// This is always a one-element collection, and the element is null while no procedure
			// is attached.
			return new SqlComponentCollection(new ISqlComponent[] { m_StoredProcedure });
		}

        protected override ProviderName GetProviderName()
        {
            return ProviderName.SqlClient;
        }

        protected override object GetProviderVersion()
        {
            return m_Version;
        }

        protected override IStoredProcedure GetStoredProcedureComponent()
        {
            return m_StoredProcedure;
        }

        protected override void SetProviderVersion(object value)
        {
			// A value that is not a SqlServerVersion fails this cast with an InvalidCastException.
			SqlServerVersion version = (SqlServerVersion)value;
            // Changed is set only on an actual change, so repeating the same version does not
            // force a rebuild.
            if (m_Version != version)
            {
                m_Version = version;
                Changed = true;
            }
        }
    }
}
