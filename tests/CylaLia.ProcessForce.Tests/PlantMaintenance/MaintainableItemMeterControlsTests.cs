/*
 * Checks that the maintainable item screen's item type opens and closes the meter unit. A fresh
 * form is switched by menu 1282, and the item code and an unfrozen parameters flag are written
 * straight into the header record. The assigned objects box is then pressed, and the type combo is
 * set to T and afterwards to N through the reflected Commands.Run. The unit combo's Enabled state
 * and the flag are checked after the changes.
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
    /// The maintainable item screen's item handler (MaintainableItemEventHandler.ItemEvents): with assigned objects
    /// ticked and an item set, the item type "used as a resource" opens the meter unit; type None closes it
    /// again, clears the unit and freezes the parameters.
    /// </summary>
    public class MaintainableItemMeterControlsTests
    {
        [Fact]
        public void TheItemTypeOpensAndClosesTheMeterUnit()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_meters", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT");
            header.SetValue("U_ItemCode", 0, "TOOL1");
            // The flag starts at N, so its change to Y under type N can be seen.
            header.SetValue("U_ParametersFreezed", 0, "N");
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "AssgndOCbx" } });
            // With the box ticked and TOOL1 set, type T opens the unit combo.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ItmTypeCmb", "T" } });
            Assert.True(form.Items.Item("MtrUntCmb").Enabled);

            // Type N closes the combo again and also sets U_ParametersFreezed to Y.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ItmTypeCmb", "N" } });
            Assert.False(form.Items.Item("MtrUntCmb").Enabled);
            Assert.Equal("Y", header.GetValue("U_ParametersFreezed", 0).Trim());
        }
    }
}
