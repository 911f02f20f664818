/*
 * Opens the item details form on a prepared database, puts a name and a unit of measure into its
 * user data sources, makes the form active and switches it to find mode through menu 1281. The
 * test then checks the mode, that both shown values are cleared, and that seven batch traceability
 * items are disabled. The client connection, the UI assembly load and the event registrations
 * happen before the form is dispatched, so the form's menu handler is in place when the menu
 * fires.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The item details screen in find mode: its menu handler clears the shown item name and unit
    /// of measure and locks the batch traceability fields, which are no search criteria.
    /// </summary>
    public class ItemDetailsFindModeTests
    {
        [Fact]
        public void FindModeClearsTheItemNameAndLocksTheBatchTraceabilityFields()
        {
            ApiDatabase.Prepare();
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
            form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = "Shown item";
            form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = "kg";
            form.Select();
            application.ActivateMenuItem("1281");

            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx.Trim());
            Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx.Trim());
            foreach (var uid in new[] { "ExpDateCbx", "ConDateCbx", "ShelfEdt", "InsEdt", "wpexEdt", "wpcoEdt", "HierCbx" })
                Assert.False(form.Items.Item(uid).Enabled, uid);
        }
    }
}
