// The supplier score card screen (menu DORBEFEN_SSC, form DORBEFEN_SupplierSC), opened behind the licence
// check on a database of its own: the supplier chosen in the partner list gets its scores from its goods
// receipt PO lines and goods returns, and a card saved for a supplier is found again by its code.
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

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// Four facts, each on a database seeded by Database and a form opened by Open. Open hands back
    /// the application and the reflected Run through out parameters so the facts can send commands.
    /// </summary>
    public class SupplierScoreCardScreenTests
    {
        static Company Database(string name)
        {
            // Seeds supplier S1 and sets every score weight to 11 except U_SSCOvQt at 12. It adds
            // an order dated 20 days ago with line A due today and line B due 10 days ago, a
            // receipt dated today whose two lines point at the order's lines through BaseEntry 1
            // and BaseLine 0 and 1, and one goods return today. Measured from the receipt date, A
            // arrives on time and B arrives 10 days late.
            Company company = FreshDatabase.Make(name, "SupplierScoreCard", "CylaLia.GarveLio.Database.Tables.SupplierScoreCard", "Configuration", "QualityControl.Complaint", "QualityControl.QualityControlTest");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                @"INSERT INTO ""OCRD"" (""CardCode"", ""CardName"", ""CardType"") VALUES ('S1', 'Steel Ltd', 'S');
                  UPDATE ""@DORBEFEN_CONFIG"" SET ""U_SSCCmpl"" = 11, ""U_SSCFQCT"" = 11, ""U_SSCRet"" = 11, ""U_SSCOnTime"" = 11, ""U_SSCEarly"" = 11, ""U_SSCLate"" = 11,
                    ""U_SSCEqQt"" = 11, ""U_SSCUdQt"" = 11, ""U_SSCOvQt"" = 12;
                  INSERT INTO ""OPOR"" (""DocEntry"", ""DocNum"", ""CardCode"", ""DocDate"") VALUES (1, 1, 'S1', CURRENT_DATE - 20);
                  INSERT INTO ""POR1"" (""DocEntry"", ""LineNum"", ""ItemCode"", ""Quantity"", ""ShipDate"") VALUES (1, 0, 'A', 10, CURRENT_DATE), (1, 1, 'B', 10, CURRENT_DATE - 10);
                  INSERT INTO ""OPDN"" (""DocEntry"", ""DocNum"", ""CardCode"", ""DocDate"") VALUES (1, 1, 'S1', CURRENT_DATE);
                  INSERT INTO ""PDN1"" (""DocEntry"", ""LineNum"", ""ItemCode"", ""Quantity"", ""BaseType"", ""BaseEntry"", ""BaseLine"") VALUES (1, 0, 'A', 10, 22, 1, 0), (1, 1, 'B', 10, 22, 1, 1);
                  INSERT INTO ""ORPD"" (""DocEntry"", ""DocNum"", ""CardCode"", ""DocDate"") VALUES (1, 1, 'S1', CURRENT_DATE)");
            return company;
        }

        static Gui.Form Open(out Gui.Application application, out MethodInfo run)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is the static non-public SAPbouiCOM.Commands.Run, invoked with the application,
            // a verb and an argument list that starts with the form's UniqueID.
            run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            return FormDispatcher.Dispatch("DORBEFEN_SSC").LoadForm();
        }

        [Fact]
        public void TheChosenSuppliersReceiptsAndReturnsAreScored()
        {
            Company company = Database("sbo_test_inventory_scores");
            try
            {
                Gui.Form form = Open(out Gui.Application application, out MethodInfo run);
                // Choosing S1 in bpcEdt fills the SSCdtDT table without any press of item 1.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bpcEdt", "S1" } });

                Gui.DataTable details = form.DataSources.DataTables.Item("SSCdtDT");
                Assert.Equal(1.0, (double)details.GetValue(1, 3));   // goods returns, month to date
                Assert.Equal(1.0, (double)details.GetValue(1, 5));   // on time
                Assert.Equal(1.0, (double)details.GetValue(1, 7));   // late
                // With line B the one late line of two, the late weight of 11 gives 11 × 1 / 2 =
                // 5.5.
                Assert.Equal(5.5, (double)details.GetValue(2, 7));   // 11 % of one receipt line in two
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ACardSavedForASupplierIsFoundAgainByItsCode()
        {
            Company company = Database("sbo_test_inventory_save2");
            try
            {
                Gui.Form form = Open(out Gui.Application application, out MethodInfo run);
                application.ActivateMenuItem("1282");
                // Before saving, the supplier is chosen and latEdt is set to 15, which is stored
                // as U_NoOfDaysLate.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bpcEdt", "S1" } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "latEdt", "15" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                var saved = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                saved.DoQuery("SELECT \"U_NoOfDaysLate\" FROM \"@DORBEFEN_OSSC\" WHERE \"U_BpCode\" = 'S1'");
                // Exactly one card row for S1 must exist after the add.
                Assert.Equal(1, saved.RecordCount);

                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("bpcEdt").Specific).Value = "S1";
                form.Items.Item("1").Click();

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("15", form.DataSources.DBDataSources.Item("@DORBEFEN_OSSC").GetValue("U_NoOfDaysLate", 0).Trim());
                // With 15 days allowed, line B at 10 days late also counts as on time, so the
                // on-time count rises from 1 to 2.
                Assert.Equal(2.0, (double)form.DataSources.DataTables.Item("SSCdtDT").GetValue(1, 5)); // within 15 days both receipts are on time
            }
            finally
            {
                company.Disconnect();
            }
        }
        [Fact]
        public void ASupplierPickedInFindModeFindsItsCard()
        {
            Company company = Database("sbo_test_inventory_sscfind");
            try
            {
                Gui.Form form = Open(out Gui.Application application, out MethodInfo run);
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bpcEdt", "S1" } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "latEdt", "15" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                application.ActivateMenuItem("1281");
                // A choose in find mode must leave S1 in place so that clicking item 1 finds the
                // saved card.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bpcEdt", "S1" } });
                form.Items.Item("1").Click();

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("15", form.DataSources.DBDataSources.Item("@DORBEFEN_OSSC").GetValue("U_NoOfDaysLate", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
        [Fact]
        public void DeleteRemovesTheSelectedAttachment()
        {
            Company company = Database("sbo_test_inventory_sscatt");
            try
            {
                Gui.Form form = Open(out Gui.Application application, out MethodInfo run);
                Gui.DBDataSource attachments = form.DataSources.DBDataSources.Item("@DORBEFEN_SSC1");
                // The attachment source is cleared first, so the two inserted rows are its only
                // rows.
                attachments.Clear();
                foreach (string file in new[] { "a.pdf", "b.pdf" })
                {
                    // Each row is inserted at the current end and then filled at Size - 1. With
                    // a.pdf, Size goes from 0 to 1 and row 0 is filled; with b.pdf, row 1 is
                    // filled.
                    attachments.InsertRecord(attachments.Size);
                    attachments.SetValue("U_Path", attachments.Size - 1, "/docs");
                    attachments.SetValue("U_FileName", attachments.Size - 1, file);
                }
                var matrix = (Gui.Matrix)form.Items.Item("SSCAttMtx").Specific;
                matrix.LoadFromDataSource();
                // Pressing tab_3 comes before the row selection and the delete.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "tab_3" } });
                // Matrix rows count from 1, so row 1 is a.pdf, the first data source row.
                matrix.SelectRow(1, true, false);
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "attDelBtn" } });

                // Deleting leaves one matrix row, and b.pdf moves to data source row 0.
                Assert.Equal(1, matrix.RowCount);
                Assert.Equal("b.pdf", attachments.GetValue("U_FileName", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
