// The global matrix context menu handler (MatrixContextMenuEventHandler, every form): an entry "add|<form type>|<matrix>"
// inserts an empty line before the row kept in the form's SelRow, "del|..." deletes that row, here on the bill of
// materials screen (menu DORBEFEN_2).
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class MatrixRowEntriesOfGlobalHandlerTests
    {
        [Fact]
        public void AddInsertsAnEmptyLineAtTheKeptRowAndDelRemovesIt()
        {
            Company company = FreshDatabase.Make("sbo_test_s25_s25misc_mtx", "BillOfMaterials");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string menus = "<Application><Menus><action type=\"add\">" +
                    "<Menu UniqueID=\"add|DORBEFEN_OBOMCode|Items\" FatherUID=\"4352\" String=\"Add Row\"/>" +
                    "<Menu UniqueID=\"del|DORBEFEN_OBOMCode|Items\" FatherUID=\"4352\" String=\"Delete Row\"/>" +
                    "</action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "FLOUR");
                lines.InsertRecord(1);
                lines.SetValue("U_ItemCode", 1, "SUGAR");
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
                form.DataSources.UserDataSources.Item("SelRow").Value = "2";

                run.Invoke(null, new object[] { application, "menu", new List<string> { "add|DORBEFEN_OBOMCode|Items", form.UniqueID } });
                Assert.Equal(3, lines.Size);
                Assert.Equal(new[] { "FLOUR", "", "SUGAR" }, new[] { lines.GetValue("U_ItemCode", 0).Trim(), lines.GetValue("U_ItemCode", 1).Trim(), lines.GetValue("U_ItemCode", 2).Trim() });

                form.DataSources.UserDataSources.Item("SelRow").Value = "1";
                run.Invoke(null, new object[] { application, "menu", new List<string> { "del|DORBEFEN_OBOMCode|Items", form.UniqueID } });
                Assert.Equal(2, lines.Size);
                Assert.Equal("", lines.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
