// The item mass replace screen (form DORBEFEN_ItemMassRep): the link arrow of the original item asks for
// the bill of materials screen of the item's revision (menu DORBEFEN_2) and the arrow of the new revision
// for the item details screen (menu DORBEFEN_1), both refused by the stand-in licence server after they
// are asked; its summary (form DORBEFEN_IMSS) closes on its OK button.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Forms.Custom;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class ItemMassReplaceLinksTests
    {
        /// <summary>
        /// Connects to the UI application, stores it in ConnectionHolder, loads the ProcessForce UI
        /// assembly and registers its event handlers, in that order, then returns the application
        /// for the test to drive.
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
        public void TheItemLinkAsksForItsBillAndTheRevisionLinkForItsItemDetails()
        {
            // Bill B1 for item MR-FG in revision R1 matches the original item and revision set on
            // the screen below, so the original item's link has a bill to ask for.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_massrep", "BillOfMaterials", "ItemDetails");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'MR-FG', 'R1')");
            Gui.Application application = Start();
            // Adds the two menu entries the links ask for, DORBEFEN_2 and DORBEFEN_1, under the
            // same parent.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_2\" FatherUID=\"4352\" String=\"Bill of Materials\"/>"
                + "<Menu UniqueID=\"DORBEFEN_1\" FatherUID=\"4352\" String=\"Item Details\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Records each menu asked for once: only the before-action event is counted, so the
            // after-action of the same menu adds nothing; bubble is left true so the event goes
            // on.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction)
                    asked.Add(menu.MenuUID);
            };

            // Dispatching DORBEFEN_3 opens the mass replace screen; its user data sources are then
            // written directly rather than through the pickers.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_3").LoadForm();
            form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx = "MR-FG";
            form.DataSources.UserDataSources.Item("OrgRev").ValueEx = "R1";
            form.DataSources.UserDataSources.Item("NewItmUds").ValueEx = "MR-NEW";
            form.DataSources.UserDataSources.Item("NewRev").ValueEx = "R2";
            // The original item's link asks for the bill of materials menu and nothing else.
            form.Items.Item("OrgLnk").Click();
            Assert.Equal(new[] { "DORBEFEN_2" }, asked);
            form.Items.Item("NewRevLnk").Click();
            // The list keeps the requests in order, so the revision link added exactly one more,
            // for the item details menu.
            Assert.Equal(new[] { "DORBEFEN_2", "DORBEFEN_1" }, asked);
        }

        [Fact]
        public void TheSummaryClosesOnOk()
        {
            FreshDatabase.Make("sbo_test_billofmaterials_massrepsum", "BillOfMaterials");
            Gui.Application application = Start();
            // SummaryData is a static of ItemMassReplaceSummaryForm, set before the summary form
            // is loaded; it holds one tuple of two strings, a bool and a string.
            ItemMassReplaceSummaryForm.SummaryData = new List<System.Tuple<string, string, bool, string>> { System.Tuple.Create("MR-FG", "R1", true, "OK") };
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IMRS_Init").LoadForm();
            // The UniqueID is saved before the click because the closed form can only be checked
            // by looking it up by ID afterwards.
            string uid = form.UniqueID;
            form.Items.Item("ok").Click();
            // Looking up the UniqueID of a form that is no longer open throws, so any exception
            // here shows the OK button closed the summary.
            Assert.ThrowsAny<System.Exception>(() => application.Forms.Item(uid));
        }
    }
}
