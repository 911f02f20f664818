// The PM schedule screen's item handler: the links of its task, route template and tool lines ask for
// the task, maintenance order template and maintainable item screens' menu entries (each passes the
// licence check first, refused by the stand-in licence server); its delete button removes the selected
// attachment line.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class ScheduleLinesLinkTests
    {
        [Fact]
        public void TheLineLinksAskForTheirScreensAndTheDeleteButtonRemovesTheSelectedAttachment()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pmslnk", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The three menu entries are added under father 4352, so a link asking for one of them
            // raises a menu event that the handler below records.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_Task\" FatherUID=\"4352\" String=\"Tasks\"/>" +
                "<Menu UniqueID=\"DORBEFEN_MainOrdTemp\" FatherUID=\"4352\" String=\"Templates\"/><Menu UniqueID=\"DORBEFEN_MainItem\" FatherUID=\"4352\" String=\"Items\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // bubble stays true so the menu action goes on. Only the before-action half is
            // recorded, one entry per request.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Each entry gives the matrix ID, the table name without its @, the field set and the
            // link column. The tool matrix CT_PFPMS10 is bound to @DORBEFEN_PMS10, while the other
            // two matrix IDs equal their table names.
            foreach (var line in new[] { new[] { "DORBEFEN_PMS2", "DORBEFEN_PMS2", "U_TaskCode", "TaskCode" },
                new[] { "DORBEFEN_PMS4", "DORBEFEN_PMS4", "U_TemplateCode", "TempCode" }, new[] { "CT_PFPMS10", "DORBEFEN_PMS10", "U_MICode", "MICode" } })
            {
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@" + line[1]);
                // Clear followed by InsertRecord(0) leaves X1 as the only line, which is matrix
                // row "1" in the link call.
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue(line[2], 0, "X1");
                ((Gui.Matrix)form.Items.Item(line[0]).Specific).LoadFromDataSource();
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, line[0], line[3], "1" } });
            }

            // The requests come in line order: task, order template, then maintainable item.
            Assert.Equal(new[] { "DORBEFEN_Task", "DORBEFEN_MainOrdTemp", "DORBEFEN_MainItem" }, asked);

            Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS11");
            attachments.Clear();
            attachments.InsertRecord(0);
            attachments.SetValue("U_Path", 0, "/tmp/a.pdf");
            // Two attachments are loaded, a.pdf as row 0 and b.pdf as row 1.
            attachments.InsertRecord(1);
            attachments.SetValue("U_Path", 1, "/tmp/b.pdf");
            var matrix = (Gui.Matrix)form.Items.Item("CT_PFPMS11").Specific;
            matrix.LoadFromDataSource();
            // Matrix row 1 (a.pdf) is selected alone, since the last argument turns off
            // multi-selection.
            matrix.SelectRow(1, true, false);
            form.Items.Item("DeleteBtn").Click();
            // One line is left and it is b.pdf, so the selected first line was removed, not the
            // last one.
            Assert.Equal(1, attachments.Size);
            Assert.Equal("/tmp/b.pdf", attachments.GetValue("U_Path", 0).Trim());
        }
    }
}
