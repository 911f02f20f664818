/*
 * Checks that the class link on the maintainable item form opens a class form only when the header
 * names a class. It does this by counting open DORBEFEN_Class forms before and after each click.
 */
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
    /// The maintainable item screen's link handler (MaintainableItemEventHandler.OnItemPressedBefore): the class link opens
    /// the class screen only when the item has a class.
    /// </summary>
    public class MaintainableItemClassLinkTests
    {
        [Fact]
        public void TheClassLinkOpensTheClassScreenOnlyWhenAClassIsSet()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_clslnk", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "CommonMasterData.Class");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            // Later counts are compared with this starting value, so class forms already open in
            // the client don't affect the asserts.
            int before = CountOpen(application, "DORBEFEN_Class");
            form.Items.Item("MiClassLnk").Click();
            Assert.Equal(before, CountOpen(application, "DORBEFEN_Class"));

            // No PUMPS class is inserted here, yet the second click opens a class form once the
            // field is merely non-empty.
            form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT").SetValue("U_MIClass", 0, "PUMPS");
            form.Items.Item("MiClassLnk").Click();
            Assert.Equal(before + 1, CountOpen(application, "DORBEFEN_Class"));
        }

        /// <summary>
        /// Walks the application's forms by index from 0 to Count - 1 and counts those whose TypeEx
        /// equals formType. It returns 0 when none match.
        /// </summary>
        private static int CountOpen(Gui.Application application, string formType)
        {
            int count = 0;
            for (int i = 0; i < application.Forms.Count; i++)
                if (application.Forms.Item(i).TypeEx == formType)
                    count++;
            return count;
        }
    }
}
