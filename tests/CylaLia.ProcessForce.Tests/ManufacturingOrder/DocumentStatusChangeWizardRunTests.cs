/*
 * Runs the document status change wizard against manufacturing orders added through the API. The
 * first test ticks Released, presses Next to list the matching orders, presses Next again to
 * change their status, and then closes the form. The second test empties the configuration table,
 * ticks Finished and checks the outcome status and close date the wizard offers. Both tests
 * connect the UI API and register the add-on's handlers before loading the form, and they set and
 * press items through the client's non-public Commands.Run, found by reflection. AddOrder and Load
 * wrap the order factory to add orders and read them back by DocEntry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The document status change wizard (menu DORBEFEN_DocStaChaWiz) opened behind the licence check, on a
    /// database of its own with 001's order, resource and configuration tables: with Released ticked, Next
    /// lists the released orders (not the started one) and Run sets them to the first status offered
    /// (not scheduled); Close then closes the wizard.
    /// </summary>
    public class DocumentStatusChangeWizardRunTests
    {
        [Fact]
        public void TheReleasedOrdersListedAreSetToTheChosenStatus()
        {
            FreshDatabase.Make("sbo_test_forms_docstawiz", "ManufacturingOrder", "Resources", "Configuration");
            // One released and one started order, so the listing must filter by the ticked status
            // and not simply list every order.
            var released = AddOrder("DSCW-R", ManufacturingOrderStatus.Released);
            var started = AddOrder("DSCW-S", ManufacturingOrderStatus.Started);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Commands.Run takes the application, a command name ("set" or "press") and a list of
            // arguments: the form UID, the item UID and, for "set", the value.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DocStaChaWiz").LoadForm();
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "relChck", "Y" } });
            // The first Next fills the morDT table with the orders whose status was ticked.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "NextBtn" } });

            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            // Only DSCW-R is listed; the started order DSCW-S is left out.
            Assert.Equal(new[] { "DSCW-R" }, Enumerable.Range(0, orders.Rows.Count).Select(i => (string)orders.GetValue("U_ItemCode", i)).ToArray());

            // The second Next runs the change on the listed orders.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "NextBtn" } });

            // The orders are read back from the database, so these checks see stored statuses and
            // not form values.
            Assert.Equal(ManufacturingOrderStatus.NotScheduled, Load(released).U_Status);
            Assert.Equal(ManufacturingOrderStatus.Started, Load(started).U_Status);
            // The first row of the results table reports the outcome of the single listed order.
            Assert.Equal("OK", form.DataSources.DataTables.Item("resultsDT").GetValue("Result", 0));

            string uid = form.UniqueID;
            run.Invoke(null, new object[] { application, "press", new List<string> { uid, "ClosBtn" } });
            // Forms.Item throws when no form has the given UID, so the throw shows that the Close
            // button removed the wizard.
            Assert.ThrowsAny<System.Exception>(() => application.Forms.Item(uid));
        }

        [Fact]
        public void AFinishedOrderListedToBeClosedTakesTheCompanyDateAsItsCloseDate()
        {
            // A company whose settings were never saved: no configuration row.
            var company = FreshDatabase.Make("sbo_test_forms_docstawiz_cl", "ManufacturingOrder", "Resources", "Configuration");
            ((SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery("DELETE FROM \"@DORBEFEN_CONFIG\"");
            // A finished order is the only one offered once Finished is ticked.
            AddOrder("DSCW-F", ManufacturingOrderStatus.Finished);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DocStaChaWiz").LoadForm();
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "finChck", "Y" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "NextBtn" } });

            // With Finished ticked, the offered outcome is Closed and the close date column can be
            // edited.
            Assert.Equal("Closed", ((Gui.ComboBox)form.Items.Item("outStat").Specific).Selected.Value);
            Assert.True(((Gui.Grid)form.Items.Item("morOrdrs").Specific).Columns.Item("U_CloseDate").Editable);
            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            // With no configuration row present, the listed order's close date is expected to be
            // the company's current date; only the date part is compared.
            Assert.Equal(ConnectionHolder.GetCompanyDateTime().Date, ((System.DateTime)orders.GetValue("U_CloseDate", 0)).Date);
        }

        /// <summary>
        /// Adds an order with a fixed quantity of 5 and the given item code and status, and returns
        /// its DocEntry for Load; Add returning anything other than 0 fails the test.
        /// </summary>
        private static int AddOrder(string itemCode, ManufacturingOrderStatus status)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = itemCode;
            order.U_Quantity = 5;
            order.U_Status = status;
            Assert.Equal(0, order.Add());
            return order.DocEntry;
        }

        /// <summary>
        /// Reads an order back by its DocEntry through the same factory that AddOrder uses.
        /// </summary>
        private static IManufacturingOrder Load(int docEntry)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.GetByKey(docEntry.ToString());
            return order;
        }
    }
}
