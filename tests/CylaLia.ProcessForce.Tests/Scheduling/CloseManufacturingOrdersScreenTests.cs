/*
 * One released order is added through the document API, and the close screen is opened by loading
 * its form XML as a batch action rather than through its criteria screen. The grid's data table
 * row is then filled by hand, its Close cell is ticked through a simulated user edit, and the
 * button with ID '1' is pressed. The outcome is read back with a direct Npgsql query on the order
 * table, not through the UI. The summary form is then found by its type and closed through its
 * 'ok' button.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The close manufacturing orders screen (DORBEFEN_MORC) on a database of its own with 001's
    /// manufacturing order object, loaded from its XML with the selected order in its grid, as its
    /// initializer leaves it (CloseManufacturingOrdersListTests opens it from its criteria): an order
    /// ticked to close there is closed on OK with the close date given in its row, and the summary opens
    /// (and closes on its own OK button).
    /// </summary>
    public class CloseManufacturingOrdersScreenTests
    {
        [Fact]
        public void AnOrderTickedToCloseIsClosedOnOk()
        {
            FreshDatabase.Make("sbo_test_sched_morc", "ManufacturingOrder");
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = "MORC-A";
            order.U_Quantity = 5;
            order.U_Status = ManufacturingOrderStatus.Released;
            // Add must return 0, and DocEntry is read only after it, so both the grid row and the
            // final query point at the saved order.
            Assert.Equal(0, order.Add());
            int docEntry = order.DocEntry;

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The XML is read relative to the test output directory, so the file has to be copied
            // there under this path.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/CloseManufacturingOrders/CloseManufacturingOrders.xml"));
            application.LoadBatchActions(ref xml);
            // Last picks the newest form of this type in case another one is already open in the
            // same application.
            Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORC");
            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            // Rows.Add(1) appends one row, so every SetValue below addresses row 0; Close starts
            // at 'N' so that the edit below is the change that ticks it.
            orders.Rows.Add(1);
            orders.SetValue("Close", 0, "N");
            orders.SetValue("Finish", 0, "N");
            orders.SetValue("DocEntry", 0, docEntry);
            orders.SetValue("DocNum", 0, docEntry);
            orders.SetValue("U_ItemCode", 0, "MORC-A");
            orders.SetValue("U_CloseDate", 0, new DateTime(2026, 12, 11));

            Type actions = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions");
            // SetCell goes through the grid item 'morOrdrs' rather than writing the data table
            // directly, so the tick follows the same path as a user's edit in that cell.
            actions.GetMethod("SetCell", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("morOrdrs"), "Close", 0, "Y" });
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sched_morc"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Status"", ""U_CloseDate"" FROM ""@DORBEFEN_OMOR"" WHERE ""DocEntry"" = @entry", db))
                {
                    read.Parameters.AddWithValue("entry", docEntry);
                    using (var row = read.ExecuteReader())
                    {
                        Assert.True(row.Read());
                        // 'CL' is the status code the close must store, and the stored close date
                        // must equal the one set in the row.
                        Assert.Equal("CL", row.GetString(0));
                        Assert.Equal(new DateTime(2026, 12, 11), row.GetDateTime(1));
                    }
                }
            }
            Gui.Form summary = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORS");
            Assert.True(summary.Visible);
            string uid = summary.UniqueID;
            summary.Items.Item("ok").Click();
            // Once the summary is closed, looking it up by its unique ID must throw; this is how
            // the test shows the form went away.
            Assert.ThrowsAny<Exception>(() => application.Forms.Item(uid));
        }
    }
}
