// The QC tests creation wizard (DORBEFEN_QCTestWiz) makes the tests of a goods receipt PO's item whose test
// protocol tests that transaction; a goods receipt PO's add (the client's data event) gives its batches their
// additional batch details and makes the tests of the protocols that create them automatically. A test made takes its
// DocEntry as its number, and its batch lines the test's.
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
    public class QualityControlTestsCreationTests
    {
        /// <summary>
        /// Connects to the client, hands the application to ConnectionHolder, loads the UI assembly
        /// and registers its events; this has to come before any form is loaded or event is raised,
        /// or no handler reacts.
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
        /// Calls the non-public SAPbouiCOM.Commands.Run by reflection with a command word and its
        /// arguments, acting as a user on a form.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        // A goods receipt PO (5) of vendor V1 dated today receiving batch B1 of item I1; protocol P1 tests I1's goods receipt POs.
        static Company Database(string name, string autoCreate)
        {
            // autoCreate is written into the protocol's U_FrqAutoCreate: the wizard test passes
            // "N" and the receipt add test passes "Y", which the add needs in order to make tests
            // itself.
            Company company = FreshDatabase.Make(name, "QualityControl.QualityControlTest", "QualityControl.TestProtocol", "AdditionalBatchDetails");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('I1', 'Item 1'); "
                + "INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\", \"CardCode\", \"DocDate\") VALUES (5, 5, 'V1', CURRENT_DATE); "
                + "INSERT INTO \"PDN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"WhsCode\") VALUES (5, 0, 'I1', 10, '01'); "
                + "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'I1', 1, 'B1'); "
                + "INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocLine\", \"DocType\") VALUES (1, 'I1', 5, 0, 20); "
                + "INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\") VALUES (1, 'I1', 1, 10); "
                + "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_ItemCode\", \"U_TrsPurGdsRcptPo\", \"U_FrqAutoCreate\") VALUES ('P1', 'P1', 'P1', 'I1', 'Y', '" + autoCreate + "')");
            return company;
        }

        static string Tests(Company company)
        {
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The left join keeps a test that has no batch lines, and concat_ws skips nulls; the
            // fields come in order protocol, item, transaction type, order, partner, status, test
            // number, batch and the line's test number, and several tests are joined with ", ".
            rs.DoQuery("SELECT string_agg(concat_ws(' ', T0.\"U_TestProtocolNo\", T0.\"U_ItemCode\", T0.\"U_TransType\", T0.\"U_MnfOrder\", T0.\"U_BpCode\", T0.\"U_Status\", T0.\"U_QcTestNo\", T1.\"U_Batch\", T1.\"U_QcTestNo\"), ', ') "
                + "FROM \"@DORBEFEN_OQCT\" T0 LEFT JOIN \"@DORBEFEN_QCT2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\"");
            return System.Convert.ToString(rs.Fields.Item(0).Value);
        }

        [Fact]
        public void TheWizardCreatesTheTestsOfAGoodsReceiptPo()
        {
            Company company = Database("sbo_test_qualitycontrol_wizard", "N");
            try
            {
                Gui.Application application = Start();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCTestWiz").LoadForm();
                // The first NextBtn loads the candidate receipts into docWQTDT, and row 0 must be
                // receipt 5.
                Run(application, "press", form.UniqueID, "NextBtn");
                Assert.Equal(5, (int)form.DataSources.DataTables.Item("docWQTDT").GetValue("DocEntry", 0));
                // The second NextBtn creates the tests of the selected receipt.
                Run(application, "press", form.UniqueID, "NextBtn");

                // In "P1 I1 PG 5 V1 CR 1 B1 1", the test number 1 and the batch line's number 1
                // match.
                Assert.Equal("P1 I1 PG 5 V1 CR 1 B1 1", Tests(company));
                form.Close();
            }
            finally
            {
                // Disconnecting in finally releases the company even when an assertion fails.
                company.Disconnect();
            }
        }

        [Fact]
        public void AGoodsReceiptPoAddGivesItsBatchDetailsAndTests()
        {
            Company company = Database("sbo_test_qualitycontrol_grpoadd", "Y");
            try
            {
                Gui.Application application = Start();
                // Each dictionary entry is set on BusinessObjectInfo by reflection, describing a
                // successful after-action data add on form 143 for object type 20, with DocEntry 5
                // in the key XML.
                var info = new Gui.BusinessObjectInfo();
                foreach (var value in new Dictionary<string, object>
                {
                    { "FormUID", "GRPO1" }, { "FormTypeEx", "143" }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_ADD }, { "BeforeAction", false }, { "ActionSuccess", true },
                    { "Type", "20" }, { "ObjectKey", "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><DocumentParams><DocEntry>5</DocEntry></DocumentParams>" },
                })
                    typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
                // RaiseFormDataEvent is non-public, so it is invoked by reflection; the registered
                // handlers then receive the event as if it came from the client.
                typeof(Gui.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { info });

                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("SELECT concat_ws(' ', \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\") FROM \"@DORBEFEN_OABT\"");
                // The batch details row holds item I1, system number 1 and batch B1 from the
                // receipt's batch log.
                Assert.Equal("I1 1 B1", System.Convert.ToString(rs.Fields.Item(0).Value));
                // The add yields the same test and batch line that the wizard makes.
                Assert.Equal("P1 I1 PG 5 V1 CR 1 B1 1", Tests(company));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
