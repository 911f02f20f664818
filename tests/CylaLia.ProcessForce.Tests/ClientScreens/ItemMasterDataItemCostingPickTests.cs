// The client's item master data screen (form type 150, opened with the item): on a shown item the right-click entry "display item
// costing" opens the hidden item costing list (the update file's HdnItcTbx) on the item's costings only, and
// the costing picked asks for the item costing screen.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemMasterDataItemCostingPickTests
    {
        [Fact]
        public void TheItemsCostingPickedAsksForTheItemCostingScreen()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_itc", "Costing.ItemCosting");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_CostCategoryCode\") VALUES " +
                    "('CAKE000', 'CAKE000', 'CAKE', '000'), ('PIE000', 'PIE000', 'PIE', '000')");
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('CAKE', 'Cake')");
                var user = new ClientUser();
                Gui.Application application = user.Application;
                Gui.Form form = application.OpenForm(Gui.BoFormObjectEnum.fo_Items, "", "CAKE");

                // With pickers shown, the right-click entry opens the hidden list on the item's code.
                application.Menus.Item("15883").Checked = true;
                Gui.RightClickEventHandler entry = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && application.Menus.Exists("HdnItcCst")) application.ActivateMenuItem("HdnItcCst");
                };
                application.RightClickEvent += entry;
                user.Do("rclick", form.UniqueID, "80");
                application.RightClickEvent -= entry;
                Assert.Equal("CAKE", form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx);
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_CITC\" FatherUID=\"4352\" String=\"Item Costing\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                int asked = 0;
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_CITC") asked++;
                };

                // Another item's costing is not in the list; the item's own asks for the item costing screen
                // (behind the licence check) and the hidden field is cleared.
                user.Do("choose", form.UniqueID, "HdnItcTbx", "PIE000");
                Assert.Equal(0, asked);
                user.Do("choose", form.UniqueID, "HdnItcTbx", "CAKE000");
                Assert.Equal(1, asked);
                Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
