/*
 * Specializes the generic parameter collection for Oracle by supplying the Oracle data factory
 * singleton and building one Oracle parameter component per non-null parameter, passing along this
 * collection's fixed-name setting.
 */
namespace Telremex.Data.OracleClient.Common
{
	using Telremex.Data;
	using Telremex.Data.Common;
	using Telremex.Data.OracleClient;
	using Telremex.Data.OracleClient.Sql;

	public class OracleParameterCollectionComponent : ParameterCollectionComponent
	{
		private bool fixedName = false;

		#region Property
		public bool FixedName
		{
			get
			{
				return fixedName;
			}
			set
			{
				// Changed is raised only when the value actually differs, so assigning the current
				// value again leaves the collection unmarked.
				if(fixedName != value)
				{
					fixedName = value;
					this.Changed = true;
				}
			}
		}

		internal OracleDataFactory DataFactory
		{
			get
			{
				// The as-cast yields null if a subclass returns a non-Oracle factory.
				return (GetDataFactory() as OracleDataFactory);
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Defaults usingCurveBracket to false.
		/// </summary>
		public OracleParameterCollectionComponent(ISqlContainer container) : base(false, container)
		{
		}

		public OracleParameterCollectionComponent(bool usingCurveBracket, ISqlContainer container)
			: base(usingCurveBracket, container)
		{
		}
		#endregion

		#region Overridable Method
		protected override Telremex.Data.Common.DataFactory GetDataFactory()
		{
			return OracleDataFactory.Instance;
		}

		protected override ISqlComponent CreateExpressionComponent(ISqlContainer container, Parameter param)
		{
			ISqlComponent expCom = null;
			// A null parameter produces a null component rather than throwing.
			if(param != null)
			{
				expCom = new OracleParameterComponent(param, this.fixedName, this);
			}
			return expCom;
		}
		#endregion
	}
}
