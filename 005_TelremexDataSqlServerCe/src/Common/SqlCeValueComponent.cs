/*
 * Represents one value as a SQL Server CE command parameter and keeps a provider SqlDbType in step
 * with the base DbType through SqlDbTypeMapper. Type, value and parameter setters raise Changed.
 * ComponentSqlBuilder then rebuilds the SqlCeParameter and registers both its marker text and the
 * parameter with the container. InitInstance has to run before any build, because it derives the
 * parameter name and marker from a fresh unique name.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.ComponentModel;
using Telremex.Data.Common;

namespace Telremex.Data.SqlServerCe.Common
{
	#region Value Component Class

	public class SqlCeValueComponent : ValueComponent
	{
		#region Instance Properties

		[EditorBrowsable( EditorBrowsableState.Never )]
		public SqlDbType SqlDbType
		{
			get
			{
				return this.GetSqlDbType();
			}
		}

		internal string ParameterName
		{
			get
			{
				return this.parameterName;
			}
		}

		internal SqlCeDataFactory DataFactory
		{
			get
			{
				return this.GetDataFactory() as SqlCeDataFactory;
			}
		}

		#endregion

		#region Instance Construction And Destruction

		public SqlCeValueComponent( SqlDbType sqlDbType, Object value, ISqlContainer container )
			: this( sqlDbType, ParameterDirection.Input, value, container )
		{
		}

		#endregion

		#region Instance Fields

		private String instanceName = String.Empty;
		private String parameterName = String.Empty;
		private String sqlParameterName = String.Empty;
		
		private SqlDbType sqlDbType = SqlDbType.Variant;
		private SqlCeParameter sqlParameter = null;

		#endregion

		#region Class And Object Initialization

		public SqlCeValueComponent( SqlDbType sqlDbType, ParameterDirection direction, Object value, ISqlContainer container )
			: base( DbType.Object, direction, value, container )
		{
			this.SetSqlDbType( sqlDbType );
		}

		public SqlCeValueComponent( SqlDbType sqlDbType, int size, ParameterDirection direction, Object value, ISqlContainer container )
			: base( DbType.Object, size, direction, value, container )
		{
			this.SetSqlDbType( sqlDbType );
		}

		#endregion

		#region Data Provider Specific Instance Methods

		protected override DataFactory GetDataFactory()
		{
			return SqlCeDataFactory.Instance;
		}

		protected virtual SqlDbType GetSqlDbType()
		{
			return this.sqlDbType;
		}

		protected virtual SqlCeParameter GetSqlParameter()
		{
			return this.sqlParameter;
		}

		#endregion

		#region Overriding Instance Methods

		/// <summary>
		/// Maps the new DbType to its default SqlDbType so the two stay in step, which replaces any
		/// SqlDbType chosen explicitly before.
		/// </summary>
		protected override void SetDbType( DbType dbType )
		{
			base.SetDbType( dbType );
			this.sqlDbType = SqlDbTypeMapper.Instance.GetDefaultSqlDbType( dbType );
		}

		protected override void SetValue( Object value )
		{
			// A wrapped SqlValue is unwrapped and pushed straight into the current parameter, with
			// null sent as DBNull; before a parameter is built, Changed is raised to build one.
			if( value is SqlValue )
			{
				this._value = (( SqlValue )value).Value;
				if( this.sqlParameter != null )
				{
					this.sqlParameter.Value = ( this.Value == null ) ? DBNull.Value : ( Object )this.Value;
				}
				else
				{
					this.Changed = true;
				}
			}
			else if( this._value != value )
			{
				this._value = value;
				this.Changed = true;
			}
		}

		/// <summary>
		/// Calls base.SetDbType rather than the override, which would map back and overwrite the
		/// SqlDbType just stored; an equal type changes nothing, not even Changed.
		/// </summary>
		protected virtual void SetSqlDbType( SqlDbType sqlDbType )
		{
			if( !this.sqlDbType.Equals( sqlDbType ) )
			{
				this.sqlDbType = sqlDbType;
				base.SetDbType( SqlDbTypeMapper.Instance.GetDefaultDbType( sqlDbType ) );
				this.Changed = true;
			}
		}

		protected virtual void SetSqlParameter( SqlCeParameter param )
		{
			if( this.sqlParameter != param )
			{
				this.sqlParameter = param;
				this.Changed = true;
			}
		}

		/// <summary>
		/// Rebuilds only when Changed and then clears the flag, so an unchanged component keeps its
		/// existing parameter. Both paths return true.
		/// </summary>
		protected override bool ComponentSqlBuilder()
		{
			Boolean result = false;

			if( this.Changed )
			{
				ISqlContainer container = this.GetSqlContainer();

				this.sqlParameter = new SqlCeParameter( this.parameterName, null );
				this.sqlParameter.Direction = this.Direction;

				// A null value is sent as DBNull, and the component's SqlDbType and Size are not
				// applied.
				if(this.Value == null)
				{
					this.sqlParameter.SqlDbType = this.sqlParameter.SqlDbType;
					this.sqlParameter.Value = DBNull.Value;
				}
				else
				{
					this.sqlParameter.SqlDbType = this.SqlDbType;
					this.sqlParameter.Size = this.Size;
					this.sqlParameter.Value = this.Value;
				}

				// Without a container the parameter is built but not registered anywhere.
				if( container != null )
				{
					container.RegisterSql( this, this.sqlParameterName );
					container.RegisterParameter( this, new IDataParameter[] { this.sqlParameter } );
				}

				result = true;
				this.Changed = false;
			}
			else
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Each instance draws a unique name, and the factory derives from it both the parameter's
		/// name and the marker text placed in the SQL.
		/// </summary>
		protected override void InitInstance()
		{
			base.InitInstance();
			this.instanceName = UniqueNames.Parameter.Next();
			this.parameterName = this.DataFactory.GetParameterName( this.instanceName );
			this.sqlParameterName = this.DataFactory.GetParameterMarker( this.instanceName );
		}

		#endregion
	}

	#endregion
}
