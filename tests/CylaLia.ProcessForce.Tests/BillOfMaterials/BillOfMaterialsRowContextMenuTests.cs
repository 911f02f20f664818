// The bill of materials screen (menu DORBEFEN_2, form DORBEFEN_OBOMCode) on a database of its own: a right click
// on a component line offers the matrix's add-row and delete-row entries (its context menu initializer keeps the
// clicked row in the form's SelRow user data source before it builds the menu).
using System.Collections.Generic;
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
    public class BillOfMaterialsRowContextMenuTests
    {
        [Fact]
        public void ARightClickOnAComponentLineOffersAddAndDeleteRow()
        {
            FreshDatabase.Make("sbo_test_bom_rowmenu", "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();

            var offered = new List<string>();
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    foreach (string entry in new[] { "DORBEFEN_OBOMCode|Items|add", "DORBEFEN_OBOMCode|Items|del" })
                        if (form.Menu.Exists(entry)) offered.Add(entry);
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "Items", "col_1", "1" } });

            Assert.Equal(new[] { "DORBEFEN_OBOMCode|Items|add", "DORBEFEN_OBOMCode|Items|del" }, offered);
            Assert.Equal("1", form.DataSources.UserDataSources.Item("SelRow").Value.Trim());
        }
    }
}
