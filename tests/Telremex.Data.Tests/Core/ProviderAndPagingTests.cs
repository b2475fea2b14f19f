/*
 * Checks that a provider whose assembly is absent gives no factory, and that growing the page size
 * pulls the page number back into range.
 */
using Telremex.Data;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    public class ProviderAndPagingTests
    {
        [Fact]
        public void DataFactories_GivesNoFactoryForAProviderThatIsNotDeployed()
        {
            // Telremex.Data.OracleClient is not beside this assembly.
            Assert.Null(DataFactories.GetDataFactory(ProviderName.OracleClient));
        }

        [Fact]
        public void Pages_KeepAValidPageWhenTheSizeGrows()
        {
            Customer customer = new Customer();
            DataView view = new DataView(ProviderName.SqlClient, new[] { customer.Id, customer.Name });
            for (int i = 0; i < 5; i++)
            {
                DataRow row = view.NewRow();
                row[customer.Id] = i;
                view.Rows.Add(row);
            }
            view.Pages.Size = 2;
            // With 5 rows in pages of 2 this moves to page 2.
            view.Pages.LastPage();

            // One page of 10 now holds all rows, so page 2 no longer exists and the number falls
            // back to 0.
            view.Pages.Size = 10;

            Assert.Equal(0, view.Pages.Number);
            Assert.Equal(5, view.Pages[view.Pages.Number].Rows.Count);
        }
    }
}
