/*
 * Fills a DataView by hand and checks reading rows by Column and by position. It also checks how
 * Pages splits five rows into pages of two and keeps the page number inside the page range.
 */
using System;
using Telremex.Data;
using Xunit;

namespace Telremex.Data.Tests.Core
{
    public class DataViewTests
    {
        /// <summary>
        /// Row i holds Id = i and Name = "N" + i.
        /// </summary>
        private static DataView CreateView(Customer customer, int rowCount)
        {
            DataView view = new DataView(ProviderName.SqlClient, new[] { customer.Id, customer.Name });
            for (int i = 0; i < rowCount; i++)
            {
                DataRow row = view.NewRow();
                row[customer.Id] = i;
                row[customer.Name] = "N" + i;
                view.Rows.Add(row);
            }
            return view;
        }

        [Fact]
        public void Rows_AreReadByColumn()
        {
            Customer customer = new Customer();
            DataView view = CreateView(customer, 2);

            Assert.Equal(2, view.Rows.Count);
            Assert.Equal(1, view.Rows[1][customer.Id]);
            // Index 1 is the second column given to the view, Name.
            Assert.Equal("N1", view.Rows[1][1]);
        }

        [Fact]
        public void Pages_SplitRowsBySizeAndClampThePageNumber()
        {
            Customer customer = new Customer();
            DataView view = CreateView(customer, 5);

            view.Pages.Size = 2;

            // Pages of 2, 2 and 1 rows make 3 pages.
            Assert.Equal(3, view.Pages.Count);
            // Page 1 starts at row 2, whose Id is 2.
            Assert.Equal(2, view.Pages[1].Rows[0][customer.Id]);
            Assert.Equal(1, view.Pages[2].Rows.Count);
            // LastPage returns the new page number, 2.
            Assert.Equal(2, view.Pages.LastPage());
            Assert.Equal(0, view.Pages.FirstPage());
            // Already on page 0, PreviousPage stays at 0.
            Assert.Equal(0, view.Pages.PreviousPage());
            // The last page holds only row 4, so index 1 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => view.Pages[2].Rows[1]);
        }
    }
}
