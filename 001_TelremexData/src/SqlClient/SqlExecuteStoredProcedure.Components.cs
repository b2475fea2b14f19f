/*
 * Acts as a container that holds one stored procedure component and turns the text and parameters
 * it registers into an EXECUTE statement. The child reports through RegisterSql and
 * RegisterParameter into m_Procedure. ComponentSqlBuilder and MapperSqlBuilder then copy that data
 * into m_SqlText and m_Parameters, and ComponentSqlBuilder also forwards the result to an
 * enclosing container. The Changed flag is shared by both builders and by AddComponent, so a
 * rebuild runs only after something has changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Telremex.Data.Common;
using Telremex.Data.SqlClient.Procedures;
using Telremex.Data.SqlClient.Common;

namespace Telremex.Data.SqlClient
{
    public sealed partial class SqlExecuteStoredProcedure
    {
		#region Implement ComponentControl

		/// <summary>
		/// Creates the builder, the collection and the registration buffer that the other members
		/// use without null checks; the public constructors call this first.
		/// </summary>
		private void InitializeMembers()
		{
			m_SqlText = new SqlTextBuilder();
			m_Parameters = new ParameterCollection();
			m_Procedure = new CommandData();
		}

		private void InitializeComponent() 
		{
			SetSqlSite(GetDataFactory().CreateSqlSite(this, null, this));
		}

		/// <summary>
		/// The new object is not kept here; m_StoredProcedure is assigned only inside AddComponent.
		/// </summary>
		private void LoadDataSchema(object dataSchema)
		{
			new SqlUserDefinedStoredProcedure(dataSchema, this);
		}

		protected override bool ContainsComponent(ISqlComponent component)
		{
			return ((component != null) && ReferenceEquals(m_StoredProcedure, component));
		}

		protected override void AddComponent(ISqlComponent component)
		{
			// Only SqlUserDefinedStoredProcedure is accepted, and any other type throws. Adding
			// the current procedure again only repairs its site when the site is missing or
			// belongs to another container, and it does not set Changed.
			if (component is SqlUserDefinedStoredProcedure)
			{
				if (ReferenceEquals(m_StoredProcedure, component))
				{
					if (component.Site == null || !ReferenceEquals(component.Site.Container, this))
					{
						component.Site = CreateSqlSite(component);
					}
				}
				else
				{
					// A second, different procedure is rejected, so the container never holds more
					// than one.
					if (m_StoredProcedure != null)
					{
						ExceptionHelper.ThrowComponentExists("component", component, this);
					}
					m_StoredProcedure = component as SqlUserDefinedStoredProcedure;
					component.Site = CreateSqlSite(component);
					Changed = true;
				}
			}
			else
			{
				ExceptionHelper.ThrowInvalidComponent("component", component);
			}
		}

		protected override bool RemoveComponent(ISqlComponent component)
		{
			bool returnObject = false;
			if (component != null
				&& ReferenceEquals(m_StoredProcedure, component))
			{
				ExceptionHelper.ThrowComponentNotRemovable("component", component, this);
			}
			if (returnObject)
			{
				// Component
				m_StoredProcedure = null;
				// Site
				if (component.Site != null)
				{
					component.Site = null;
				}
				Changed = true;
			}
			return returnObject;
		}

		protected override bool RegisterSql(ISqlComponent component, string sql)
		{
			// Registrations from any component other than the current procedure are ignored and
			// return false, leaving m_Procedure untouched.
			bool returnObject = ReferenceEquals(m_StoredProcedure, component);
			if (returnObject)
			{
				m_Procedure.SqlText = sql;
			}
			return returnObject;
		}

		protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
		{
			bool returnObject = ReferenceEquals(m_StoredProcedure, component);
			if (returnObject)
			{
				// Clearing first makes each registration replace the previous parameter set
				// instead of appending to it.
				m_Procedure.Parameters.Clear();
				m_Procedure.Parameters.AddRange(parameters);
			}
			return returnObject;
		}

		/// <summary>
		/// Rebuilds only when Changed is set; otherwise the cached text and parameters count as
		/// valid. The result is also passed up to the enclosing container. Changed is cleared only
		/// when the build succeeds, so a failed build is retried on the next call.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			bool returnObject = false;
			if (Changed)
			{
                m_SqlText.Clear();
                m_Parameters.Clear();
                // m_Procedure is read only after this call succeeds, so the statement uses
                // whatever text and parameters were last registered by that point.
                returnObject = m_StoredProcedure.SqlBuilder();
				if (returnObject)
				{
					ISqlContainer container = GetSqlContainer();
					m_SqlText.Add("EXECUTE");
					m_SqlText.Add(m_Procedure.SqlText);
                    m_Parameters.AddRange(m_Procedure.Parameters.ToArray());
					if (container != null)
					{
						container.RegisterSql(this, m_SqlText.ToString());
						container.RegisterParameter(this, m_Parameters.ToArray());
					}
				}
				Changed = !returnObject;
			}
			else
			{
				returnObject = true;
			}
			return returnObject;
		}

		protected override bool MapperSqlBuilder()
		{
			// Performs the same rebuild as ComponentSqlBuilder but notifies no container; the
			// Execute methods call it before building their SqlCommand. When Changed is false, it
			// returns true and reuses the cached text and parameters.
			bool returnObject = false;
			if (Changed)
			{
				m_SqlText.Clear();
				m_Parameters.Clear();
                returnObject = m_StoredProcedure.SqlBuilder();
                if (returnObject)
				{
					m_SqlText.Add("EXECUTE");
					m_SqlText.Add(m_Procedure.SqlText);
					m_Parameters.AddRange(m_Procedure.Parameters.ToArray());
				}
				Changed = !returnObject;
			}
			else
			{
				returnObject = true;
			}
			return returnObject;
		}

		#endregion
    }
}
