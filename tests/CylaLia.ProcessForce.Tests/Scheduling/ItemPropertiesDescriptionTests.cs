// Screens whose item properties button opens the item properties selector, opened behind the
// licence check: what the user leaves in the selector (here: ignore the properties) shows in the
// screen's property description (the manufacturing order selector's selection criteria, menu
// DORBEFEN_MORSched; the document status change wizard, menu DORBEFEN_DocStaChaWiz).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    public class ItemPropertiesDescriptionTests
    {
        /// <summary>
        /// Runs a named UI command through the non-public static SAPbouiCOM.Commands.Run, found by
        /// reflection, and passes the given arguments to it unchanged as a list.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        /// <summary>
        /// Shared body of both facts. Each caller passes its own database name so the facts share
        /// no data, the menu that opens its screen, and the ID of that screen's item properties
        /// button.
        /// </summary>
        private static void IgnoringTheItemPropertiesShowsInThePropertyDescription(string database, string menu, string button)
        {
            // The returned Company is kept so that finally can disconnect it even when the
            // assertion fails.
            Company company = FreshDatabase.Make(database, "Resources", "ItemProperty", "ItemPropertyGroup");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();

                Act(application, "press", form.UniqueID, button);
                // Item '2' is pressed on the form addressed as 'DORBEFEN_ItmPrpSct'; the assertion
                // below expects this to leave the ignore choice.
                Act(application, "press", "DORBEFEN_ItmPrpSct", "2");

                // The expected text comes from the translation lookup rather than a literal, so
                // the check holds whatever language that lookup resolves to.
                Assert.Equal(Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"),
                    form.DataSources.UserDataSources.Item("PrpDesc").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void OnTheMORSelectorSelectionCriteria()
        {
            IgnoringTheItemPropertiesShowsInThePropertyDescription("sbo_test_scheduling_morssc", "DORBEFEN_MORSched", "itemProps_");
        }

        [Fact]
        public void OnTheDocumentStatusChangeWizard()
        {
            IgnoringTheItemPropertiesShowsInThePropertyDescription("sbo_test_scheduling_dscw", "DORBEFEN_DocStaChaWiz", "PrpsBtn");
        }
    }
}
