// The expiry date evaluation template screen (menu DORBEFEN_ExpExtTempl), opened behind the
// licence check: its placeholder buttons append their placeholders to the template, and Validate
// opens the validation screen with that template.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Opens the template screen on a database of its own, presses its buttons through the client's
    /// command runner, and checks two templates: the one stored on the screen and the one the
    /// validation screen receives.
    /// </summary>
    public class ExpiryDateEvalTemplateScreenTests
    {
        /// <summary>
        /// Runs one client command, such as press with a form's unique ID and an item ID.
        /// Commands.Run is static and not public, so it is found by reflection in the assembly that
        /// holds Gui.Application. The arguments are passed on as a new List&lt;string&gt;.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void ThePlaceholderButtonsBuildTheTemplateThatValidateOpensWith()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_exptmpl", "ExpiryDateEvalTemplate");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ExpExtTempl").LoadForm();

                // The buttons append in the order they are pressed, so the item button and then
                // the manufacturing order button give %ItemCode%%MORDN%; the reverse order would
                // put %MORDN% first.
                Act(application, "press", form.UniqueID, "ItmBtn");
                Act(application, "press", form.UniqueID, "MORBtn");
                Act(application, "press", form.UniqueID, "ValBtn");

                Assert.Equal("%ItemCode%%MORDN%", form.DataSources.DBDataSources.Item("@DORBEFEN_OEET").GetValue("U_Template", 0).Trim());
                // Walks every open form by index and takes the last one of the validation type;
                // Last throws if Validate opened none.
                Gui.Form validation = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i))
                    .Last(f => f.TypeEx == "DORBEFEN_ExpDtValid");
                Assert.Equal("%ItemCode%%MORDN%", validation.DataSources.UserDataSources.Item("Formula").ValueEx);
            }
            finally
            {
                // Runs even when an assertion fails, so the connection from FreshDatabase.Make is
                // closed.
                company.Disconnect();
            }
        }
    }
}
