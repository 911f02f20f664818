// The QC test screen's combo handler (QualityControlTestEventHandler.ComboSelect): a status picked unlocks that
// status's date alone and stamps it with the company date; a line's pass/fail picked sets the test's own
// status from its lines (API QualityControlTest2.SetQCTestsStatus).
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Every UI step here goes through a non-public static Run method of the SAPbouiCOM.Commands
    /// type, found by reflection in the same assembly as Gui.Application; it takes the application,
    /// a verb and a list of string arguments.
    /// </summary>
    public class QualityControlTestComboTests
    {
        /// <summary>
        /// The first test changes the status combo on a form opened through the registered
        /// handlers, then checks which date boxes are unlocked and which date was written.
        /// </summary>
        [Fact]
        public void AStartedStatusUnlocksAndStampsItsDateAlone()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_qcst", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before both register calls and before the form is
            // dispatched, so the combo change below reaches the handler under test.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();

            // The "set" verb takes the form's UniqueID, the item "StatusCmb" and the value "ST",
            // and fires the combo's select handling.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "StatusCmb", "ST" } });

            // Only the start date box may be editable after ST; the created and closed date boxes
            // must stay locked.
            Assert.True(form.Items.Item("StrDatTbx").Enabled);
            Assert.False(form.Items.Item("CrdDatTbx").Enabled);
            Assert.False(form.Items.Item("CldDatTbx").Enabled);
            // U_Start is read at row 0 and trimmed, and must equal the company date formatted as
            // yyyyMMdd, so the time of day plays no part.
            Assert.Equal(ConnectionHolder.GetCompanyDateTime().ToString("yyyyMMdd"),
                form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT").GetValue("U_Start", 0).Trim());
        }

        /// <summary>
        /// The second test uses the API document alone, with no form, and calls SetQCTestsStatus
        /// after each change to the lines.
        /// </summary>
        [Fact]
        public void AFailedLineFailsTheTestAndAllPassedLinesPassIt()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_qcpf", "QualityControl.QualityControlTest");
            IQualityControlTest2 test = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
            test.U_TestStatus = "TD";
            // Two result lines are added in order, first "P" and then "T", so one line is still
            // "T" when the status is first set.
            foreach (string passFail in new[] { "P", "T" })
            {
                test.TestResults.Add();
                test.TestResults.U_PassFail = passFail;
            }
            test.SetQCTestsStatus();
            Assert.Equal("TD", test.U_TestStatus);

            test.TestResults.SetCurrentLine(1);
            test.TestResults.U_PassFail = "P";
            test.SetQCTestsStatus();
            Assert.Equal("PS", test.U_TestStatus);

            // An item property line marked "F" turns the status to FL even though every result
            // line is "P", so property lines count as well and a failure outweighs the passes.
            test.ItemProperties.Add();
            test.ItemProperties.U_PassFail = "F";
            test.SetQCTestsStatus();
            Assert.Equal("FL", test.U_TestStatus);
        }
    }
}
