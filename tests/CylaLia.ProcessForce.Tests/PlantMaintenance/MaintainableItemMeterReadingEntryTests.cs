// The maintainable item screen's right-click New Meter Reading on an effective meter row (its menu handler,
// MaintainableItemContextMenuEventHandler.3, and PlantMaintenanceTools.DataAndConditions/.MeterConnection) opens a new meter reading of
// that item and meter, calculated from the meter's previous reading.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Each test builds a fresh database, connects to the UI application and registers the event
    /// handlers before any form is loaded, so the screen's handlers receive the events the test
    /// raises.
    /// </summary>
    public class MaintainableItemMeterReadingEntryTests
    {
        [Fact]
        public void TheEntryOpensAReadingOfTheMeter()
        {
            // The reading seeded here is document entry 1 for item FAN1 and meter HRS, with a
            // calculated current reading of 40. It is the previous reading that the new reading
            // must point back to, which is why the last checks expect U_LastReadingDocument 1 and
            // U_LastReading 40.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mientry", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MeterReading", "PlantMaintenance.Priority", "Configuration");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MeterType\", \"U_CalculatedCurrentReading\", \"U_Status\") VALUES (1, 1, 'FAN1', 'HRS', 40, 'PR')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // ConnectionHolder is given the application first, so the UI assembly and the
            // registrations that follow work against it.
            ConnectionHolder.Application = application;
            // The UI assembly is loaded by name, before the two registration calls.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "FAN1";
            // The meter grid is filled through its data source, not the matrix. It is cleared and
            // given one row with meter type HRS, then pushed to the matrix, so the saved item FAN1
            // carries that meter as its first row.
            Gui.DBDataSource meters = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT1");
            meters.Clear();
            meters.InsertRecord(0);
            meters.SetValue("U_EMType", 0, "HRS");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MIT1").Specific).LoadFromDataSource();
            form.Items.Item("1").Click();
            // The item is first saved under menu 1282. Then its code is typed again under menu
            // 1281 and the same button is pressed, so the form holds the stored item that the
            // right click below acts on.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "FAN1";
            form.Items.Item("1").Click();

            // Commands.Run is static and non-public, so it is reached through reflection. It takes
            // the application, a verb and that verb's arguments as strings.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The user picks the entry while the context menu is up.
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Bubble stays true so the right click carries on after the pick.
                bubble = true;
                // Only this form's before-action pass runs the menu command. The entry is picked
                // while the menu is up, and the after-action pass does not pick it a second time.
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    run.Invoke(null, new object[] { application, "menu", new List<string> { "CreateMeterReading", form.UniqueID } });
            };
            // The handler is attached for this one right click and removed right after it, so
            // later events of the test cannot trigger it.
            application.RightClickEvent += pick;
            // The right click lands on row 1 of the EmType column of the meter matrix, which is
            // the HRS row saved above.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "DORBEFEN_MIT1", "EmType", "1" } });
            application.RightClickEvent -= pick;

            // The reading form opened by the menu entry is expected to be the active form.
            Gui.Form reading = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_MeterRead", reading.TypeEx);
            Gui.DBDataSource header = reading.DataSources.DBDataSources.Item("@DORBEFEN_OMRD");
            Assert.Equal("FAN1", header.GetValue("U_MICode", 0).Trim());
            Assert.Equal("HRS", header.GetValue("U_MeterType", 0).Trim());
            Assert.Equal("1", header.GetValue("U_LastReadingDocument", 0).Trim());
            Assert.Equal(40, double.Parse(header.GetValue("U_LastReading", 0), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
