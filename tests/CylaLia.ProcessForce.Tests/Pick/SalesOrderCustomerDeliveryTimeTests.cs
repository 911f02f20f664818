using System;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The sales order screen (client form 139, opened from the client's menu): choosing the customer in its list fills the
    /// delivery time field the add-on adds (delTimeE) with the customer's delivery time slot
    /// (U_DelTimeSlot of the business partner), on a database of its own.
    /// </summary>
    public class SalesOrderCustomerDeliveryTimeTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pick_sodeltime";
        readonly Company company;

        public SalesOrderCustomerDeliveryTimeTests()
        {
            // The user fields the database install adds to the customer (its delivery time slot) and the order.
            company = FreshDatabase.MakeWithUserFields("sbo_test_pick_sodeltime", new[] { "OCRD", "ORDR" }, "Configuration");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var sql = new NpgsqlCommand("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\", \"U_DelTimeSlot\") VALUES ('C-DT', 'Customer', 'C', 930)", db))
                    sql.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ChoosingTheCustomerFillsItsDeliveryTime()
        {
            var user = new ClientUser();
            user.Do("menu", "2050");
            Gui.Form form = user.Form("139");

            // The user picks the customer in the list of the customer code field.
            user.Do("choose", form.UniqueID, "4", "C-DT");

            Assert.Equal("0930", ((Gui.EditText)form.Items.Item("delTimeE").Specific).Value);
        }
    }
}
