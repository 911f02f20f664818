/*
 * Drives the validation screen without list commands: the formula and item code are written
 * straight into its user data sources, Validate is clicked, and the error and result sources are
 * read back.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The expiry date validation screen: its Validate button evaluates the template with the
    /// item typed in and shows the date it gives.
    /// </summary>
    public class ExpiryDateValidationScreenTests
    {
        [Fact]
        public void ValidateShowsTheDateTheTemplateGivesForTheItem()
        {
            // Uses ApiDatabase.Prepare rather than FreshDatabase.Make, so no Company is held or
            // disconnected afterwards.
            ApiDatabase.Prepare();
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ExpValidation").LoadForm();
            var sources = form.DataSources.UserDataSources;
            sources.Item("Formula").ValueEx = "ADD_DAYS(TO_DATE('20260101', 'YYYYMMDD'), LENGTH('%ItemCode%'))";
            sources.Item("ItemCode").ValueEx = "ABCDE";

            form.Items.Item("Validate").Click();

            Assert.Equal(string.Empty, sources.Item("SAPErr").ValueEx);
            // ABCDE has five characters, so LENGTH gives 5, and 20260101 plus five days is
            // 20260106.
            Assert.Equal("20260106", sources.Item("SAPRslt").ValueEx);
        }
    }
}
