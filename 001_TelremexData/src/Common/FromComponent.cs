/*
 * Adds the FROM keyword to its container and registers a null parameter set, but only while
 * Changed is set. It returns true in every branch, and clearing the flag means later builds add
 * nothing.
 */
namespace Telremex.Data.Common
{
	/// <summary>
	/// FROM befehl component.
	/// </summary>
	public sealed class FromComponent : SqlComponentBase
	{
		#region Constructors
		public FromComponent(ISqlContainer container)
		{
			this.SetSqlContainer(container);
		}
		#endregion

		protected override bool ComponentSqlBuilder()
		{
			bool isDone = false;

			if (this.Changed)
			{
				ISqlContainer container = this.GetSqlContainer();

				if (container != null)
				{
					container.RegisterSql(this, "FROM");
					container.RegisterParameter(this, null);
				}

				isDone = true;
				// Cleared even without a container, so the keyword is not registered later.
				this.Changed = false;
			}
			else
			{
				isDone = true;
			}

			return isDone;
		}
	}
}
