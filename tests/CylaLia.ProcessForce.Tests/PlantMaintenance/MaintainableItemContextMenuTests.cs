/*
 * Checks that the maintainable item screen's right-click menu offers CreateMeterReading on a saved
 * item's effective meter row and leaves it out on the code box. The test creates a fresh database,
 * connects to the client and registers the event handlers. It then saves item FAN1 with one meter
 * row of type HRS and loads it back. A listener on the application's right-click event copies the
 * form menu's entries into a list. Right clicks are raised through the reflected Commands.Run, and
 * the list is checked after each one.
 */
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
    /// <summary>
    /// The maintainable item screen's context menu initializer: a right click on a saved item's effective
    /// meter row offers a new meter reading for that meter; a right click elsewhere does not.
    /// </summary>
    public class MaintainableItemContextMenuTests
    {
        [Fact]
        public void ASavedMeterRowOffersANewMeterReading()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_ctxmenu", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The application is stored in ConnectionHolder before the UI assembly is loaded and
            // the handlers are registered. The tests in these files that drive the client directly
            // keep this same order.
            ConnectionHolder.Application = application;
            // The assembly is loaded by name because the test refers to none of its types.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "FAN1";
            Gui.DBDataSource meters = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT1");
            // Clearing first and inserting at index 0 leaves exactly one meter record. That record
            // shows as matrix row 1, the row the right click hits later.
            meters.Clear();
            meters.InsertRecord(0);
            meters.SetValue("U_EMType", 0, "HRS");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MIT1").Specific).LoadFromDataSource();
            form.Items.Item("1").Click();
            // After the save, the form is switched by menu 1281, the code is typed again and item
            // 1 is pressed. This loads FAN1 back, and the form must then be in OK mode, because
            // the menu entry is expected only on a saved item.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "FAN1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // Holds the menu UIDs seen at the last recorded right click. Each recorded click
            // replaces the whole list.
            var offered = new List<string>();
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Bubble stays true, so the client and the other handlers still process every
                // click.
                bubble = true;
                // Only the before-action pass on this form is recorded. After-action passes and
                // clicks on other forms leave the list as it was.
                if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                offered.Clear();
                for (int i = 0; i < form.Menu.Count; i++) offered.Add(form.Menu.Item(i).UID);
            };
            // Run is a static non-public method reached by reflection. It takes the application, a
            // command name and the command's string arguments.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The arguments are the form, the matrix, column EmType and row 1, which is the HRS
            // row saved above.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "DORBEFEN_MIT1", "EmType", "1" } });
            Assert.Contains("CreateMeterReading", offered);
            // The code box click clears the list before refilling it, so an entry left over from
            // the meter row click cannot make the next assertion pass.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "MiCodeTbx" } });
            Assert.DoesNotContain("CreateMeterReading", offered);
        }
    }
}
