// The PM schedule screen's serviced item lines: an hours-per-day value past a day is refused and reset
// to 8:00:00, and the link of the last service's meter reading asks for the meter reading screen's menu
// entry (which passes the licence check first, refused by the stand-in licence server).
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
    public class PMScheduleLineValidateTests
    {
        [Fact]
        public void TooManyHoursPerDayAreRefusedAndTheLastServiceReadingLinksToItsScreen()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pmsval", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Keeps each message as its type plus its text, so the refusal can be found below by
            // the key it contains.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_MeterRead\" FatherUID=\"4352\" String=\"Meter readings\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS1");
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_MICode", 0, "PUMP1");
            // Gives record 0 an item code and a last-service end reading of 5 before the matrix
            // load, so row 1's link column has a value to follow.
            lines.SetValue("U_LastServiceEndMeterReading", 0, "5");
            var matrix = (Gui.Matrix)form.Items.Item("DORBEFEN_PMS1").Specific;
            matrix.LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // Enters 30:00:00 in row 1's HrsPerDay cell, which is six hours more than a 24-hour
            // day.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "HrsPerDay", "1", "30:00:00" } });
            // Reads the reset value back from matrix row 1's edit text rather than from the data
            // source.
            Assert.Equal("8:00:00", ((Gui.EditText)matrix.Columns.Item("HrsPerDay").Cells.Item(1).Specific).Value);
            Assert.Contains(messages, m => m.Contains("HoursPerDayRestriction"));

            // Selects the form again after the cell command, so it is the active form for the
            // link.
            form.Select();
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_PMS1", "MRSvDocNum", "1" } });
            // Exactly one prefixed before-action request is expected, so the cell edit before it
            // must have raised none.
            Assert.Equal(new[] { "DORBEFEN_MeterRead" }, asked);
        }
    }
}
