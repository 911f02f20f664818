// The bill of materials screen's item handler: its dashboard folder shows pane 21 with the form settings
// off; its formula button opens the actual yield formula dialog with the bill's formulas; the link of
// its revision asks for the item details screen's menu entry (which passes the licence check first,
// refused by the stand-in licence server).
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsDashboardYieldFormulaTests
    {
        [Fact]
        public void TheDashboardFolderFormulaButtonAndRevisionLinkDoTheirJobs()
        {
            FreshDatabase.Make("sbo_test_billofmaterials_bomdash", "BillOfMaterials", "ItemDetails");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_1\" FatherUID=\"4352\" String=\"Item Details\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_1")
                    asked++;
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            header.SetValue("U_ItemCode", 0, "BOM-CAKE");
            header.SetValue("U_YieldFormula", 0, "90*2");

            form.Items.Item("tabDash").Click();
            Assert.Equal(21, form.PaneLevel);
            Assert.False(form.Settings.Enabled);

            form.Items.Item("fbtn").Click();
            Gui.Form dialog = application.Forms.Item(form.DataSources.UserDataSources.Item("ChildForm").Value);
            Assert.Equal("DORBEFEN_ACTYFrm", dialog.TypeEx);
            Assert.Equal("90*2", dialog.DataSources.UserDataSources.Item("Formula").Value.Trim());

            form.Items.Item("lnkRev").Click();
            Assert.Equal(1, asked);
        }
    }
}
