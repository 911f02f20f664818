// The global double click handler on a matrix cell: a double click on a down time reason's remarks (a memo
// field) opens the details screen with the cell's text, as the handler finds the cell's field by its binding; the
// text edited there goes back to the cell on OK.
using System.Collections.Generic;
using System.Linq;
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
    public class DownTimeRemarksDetailsTests
    {
        [Fact]
        public void ADoubleClickOnAReasonsRemarksOpensThemInTheDetailsScreen()
        {
            FreshDatabase.Make("sbo_test_pm_downtime_rmk", "DownTime", "DownTimeReason");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DownTime").LoadForm();
            Gui.Matrix reasons = (Gui.Matrix)form.Items.Item("Reasons").Specific;
            if (reasons.RowCount == 0) reasons.AddRow();
            var actions = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions");
            actions.GetMethod("SetCell", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("Reasons"), "rmkcol", 1, "Bearing worn" });
            actions.GetMethod("ClickCell", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form.Items.Item("Reasons"), "rmkcol", 1, Gui.BoCellClickType.ct_Double });

            Gui.Form details = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_Details");
            Assert.Equal("Bearing worn", details.DataSources.UserDataSources.Item("RemUDS").Value);
            // The text edited in the screen's box (item 5) goes back to the cell on OK.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "set", new List<string> { details.UniqueID, "5", "Bearing replaced" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { details.UniqueID, "1" } });
            Assert.Equal("Bearing replaced", ((Gui.EditText)reasons.GetCellSpecific("rmkcol", 1)).Value);
        }
    }
}
