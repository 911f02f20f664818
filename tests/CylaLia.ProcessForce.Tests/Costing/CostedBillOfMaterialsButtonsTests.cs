// The costed bill of materials screen of one bill of materials (form DORBEFEN_CostedBOM): its "+" button
// folds an opened group back (the grid reloaded as first shown), Refresh reads the final product's
// costing again, the item's link arrow asks for the bill of materials screen (menu DORBEFEN_2, whose
// licence check the stand-in licence server refuses) and its OK button closes the screen.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class CostedBillOfMaterialsButtonsTests
    {
        /// <summary>
        /// One screen is driven through its buttons in turn, and each step works on the grid state
        /// the step before it left.
        /// </summary>
        [Fact]
        public void PlusFoldsTheGroupsTheItemLinkAsksForTheBillAndOkCloses()
        {
            // The database name is not shared with any other test in this folder. Only the final
            // product CB-FG gets costing rows, and only in @DORBEFEN_ITC1. The raw material CB-RM
            // has none, which is enough for the buttons checked below.
            Company company = FreshDatabase.Make("sbo_test_costing_costbom", "Costing.ItemCosting", "Costing.CostCategory", "BillOfMaterials", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\") VALUES ('CB-FG', 'Bread', 'pcs'), ('CB-RM', 'Rye', 'kg')");
                // Bill B1 makes 2 of CB-FG, and its one line uses 4 of CB-RM. That line becomes
                // the single row added when the RawMaterials group is expanded.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_WhsCode\") VALUES ('B1', 'B1', 'CB-FG', 'R1', 2, 'W1')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_Result\") VALUES ('B1', 1, 'CB-RM', '', 'W1', 4)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'CB-FG', 'R1', '000')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_FixOHSubTotal\", \"U_VarOHSubTotal\", \"U_Total\") VALUES ('1', 1, 'Y', 'W1', 3, 1.5, 24.5)");

                // The UI connection, the loaded UI assembly and both registrations are put in
                // place before any form is dispatched, in the same order as in the other tests
                // here.
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Menu DORBEFEN_2 is added to the client so that a menu event with that ID exists
                // and can be counted; 4352 is only the parent it hangs under.
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_2\" FatherUID=\"4352\" String=\"Bill of Materials\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                // asked counts only the before-action events of DORBEFEN_2; after-action events
                // and events of other menus leave it unchanged.
                int asked = 0;
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    // bubble is an out parameter, so it must be set on every path; true lets the
                    // client carry on with the menu.
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_2")
                        asked++;
                };

                var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                bom.GetByKey("B1");
                // The screen takes its bill from this static field, so it is set before LoadForm;
                // being static, the value stays for any later code in the process until it is
                // overwritten.
                CostedBillOfMaterialsForm.billOfMaterialsUdo = bom;
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm").LoadForm();
                Gui.DataTable rows = ((Gui.Grid)form.Items.Item("data").Specific).DataTable;
                // The count is taken before any expansion, so the fold check can compare against
                // the grid as first loaded.
                int before = rows.Rows.Count;
                // UserActions.Raise is not public, so it is reached by reflection. Row 1 is the
                // RawMaterials group, and the assert after the call proves the group is open
                // before folding is tested.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                    .GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { form, Gui.BoEventTypes.et_ITEM_PRESSED, false, "data", "itemCode", 1, false, true, null });
                Assert.Equal("- RawMaterials", rows.GetValue("itemCode", 1));

                form.Items.Item("+Btn").Click();
                // Folding removes the added raw material row, so the count returns to its value
                // before expansion and the marker goes back to +.
                Assert.Equal(before, rows.Rows.Count);
                Assert.Equal("+ RawMaterials", rows.GetValue("itemCode", 1));

                // Only U_Total of the final product's costing line is changed, so a new value in
                // row 0 proves Refresh reads the database again: 24.5 becomes 99, shown here with
                // two decimals.
                rs.DoQuery("UPDATE \"@DORBEFEN_ITC1\" SET \"U_Total\" = 99");
                form.Items.Item("refreshBtn").Click();
                Assert.Equal("99.00", rows.GetValue("total", 0));

                // The link arrow should raise exactly one before-action event of DORBEFEN_2, as
                // counted by the handler above.
                form.Items.Item("itmLnkBtn").Click();
                Assert.Equal(1, asked);

                // The unique ID is read while the form is still open, because it is needed to look
                // the form up after closing; Forms.Item then throws, since the form is gone.
                string uid = form.UniqueID;
                form.Items.Item("okBtn").Click();
                Assert.ThrowsAny<System.Exception>(() => application.Forms.Item(uid));
            }
            finally
            {
                // Disconnect sits in finally, so the company connection is released even when an
                // assert fails.
                company.Disconnect();
            }
        }
    }
}
