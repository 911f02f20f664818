// The priorities screen (menu DORBEFEN_Priority, form DORBEFEN_Priority) on a database of its own: a right
// click on a filled line offers the form's Delete Row entry under its own label; clicking it takes the line
// out of the matrix and keeps its code for the delete on save.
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
    public class PriorityRowContextMenuTests
    {
        [Fact]
        public void DeleteRowOnAFilledLineTakesItOutAndKeepsItsCode()
        {
            FreshDatabase.Make("sbo_test_pm_prio_rowmenu", "PlantMaintenance.Priority");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
            Gui.DataTable data = form.DataSources.DataTables.Item("Data");
            data.Rows.Clear();
            data.Rows.Add(2);
            data.SetValue("Code", 0, "HIGH");
            data.SetValue("OrgCode", 0, "HIGH");
            ((Gui.Matrix)form.Items.Item("DataMtx").Specific).LoadFromDataSource();

            // The entry is clicked while the menu is shown: after the before event, before the after event.
            string label = null;
            bool click = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                label = form.Menu.Item("DeleteRow").String;
                if (click) { click = false; application.ActivateMenuItem("DeleteRow"); }
            };
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "DataMtx", "Code", "0" } });
            click = true;
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "DataMtx", "Code", "1" } });

            Assert.Equal("Delete Row", label);
            Assert.Equal(1, data.Rows.Count);
            Gui.DataTable deleted = form.DataSources.DataTables.Item("Delete");
            Assert.Equal(1, deleted.Rows.Count);
            Assert.Equal("HIGH", deleted.GetValue("Code", 0).ToString());
        }
    }
}
