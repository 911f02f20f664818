// The QC test screen (menu DORBEFEN_OQCT): a test protocol typed on a new test gives it the first status,
// test status, inventory move and transaction type (QualityControlTestEventHandler.ItemEvents); a protocol picked in
// its list does the same and points the transaction document box at the goods receipt POs of that type
// (QualityControlTestEventHandler.ChooseFromList).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Two tests of the QC test screen: one types protocol P1, the other seeds P1 and picks it from
    /// its list.
    /// </summary>
    public class QualityControlTestProtocolDefaultsTests
    {
        /// <summary>
        /// Connects to the UI application and registers the event handlers;
        /// ConnectionHolder.Application is set before the UI assembly is loaded and registered.
        /// </summary>
        static Gui.Application Start()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        /// <summary>
        /// Invokes the non-public static Commands.Run in the assembly holding Gui.Application,
        /// gathering the arguments into the list it takes.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void ATypedProtocolGivesTheNewTestItsDefaults()
        {
            // Made with the QC test module only, and this test seeds no protocol P1, so the
            // defaults asserted below arrive without a protocol row inserted here.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qctdef", "QualityControl.QualityControlTest");
            try
            {
                Gui.Application application = Start();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                // set types P1 into the protocol box rather than picking it from the list.
                Run(application, "set", form.UniqueID, "TstPrNTbx", "P1");

                Gui.DBDataSource test = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                Assert.Equal("P1", test.GetValue("U_TestProtocolNo", 0).Trim());
                // All four defaults are read from the test's data source, not from the form's
                // items.
                Assert.Equal("CR", test.GetValue("U_Status", 0).Trim());
                Assert.Equal("TD", test.GetValue("U_TestStatus", 0).Trim());
                Assert.Equal("PS", test.GetValue("U_InvMove", 0).Trim());
                Assert.Equal("PG", test.GetValue("U_TransType", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void APickedProtocolSetsTheTransactionDocumentList()
        {
            // The protocol module is added here so P1 can be stored in @DORBEFEN_OTCL and offered
            // by the list.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qctcfl", "QualityControl.QualityControlTest", "QualityControl.TestProtocol");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\") VALUES ('P1', 'P1', 'P1')");
                Gui.Application application = Start();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                // choose picks P1 through the list, the path that also switches the transaction
                // document list.
                Run(application, "choose", form.UniqueID, "TstPrNTbx", "P1");

                Gui.DBDataSource test = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                Assert.Equal("P1", test.GetValue("U_TestProtocolNo", 0).Trim());
                Assert.Equal("PS", test.GetValue("U_InvMove", 0).Trim());
                Assert.Equal("PG", test.GetValue("U_TransType", 0).Trim());
                // With transaction type PG, the transaction document box's list is expected to be
                // CFL_GoodsReceiptPO.
                Assert.Equal("CFL_GoodsReceiptPO", ((Gui.EditText)form.Items.Item("MnfDcNTbx").Specific).ChooseFromListUID);
            }
            finally
            {
                // Disconnects in finally so the connection closes even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
