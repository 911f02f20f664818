// The forecast screen's Create button opens the generate forecast screen; the items picked there by an
// item range, a vendor range or a warehouse range, with OK, become forecast lines: one per item revision and warehouse
// that keeps the item.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Mrp
{
    public class GenerateForecastTests
    {
        /// <summary>
        /// The item range GF-ITEM to GF-OTHER takes both items. GF-ITEM gives revisions R1 and R2
        /// in GW, and GF-OTHER gives R1 in GX, the only warehouses that OITW keeps them in.
        /// </summary>
        [Fact]
        public void PickedItemRangeGivesTheForecastItsLines()
        {
            Assert.Equal(new[] { "GF-ITEM R1 GW", "GF-ITEM R2 GW", "GF-OTHER R1 GX" },
                Generate("sbo_test_mrp_genfc", "I", "ItemFromTbx", "GF-ITEM", "ItemToTbx", "GF-OTHER"));
        }

        [Fact]
        public void PickedWarehouseRangeGivesTheForecastTheLinesOfItsItems()
        {
            // Only GF-OTHER is kept in GX, so only its R1 line comes back.
            Assert.Equal(new[] { "GF-OTHER R1 GX" }, Generate("sbo_test_mrp_genfcw", "W", "WhsFromTbx", "GX", "WhsToTbx", "GX"));
        }

        [Fact]
        public void PickedVendorRangeGivesTheForecastTheLinesOfItsItems()
        {
            // Vendor GV is the OITM CardCode of GF-ITEM only, so both of its revisions come back
            // and GF-OTHER does not.
            Assert.Equal(new[] { "GF-ITEM R1 GW", "GF-ITEM R2 GW" }, Generate("sbo_test_mrp_genfcv", "V", "VenFromTbx", "GV", "VenToTbx", "GV"));
        }

        [Fact]
        public void OnlyDefaultRevisionsWhenTheDefaultFilterSaysYes()
        {
            // With the default filter at Y, GF-ITEM's R2 drops out because its U_Default is N.
            Assert.Equal(new[] { "GF-ITEM R1 GW", "GF-OTHER R1 GX" },
                Generate("sbo_test_mrp_genfcd", "I", "ItemFromTbx", "GF-ITEM", "ItemToTbx", "GF-OTHER", "DefaultCmb", "Y"));
        }

        [Fact]
        public void OnlyRevisionsOfTheChosenStatus()
        {
            // Status ENG matches only GF-OTHER's R1. GF-ITEM's revisions are ACT.
            Assert.Equal(new[] { "GF-OTHER R1 GX" },
                Generate("sbo_test_mrp_genfcs", "I", "ItemFromTbx", "GF-ITEM", "ItemToTbx", "GF-OTHER", "StatusCmb", "ENG"));
        }

        /// <summary>
        /// Runs one generation on its own named database. The filter holds pairs of a screen item
        /// ID and the value to set on it.
        /// </summary>
        private static List<string> Generate(string database, string selectBy, string fromBox, string from, string toBox, string to, params string[] filter)
        {
            // Each test passes its own database name, so the five tests do not share data.
            Company company = FreshDatabase.Make(database, "MRP.Forecast", "ItemDetails", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('GV', 'Vendor', 'S')");
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"CardCode\") VALUES ('GF-ITEM', 'Generated item', 'GV'), ('GF-OTHER', 'Other item', NULL)");
                rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('GW', 'Generated'), ('GX', 'Other')");
                rs.DoQuery("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") VALUES ('GF-ITEM', 'GW'), ('GF-OTHER', 'GX')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('1', '1', 'GF-ITEM'), ('2', '2', 'GF-OTHER')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_ParentItemCode\", \"U_Description\", \"U_Status\", \"U_Default\") " +
                    "VALUES ('1', 1, 'R1', 'GF-ITEM', 'First', 'ACT', 'Y'), ('1', 2, 'R2', 'GF-ITEM', 'Second', 'ACT', 'N'), ('2', 1, 'R1', 'GF-OTHER', 'First', 'ENG', 'Y')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The first element of action is the verb and the rest are its arguments, so
                // Do("press", id, "CreateBtn") becomes the verb "press" with two arguments.
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
                // The forecast header gets a date range and month view before Create is pressed.
                Do("set", form.UniqueID, "SDateTbx", "20260101");
                Do("set", form.UniqueID, "EDateTbx", "20260201");
                Do("set", form.UniqueID, "ViewCmb", "M");
                Do("press", form.UniqueID, "CreateBtn");
                // The GenForm user data source holds the UniqueID of the generate screen that
                // Create opened. The later actions address that screen by this ID.
                string generate = form.DataSources.UserDataSources.Item("GenForm").ValueEx;
                Do("set", generate, "SelItemCmb", selectBy);
                Do("choose", generate, fromBox, from);
                Do("choose", generate, toBox, to);
                // Filter values are read two at a time, as an item ID and a value. An odd count
                // would index past the end.
                for (int i = 0; i < filter.Length; i += 2)
                    Do("set", generate, filter[i], filter[i + 1]);
                // Pressing OK on the generate screen writes the picked lines into the forecast's
                // Rows table.
                Do("press", generate, "1");

                Gui.DataTable rows = form.DataSources.DataTables.Item("Rows");
                var lines = new List<string>();
                // Rows with an empty ItemCode are skipped, so blank table rows do not enter the
                // list. The remaining rows keep the table's order, which the tests compare.
                for (int i = 0; i < rows.Rows.Count; i++)
                    if (rows.GetValue("ItemCode", i).ToString() != "")
                        lines.Add(rows.GetValue("ItemCode", i) + " " + rows.GetValue("RevCode", i) + " " + rows.GetValue("WhsCode", i));
                return lines;
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
