// The complaint screen's transaction and attachments tabs: the source document's list offers the documents of
// the transaction type with the partner and item, the batch and serial lists the numbers that document moved
// (a serial's link arrow opens its details), a sales return's link arrow opens the return and another item
// drops the source document, a batch line's right click opens its traceability (the last line too), the
// attachments' Delete button drops the selected line, and the right click's "create QC test" lists the item's
// test protocols for complaints and opens a new test of the one picked.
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
    public class ComplaintTransactionTests
    {
        /// <summary>
        /// Commands.Run is static and non-public, so it is found once by reflection and shared by
        /// every test in the class.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        /// <summary>
        /// Set by Open and read by Run and each test's finally block, so every test calls Open
        /// before anything else.
        /// </summary>
        Gui.Application application;
        Company company;

        /// <summary>A fresh database with the given rows, then a new complaint screen (behind the licence check) with the header values.</summary>
        Gui.Form Open(string database, string rows, params string[] header)
        {
            // Besides the complaint, the QC test and test protocol objects are installed, which
            // the create-QC-test case opens and lists.
            company = FreshDatabase.Make(database, "QualityControl.Complaint", "QualityControl.QualityControlTest", "QualityControl.TestProtocol");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
            // The header arguments must come in name/value pairs: "U_BpCode", "C1", "U_ItemCode",
            // "CP-1" sets two fields on row 0 of the complaint header.
            for (int i = 0; i < header.Length; i += 2)
                form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").SetValue(header[i], 0, header[i + 1]);
            return form;
        }

        /// <summary>
        /// Wraps the reflected call, turning the words into the list Run takes, so a test writes
        /// Run("press", form, item).
        /// </summary>
        void Run(string verb, params string[] words) => run.Invoke(null, new object[] { application, verb, words.ToList() });

        [Fact]
        public void TheDocumentListOffersTheTypesDocumentsOfThePartnerAndItem()
        {
            // Orders 31 (DocNum 131) and 32 (DocNum 132) both belong to C1, but only 31 has a CP-1
            // line; the complaint asks for C1, CP-1 and type SS.
            Gui.Form form = Open("sbo_test_qualitycontrol_docno",
                "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (31, 131, 'C1'), (32, 132, 'C1'); " +
                "INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\") VALUES (31, 0, 'CP-1'), (32, 0, 'OTHER')",
                "U_BpCode", "C1", "U_ItemCode", "CP-1", "U_TransType", "SS");
            try
            {
                Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                // Choosing 32 leaves U_DocNo empty because that order has no line for CP-1.
                Run("choose", form.UniqueID, "DocNoTbx", "32");
                Assert.Equal("", complaint.GetValue("U_DocNo", 0).Trim());
                Run("choose", form.UniqueID, "DocNoTbx", "31");
                // The header keeps the DocEntry 31, while DocNumDs shows the DocNum 131 the user
                // sees.
                Assert.Equal("31", complaint.GetValue("U_DocNo", 0).Trim());
                Assert.Equal("131", form.DataSources.UserDataSources.Item("DocNumDs").Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheBatchAndSerialListsOfferWhatTheSourceDocumentMoved()
        {
            // CP-B is batch managed and CP-S serial managed; the log rows for document 41 of type
            // 20 move CP-B system numbers 1 and 2 and CP-S number 5, while batch B-003 and serial
            // S-6 exist without being moved.
            Gui.Form form = Open("sbo_test_qualitycontrol_bnsn",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ManBtchNum\", \"ManSerNum\") VALUES ('CP-B', 'Y', 'N'), ('CP-S', 'N', 'Y'); " +
                "INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocType\") VALUES (1, 'CP-B', 41, 20), (2, 'CP-S', 41, 20); " +
                "INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\") VALUES (1, 'CP-B', 1), (1, 'CP-B', 2), (2, 'CP-S', 5); " +
                "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (10, 'CP-B', 1, 'B-001'), (11, 'CP-B', 2, 'B-002'), (12, 'CP-B', 3, 'B-003'); " +
                "INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (20, 'CP-S', 5, 'S-5'), (21, 'CP-S', 6, 'S-6'); " +
                "INSERT INTO \"OSRI\" (\"ItemCode\", \"SysSerial\", \"IntrSerial\") VALUES ('CP-S', 5, 'S-5'), ('CP-S', 6, 'S-6')",
                "U_ItemCode", "CP-B", "U_DocNo", "41", "U_TransType", "PG");
            try
            {
                Gui.DBDataSource batches = form.DataSources.DBDataSources.Item("@DORBEFEN_CPL2");
                // An empty line is added and loaded into the matrix so that row 1 exists for the
                // choose command.
                batches.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("cplBnMtx").Specific).LoadFromDataSource();
                // Batch 12 is B-003, which document 41 did not move, so it is refused; 11 is B-002
                // and is taken.
                Run("choose", form.UniqueID, "cplBnMtx", "batchCol", "1", "12");
                Assert.Equal("", batches.GetValue("U_Batch", 0).Trim());
                Run("choose", form.UniqueID, "cplBnMtx", "batchCol", "1", "11");
                Assert.Equal("B-002", batches.GetValue("U_Batch", 0).Trim());

                // The item becomes CP-S before the serial matrix is used, so its list draws on the
                // serial-managed item.
                form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").SetValue("U_ItemCode", 0, "CP-S");
                Gui.DBDataSource serials = form.DataSources.DBDataSources.Item("@DORBEFEN_CPL3");
                serials.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("cplSnMtx").Specific).LoadFromDataSource();
                Run("choose", form.UniqueID, "cplSnMtx", "sysNumCol", "1", "6");
                // A refused serial leaves U_SysNumber at "0", not an empty string.
                Assert.Equal("0", serials.GetValue("U_SysNumber", 0).Trim());
                Run("choose", form.UniqueID, "cplSnMtx", "sysNumCol", "1", "5");
                Assert.Equal("5", serials.GetValue("U_SysNumber", 0).Trim());
                // The serial's link arrow opens the client's serial number details screen.
                Run("link", form.UniqueID, "cplSnMtx", "sysNumCol", "1");
                Assert.Equal("65051", application.Forms.ActiveForm.TypeEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ASalesReturnsLinkOpensTheReturnAndAnotherItemDropsTheDocument()
        {
            // One ORDN document (DocEntry 1) for C1 and a second item CP-2 are added; the header
            // starts with CP-1, type SR and document 1.
            Gui.Form form = Open("sbo_test_qualitycontrol_srdoc",
                "INSERT INTO \"ORDN\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (1, 1, 'C1'); INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('CP-2')",
                "U_BpCode", "C1", "U_ItemCode", "CP-1", "U_TransType", "SR", "U_DocNo", "1");
            try
            {
                // With U_DocNo 1 and type SR, the link makes a form of type 180 active.
                form.Items.Item("DocNoLnk").Click();
                Assert.Equal("180", application.Forms.ActiveForm.TypeEx);
                // Choosing CP-2 clears U_DocNo, since the document was chosen for CP-1.
                Run("choose", form.UniqueID, "ItmCodTbx", "CP-2");
                Assert.Equal("", form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").GetValue("U_DocNo", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheLastBatchLinesTraceabilityOpens()
        {
            Gui.Form form = Open("sbo_test_qualitycontrol_bttr", "SELECT 1", "U_ItemCode", "CP-B");
            try
            {
                Gui.DBDataSource batches = form.DataSources.DBDataSources.Item("@DORBEFEN_CPL2");
                // A single line, so the batch line right-clicked is also the last one.
                batches.InsertRecord(0);
                batches.SetValue("U_Batch", 0, "B-001");
                ((Gui.Matrix)form.Items.Item("cplBnMtx").Specific).LoadFromDataSource();
                // The handler activates Cmpl_BtTr during the before-action of the right click, as
                // a user picking the entry while the menu is up; bubble stays true so the click
                // carries on.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        Run("menu", "Cmpl_BtTr", form.UniqueID);
                };
                Run("rclick", form.UniqueID, "cplBnMtx", "batchCol", "1");
                Assert.Equal("DORBEFEN_BTCr", application.Forms.ActiveForm.TypeEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheAttachmentsDeleteButtonDropsTheSelectedLine()
        {
            Gui.Form form = Open("sbo_test_qualitycontrol_att", "SELECT 1");
            try
            {
                Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_CPL4");
                // Each file is appended at the end, so after InsertRecord the new line's index is
                // Size - 1: a.pdf at 0, b.pdf at 1, c.pdf at 2.
                foreach (string file in new[] { "a.pdf", "b.pdf", "c.pdf" })
                {
                    attachments.InsertRecord(attachments.Size);
                    attachments.SetValue("U_Path", attachments.Size - 1, "/docs");
                    attachments.SetValue("U_FileName", attachments.Size - 1, file);
                    attachments.SetValue("U_FullPath", attachments.Size - 1, "/docs/" + file);
                }
                var matrix = (Gui.Matrix)form.Items.Item("cplAttMtx").Specific;
                matrix.LoadFromDataSource();
                // Matrix row 2 is b.pdf, so matrix rows count from 1 here; Delete must remove it
                // from both the data source and the matrix.
                matrix.SelectRow(2, true, false);
                form.Items.Item("attDelBtn").Click();
                Assert.Equal("a.pdf c.pdf", string.Join(" ", Enumerable.Range(0, attachments.Size).Select(r => attachments.GetValue("U_FileName", r).Trim())));
                Assert.Equal(2, matrix.RowCount);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheRightClicksCreateQCTestOpensANewTestOfTheProtocolPicked()
        {
            // Three protocols exist for CP-Q, but only TP1 and TP2 have U_TrsCpl 'Y', so TP3 must
            // stay off the list; the header carries the values the new test should receive.
            Gui.Form form = Open("sbo_test_qualitycontrol_qct",
                "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_ItemCode\", \"U_TrsCpl\") VALUES ('1', '1', 'TP1', 'CP-Q', 'Y'), ('2', '2', 'TP2', 'CP-Q', 'Y'), ('3', '3', 'TP3', 'CP-Q', 'N')",
                "U_Status", "ST", "U_ItemCode", "CP-Q", "U_RevCode", "R1", "U_TransType", "MO", "U_DocNo", "77", "U_ComplaintNo", "4");
            try
            {
                // OK mode is set before the right click, since the entry is offered on a shown
                // complaint.
                form.Mode = Gui.BoFormMode.fm_OK_MODE;
                // The user picks the entry while the context menu is up.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    // Only the before-action on this complaint picks the entry, with bubble left
                    // true so the right click goes on.
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        Run("menu", "DORBEFEN_CPL_CreateQCTest", form.UniqueID);
                };
                Run("rclick", form.UniqueID, "CplNoTbx");
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Gui.DataTable listed = selector.DataSources.DataTables.Item("dataTable");
                // TP3 is missing because its U_TrsCpl is 'N'; TP1 and TP2 keep the order they were
                // inserted in.
                Assert.Equal("TP1 TP2", string.Join(" ", Enumerable.Range(0, listed.Rows.Count).Select(r => listed.GetValue("U_TestPrclCode", r))));
                // Grid row 1 is the second protocol listed, TP2.
                Run("press", selector.UniqueID, "grid", "1");
                Run("press", selector.UniqueID, "selectBtn");

                Gui.Form test = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_QCTest", test.TypeEx);
                Gui.DBDataSource header = test.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                // The new test's header takes protocol TP2, type MO, revision R1, complaint number
                // 4, and the complaint's document 77 in U_MnfOrder.
                Assert.Equal("TP2 MO R1 4 77", string.Join(" ", new[] { "U_TestProtocolNo", "U_TransType", "U_RevCode", "U_ComplaintNo", "U_MnfOrder" }.Select(f => header.GetValue(f, 0).Trim())));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
