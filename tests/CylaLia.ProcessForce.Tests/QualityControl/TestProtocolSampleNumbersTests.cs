// The test protocol screen's frequency numbers: the acceptance and rejection numbers always add up to
// the number of samples; a new sample count takes all samples as accepted, and an edited acceptance or
// rejection number sets the other one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class TestProtocolSampleNumbersTests
    {
        [Fact]
        public void AcceptanceAndRejectionNumbersMakeUpTheSamples()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tclsmp", "QualityControl.TestProtocol");
            // The first eight hex digits of a GUID, which make the form uid unique per run.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCL" + id + "\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCL" + id);
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCL");

                // What the user types ("set <form> <item> <value>").
                Action<string, string> type = (item, value) => typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, item, value } });

                // Trace: 10 samples give accepted 10 and rejected 0.
                type("frqNoSTbx", "10");
                Assert.Equal("10", header.GetValue("U_FrqAcceptanceNumber", 0).Trim());
                Assert.Equal("0", header.GetValue("U_FrqRejectionNumber", 0).Trim());

                // With 10 samples, 7 accepted gives 10 - 7 = 3 rejected.
                type("frqAcNoTbx", "7");
                Assert.Equal("3", header.GetValue("U_FrqRejectionNumber", 0).Trim());

                // With 10 samples, 4 rejected gives 10 - 4 = 6 accepted.
                type("frqReNoTbx", "4");
                Assert.Equal("6", header.GetValue("U_FrqAcceptanceNumber", 0).Trim());
                // Editing the acceptance or rejection number never changes the number of samples.
                Assert.Equal("10", header.GetValue("U_FrqNumberOfSamples", 0).Trim());
            }
            finally
            {
                // Disconnects on every outcome.
                company.Disconnect();
            }
        }
    }
}
