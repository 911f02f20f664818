// The shop floor terminal settings screen (menu DORBEFEN_PDCSettings): emptying its task list box
// clears the settings' task list (id -1).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Rest
{
    public class PDCSettingsTaskListClearTests
    {
        [Fact]
        public void EmptyingTheTaskListBoxClearsTheTaskList()
        {
            FreshDatabase.Make("sbo_test_rest_pdctsk2", "PDCSettings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_PDCSettings").LoadForm();
            Gui.DBDataSource settings = form.DataSources.DBDataSources.Item("@DORBEFEN_OPDC");
            // The id 12 and the name 'Open tasks' are written straight to the data source and the
            // box, so there is a task list to clear.
            settings.SetValue("U_TaskListID", 0, "12");
            ((Gui.EditText)form.Items.Item("tsklst").Specific).Value = "Open tasks";
            // Only the emptying goes through Commands.Run, reached by reflection as in the other
            // tests; the direct writes above only prepare the state.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "tsklst", "" } });

            // An emptied box must leave -1 as the id, not an empty value or the old 12.
            Assert.Equal("-1", settings.GetValue("U_TaskListID", 0).Trim());
        }
    }
}
