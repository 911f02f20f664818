// The maintenance order screen (form DORBEFEN_MainOrd) on a database of its own: a right click on a
// saved order offers its context menu entries as the user sees them.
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
    /// The UIDs of the form's menu entries are recorded during the before-action pass of a right
    /// click on a saved order.
    /// </summary>
    public class MaintenanceOrderContextMenuTests
    {
        [Fact]
        public void ASavedOrderOffersItsIssueSubmenu()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_menu", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            // The order is added under menu 1282, then found again under 1281 by its job scope.
            // This leaves the form in OK mode on the stored order.
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            var offered = new List<string>();
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // Only this form's before-action pass is recorded, so the list holds one reading
                // of the menu. Other events pass on untouched.
                if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                // form.Menu is walked by index from 0 to Count - 1, taking each entry's UID.
                for (int i = 0; i < form.Menu.Count; i++) offered.Add(form.Menu.Item(i).UID);
            };
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The right click targets the job scope field rather than a matrix, so no column or
            // row is given.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "JobScpTbx" } });

            // A saved order that is not yet released offers the issue submenu, not yet its entries.
            Assert.Equal(new[] { "DORBEFEN_SUBPickPack" }, offered);
        }
    }
}
