// The batch traceability screens: on the details (form DORBEFEN_BTDt) the item's link arrow asks for the
// item's details screen (menu DORBEFEN_1) and the batch's arrow for the batch's additional details
// (menu DORBEFEN_85), both refused by the stand-in licence server after they are asked; on the PERT
// diagram (form DORBEFEN_BTPert) Back opens the selection criteria again with the item and batch shown
// and closes the diagram.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// Holds two independent tests. Each makes its own database and connects the UI API itself
    /// through Start, so neither depends on the other running first.
    /// </summary>
    public class BatchTraceabilityLinksTests
    {
        /// <summary>
        /// Connects to the UI API, publishes the application through ConnectionHolder, loads the UI
        /// assembly and then registers the handlers. Both tests make their database before calling
        /// it.
        /// </summary>
        static Gui.Application Start()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        [Fact]
        public void TheItemAndBatchLinksAskForTheirScreens()
        {
            Company company = FreshDatabase.Make("sbo_test_inventory_btdt", "ItemDetails", "AdditionalBatchDetails");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Adds one item details row and one additional batch details row for item BT-1, batch
            // L1, so each link has a record that matches the values set on the form.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('7', '7', 'BT-1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OABT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_DistNumber\") VALUES ('9', '9', 'BT-1', 'L1')");
            Gui.Application application = Start();
            // Adds the two target menu entries under menu 4352 before any link is clicked, so that
            // activating them raises menu events this test can observe.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_1\" FatherUID=\"4352\" String=\"Item Details\"/>"
                + "<Menu UniqueID=\"DORBEFEN_85\" FatherUID=\"4352\" String=\"Additional Batch Details\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Records only the before-action event of each menu activation. Setting bubble to true
            // lets the activation continue to the other handlers.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction)
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_BTDt").LoadForm();
            // Both data sources are filled before the clicks, so the links have an item code and a
            // batch to act on.
            form.DataSources.UserDataSources.Item("ItemCode").ValueEx = "BT-1";
            form.DataSources.UserDataSources.Item("Batch").ValueEx = "L1";
            form.Items.Item("ItmCodLnk").Click();
            form.Items.Item("BatchLnk").Click();
            // Order matters here: the item link is clicked first, so its menu must come first in
            // the list.
            Assert.Equal(new[] { "DORBEFEN_1", "DORBEFEN_85" }, asked);
        }

        [Fact]
        public void BackOpensTheSelectionCriteriaWithTheItemAndBatch()
        {
            FreshDatabase.Make("sbo_test_inventory_btpert", "AdditionalBatchDetails");
            Gui.Application application = Start();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_BTPt").LoadForm();
            form.DataSources.UserDataSources.Item("ItemCode").ValueEx = "BT-1";
            form.DataSources.UserDataSources.Item("Batch").ValueEx = "L1";
            // The UID is captured before Back is pressed, because afterwards the diagram is
            // expected to be closed and can no longer be addressed through the form object.
            string uid = form.UniqueID;
            form.Items.Item("BackBtn").Click();
            // Looking up the UID of a closed form throws, so any exception here shows that Back
            // closed the diagram.
            Assert.ThrowsAny<System.Exception>(() => application.Forms.Item(uid));
            // The criteria screen becomes the active form. The test checks its type and the item
            // and batch values carried over from the diagram.
            Gui.UserDataSources criteria = application.Forms.ActiveForm.DataSources.UserDataSources;
            Assert.Equal("DORBEFEN_BTCr", application.Forms.ActiveForm.TypeEx);
            Assert.Equal("BT-1", criteria.Item("ItemCode").ValueEx);
            Assert.Equal("L1", criteria.Item("Batch").ValueEx);
        }
    }
}
