// The QC test screen (menu DORBEFEN_OQCT): a change of the form's status (here to add mode) clears the
// helper sources its item handler keeps (contained quantity, test codes, complaint, inspection, NCMR and
// transaction numbers), so nothing picked for the record shown before carries over.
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
    public class QualityControlTestStatusChangeTests
    {
        [Fact]
        public void AddModeClearsTheHelperSources()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_qct2", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            string[] sources = { "UsdCntDs", "TPrlTCDs", "CmplNoDs", "CmplDnoDs", "InspTCDs", "NInsTCDs", "NcDNumDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs" };
            foreach (string uid in sources)
                form.DataSources.UserDataSources.Item(uid).ValueEx = "12";
            application.ActivateMenuItem("1282");

            foreach (string uid in sources)
                Assert.Equal("", form.DataSources.UserDataSources.Item(uid).ValueEx);
        }
    }
}
