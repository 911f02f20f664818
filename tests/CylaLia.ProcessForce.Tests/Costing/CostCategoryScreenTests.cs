/*
 * Opens the cost category screen on its own PostgreSQL database and checks what its matrix shows.
 * The constructor creates the database when it is missing, connects the DI company, and replaces
 * the categories and price lists with two of each. The test then connects the UI API, registers
 * the event handlers and loads the form through its menu entry.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The cost category screen (menu DORBEFEN_CCCT, form DORBEFEN_CostCategory) on a database of its
    /// own, opened behind the licence check: it lists the cost categories (@DORBEFEN_OCCT) with a
    /// blank row for a new one, and their default cost price list offers the company's price lists (after the
    /// entry for none).
    /// </summary>
    public class CostCategoryScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_costcategory";
        readonly Company company;

        public CostCategoryScreenTests()
        {
            // This is set before Connect, so the DI company is given this test's database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_costcategory'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_costcategory", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            // The seed goes through Npgsql directly. The category table is created if absent and
            // emptied before the two category rows go in, and the price lists are replaced the
            // same way.
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                foreach (var sql in new[]
                {
                    @"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OCCT"" (""Code"" varchar(50) PRIMARY KEY, ""Name"" varchar(100), ""U_CostCode"" varchar(3), ""U_CostName"" varchar(100), ""U_Active"" varchar(1), ""U_Default"" varchar(1), ""U_DfltCostPriceList"" varchar(10))",
                    @"DELETE FROM ""@DORBEFEN_OCCT""",
                    @"INSERT INTO ""@DORBEFEN_OCCT"" VALUES ('1', '1', '000', 'Standard', 'Y', 'Y', '1'), ('2', '2', 'MAT', 'Material only', 'Y', 'N', '2')",
                    @"DELETE FROM ""OPLN""",
                    @"INSERT INTO ""OPLN"" (""ListNum"", ""ListName"", ""BASE_NUM"") VALUES (1, 'Base Price', 1), (2, 'Purchase Price', 2)",
                })
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void CategoriesAreListedWithTheCompanysPriceListsToChooseFrom()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            // The application is set before the handlers are registered and the form is loaded.
            ConnectionHolder.Application = api.GetApplication();
            // The UI assembly is loaded before the event registration that follows.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();

            var matrix = (Gui.Matrix)form.Items.Item("CstCatMtx").Specific;
            // There are two categories plus the blank row for a new one.
            Assert.Equal(3, matrix.RowCount);
            // Row 2 is the second category, with cost code MAT.
            Assert.Equal("MAT", ((Gui.EditText)matrix.GetCellSpecific("cstCodCol", 2)).Value);
            var priceLists = ((Gui.ComboBox)matrix.GetCellSpecific("dfltPL", 2)).ValidValues;
            // ValidValues is zero-based. Index 0 is the entry for none, 1 is Base Price and 2 is
            // Purchase Price, whose value is its ListNum 2.
            Assert.Equal("2", priceLists.Item(2).Value);
            Assert.Equal("Purchase Price", priceLists.Item(2).Description);
        }
    }
}
