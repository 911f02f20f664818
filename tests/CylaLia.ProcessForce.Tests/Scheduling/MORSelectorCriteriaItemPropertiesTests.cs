// The manufacturing order selector's selection criteria screen (menu DORBEFEN_MORSched), opened
// behind the licence check: its item properties button opens the item properties selector, and
// what the user leaves there (here: ignore the properties) shows in the criteria's property
// description.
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
    public class MORSelectorCriteriaItemPropertiesTests
    {
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void IgnoringTheItemPropertiesShowsInThePropertyDescription()
        {
            Company company = FreshDatabase.Make("sbo_test_s14formsb_morssc", "Resources", "ItemProperty", "ItemPropertyGroup");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();

                Act(application, "press", form.UniqueID, "itemProps_");
                Act(application, "press", "DORBEFEN_ItmPrpSct", "2");

                Assert.Equal(Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"),
                    form.DataSources.UserDataSources.Item("PrpDesc").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
