using System.Linq;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Forms
{
    /// <summary>
    /// Form Settings (menu 5890) on the calendar template screen (menu DORBEFEN_CLTMP), whose pane holds three matrices:
    /// the matrix configuration selector lists them, and the one chosen there is the matrix the client's Form Settings opens for.
    /// </summary>
    public class FormSettingsMatrixSelectorTests
    {
        [Fact]
        public void TheMatrixChosenInTheSelectorIsTheOneFormSettingsOpensFor()
        {
            FreshDatabase.Make("sbo_test_forms_settings_selector", "Calendars.CalendarTemplate");
            var user = new ClientUser();
            // A right-click on an add-on screen in an earlier test leaves the add-on's context-menu flag set, which sends 5890 down the right-click path.
            typeof(CylaLia.ProcessForce.UI.Events.SAP.Warehouses.WarehousesDataEventHandler).Assembly.GetType("CylaLia.ProcessForce.UI.Events.Helpers.FormSettingsHolder")
                .GetProperty("IsContextMenuInitialized", BindingFlags.Static | BindingFlags.Public).SetValue(null, false);
            string form = user.Open("DORBEFEN_CLTMP");
            user.Do("menu", "5890", form);
            var selector = user.Form("DORBEFEN_MtxCfgSelect");
            Assert.Equal("WrkHrsMtx WrkHExMtx HolidsMtx", string.Join(" ", new[] { 2, 3, 4 }.Select(i => selector.Items.Item(i).UniqueID)));
            user.Do("press", selector.UniqueID, "HolidsMtx");
            user.Do("press", selector.UniqueID, "1");

            Assert.Equal("998", user.Application.Forms.ActiveForm.TypeEx);
            Assert.Equal("HolidsMtx", user.Application.Forms.Item(form).Settings.MatrixUID);
        }

        [Fact]
        public void OkOnTheSelectorAsOpenedTakesTheFirstMatrix()
        {
            FreshDatabase.Make("sbo_test_forms_settings_selector_first", "Calendars.CalendarTemplate");
            var user = new ClientUser();
            typeof(CylaLia.ProcessForce.UI.Events.SAP.Warehouses.WarehousesDataEventHandler).Assembly.GetType("CylaLia.ProcessForce.UI.Events.Helpers.FormSettingsHolder")
                .GetProperty("IsContextMenuInitialized", BindingFlags.Static | BindingFlags.Public).SetValue(null, false);
            string form = user.Open("DORBEFEN_CLTMP");
            user.Do("menu", "5890", form);
            var selector = user.Form("DORBEFEN_MtxCfgSelect");
            user.Do("press", selector.UniqueID, "1");

            Assert.Equal("998", user.Application.Forms.ActiveForm.TypeEx);
            Assert.Equal("WrkHrsMtx", user.Application.Forms.Item(form).Settings.MatrixUID);
        }
    }
}
