// The add-on's order recommendation grid (form type DORBEFEN_OrdRec, matrix "3" over the data table
// OrdRecDT): a changed unit rate ("18") keeps the base quantity and derives the quantity from it, then
// the row's price text is read back (amount and currency, the company's currency where it names none)
// and the price after discount and the line total are written again with the company's price decimals.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    /// <summary>
    /// Each test drives the add-on's recalculation on one grid row through the UI API and reads the
    /// results back from the data table; xUnit makes a new instance per test, so the constructor
    /// and Dispose wrap every test with its own company connection.
    /// </summary>
    public class OrderRecommendationRowRecalculationTests : IDisposable
    {
        /// <summary>
        /// The constructor creates this test database when it is absent and hands this string to
        /// the company through SBO_DI_CONNECTION.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_sapmrp_ordrec";
        readonly Company company;

        /// <summary>
        /// Builds one matrix column whose uid, title and bound data table column share one name, so
        /// a cell command for column "18" changes data column "18".
        /// </summary>
        private static string Column(string uid) =>
            "<column uid=\"" + uid + "\" type=\"16\" title=\"" + uid + "\" editable=\"1\"><databind databound=\"1\" DataTable=\"OrdRecDT\" alias=\"" + uid + "\"/></column>";

        /// <summary>
        /// The data table has ten columns, but matrix "3" shows only six; "3" (the date column set
        /// in the third test), "BaseUomQty", "10000023" and "CurCode" are set or read only on the
        /// data table.
        /// </summary>
        private static readonly string GridXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"ORD1\" FormType=\"DORBEFEN_OrdRec\" title=\"Order Recommendation\">" +
            "<datasources><DataTables><DataTable Uid=\"OrdRecDT\"><Columns>" +
            "<Column Uid=\"5\" Type=\"7\"/><Column Uid=\"3\" Type=\"4\"/><Column Uid=\"18\" Type=\"5\"/><Column Uid=\"BaseUomQty\" Type=\"7\"/>" +
            "<Column Uid=\"UnitPrice\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"10000023\" Type=\"8\"/><Column Uid=\"CurCode\" Type=\"1\" MaxLength=\"3\"/>" +
            "<Column Uid=\"10000025\" Type=\"12\"/><Column Uid=\"AftDisCur\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"16\" Type=\"1\" MaxLength=\"50\"/>" +
            "</Columns></DataTable></DataTables></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"10\" width=\"500\" height=\"100\">" +
            "<specific><columns><action type=\"add\">" +
            Column("5") + Column("18") + Column("UnitPrice") + Column("10000025") + Column("AftDisCur") + Column("16") +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        public OrderRecommendationRowRecalculationTests()
        {
            // This is set before Company is created and connected, so Connect below uses the test
            // database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // CREATE DATABASE runs over the postgres maintenance database, because the new
            // database cannot yet be connected to; the existence check lets reruns find it already
            // there.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_sapmrp_ordrec'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_sapmrp_ordrec", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success, so any other code stops the setup before the add-on
            // sees the company.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ANewUnitRateGivesTheQuantityAndRecalculatesTheRowsPrices()
        {
            // The constructor sets up only the DI company, so each test connects the UI API itself
            // and sets ConnectionHolder.Application before registering the add-on's events.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            string xml = GridXml;
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("ORD1");
            Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
            // This is one row, index 0 in the data table; the cell command addresses it as row
            // "1".
            data.Rows.Add(1);
            data.SetValue("5", 0, 5.0);
            data.SetValue("18", 0, 24.0);
            // With 120 here, the starting rate 24 and quantity 5 agree (120 / 24 = 5).
            data.SetValue("BaseUomQty", 0, 120.0);
            data.SetValue("UnitPrice", 0, "50");
            data.SetValue("10000025", 0, 20.0);
            ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();

            // The user types the new unit rate 12 into row 1 ("cell ORD1 3 18 1 12").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "cell", new List<string> { "ORD1", "3", "18", "1", "12" } });

            // 120 / 12 = 10, so the new quantity comes from the kept base quantity, not from the
            // old quantity 5.
            Assert.Equal(10.0, (double)data.GetValue("5", 0));
            // The price text "50" names no currency, so the amount is 50 and the currency is the
            // company's, USD here.
            Assert.Equal(50.0, (double)data.GetValue("10000023", 0));
            Assert.Equal("USD", data.GetValue("CurCode", 0));
            Assert.Equal("50.00 USD", data.GetValue("UnitPrice", 0));
            // The discount column's 20 takes the price of 50 down to 40.00.
            Assert.Equal("40.00 USD", data.GetValue("AftDisCur", 0));
            // 10 × 40.00 = 400.00, written with two decimals and the currency after the amount.
            Assert.Equal("400.00 USD", data.GetValue("16", 0));
        }

        [Fact]
        public void AZeroUnitRateKeepsTheRowsQuantity()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Each test loads the grid under its own form uid, so its form is found without a
            // clash with one another test left open in the same client.
            string xml = GridXml.Replace("uid=\"ORD1\"", "uid=\"ORD0\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("ORD0");
            Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
            data.Rows.Add(1);
            data.SetValue("5", 0, 5.0);
            data.SetValue("18", 0, 24.0);
            data.SetValue("BaseUomQty", 0, 120.0);
            data.SetValue("UnitPrice", 0, "50");
            data.SetValue("10000025", 0, 20.0);
            ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();

            // This types a rate of 0 into row 1; the asserts show the quantity stays 5 and is not
            // derived from 120 / 0.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "cell", new List<string> { "ORD0", "3", "18", "1", "0" } });

            Assert.Equal(5.0, (double)data.GetValue("5", 0));
            // 5 × 40.00 = 200.00, so the prices are still recalculated with the kept quantity.
            Assert.Equal("200.00 USD", data.GetValue("16", 0));
            form.Close();
        }

        [Fact]
        public void ANewQuantityOnAForeignCurrencyRowGivesTheTotalInLocalCurrency()
        {
            // This seeds an EUR rate of 1.1 on the date the row carries in column "3"; IF NOT
            // EXISTS and ON CONFLICT DO NOTHING let reruns on the kept database run the statement
            // again without an error.
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var rate = new NpgsqlCommand("CREATE TABLE IF NOT EXISTS \"@DORBEFEN_CONFIG\" (\"U_UseSapDtrmndPrice\" char(1)); "
                    + "INSERT INTO \"ORTT\" VALUES ('2024-03-01', 'EUR', 1.1) ON CONFLICT DO NOTHING", db))
                    rate.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The rate lookup keeps its bridge object across calls: one left by an earlier test's
            // company, now disconnected, is dropped so the lookup runs on this test's company.
            Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.Tools.DataTransferers.OrderRecommendationDataTransferer")
                .GetField("SapBridge", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            string xml = GridXml.Replace("uid=\"ORD1\"", "uid=\"ORD2\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("ORD2");
            Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
            data.Rows.Add(1);
            data.SetValue("5", 0, 5.0);
            data.SetValue("3", 0, new DateTime(2024, 3, 1));
            // Unlike the other tests, this price names EUR, so the total is converted into the
            // company's currency with the seeded rate.
            data.SetValue("UnitPrice", 0, "50 EUR");
            data.SetValue("10000025", 0, 20.0);
            ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();

            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "cell", new List<string> { "ORD2", "3", "5", "1", "10" } });

            // 10 × 50 less 20 percent is 400 EUR, and 400 × 1.1 = 440.00 USD.
            Assert.Equal("440.00 USD", data.GetValue("16", 0));
            form.Close();
        }
    }
}
