// The QC test, NCMR and complaint screens: two records whose lines hold the same code are added, then each is found
// and updated. Each record's number (a QC test's and an NCMR's is its DocEntry) is on its lines, on which 001's
// unique keys are built, so both updates are saved.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class QualityControlNumbersTests
    {
        /// <summary>
        /// The first loop adds two records. Each time it adds a row to the lines matrix through its
        /// right-click menu and menu 1292, puts code in row 1 and presses OK. The second loop finds
        /// each record by number in numberBox with menu 1281, where the first OK runs the search.
        /// It then sets remarksBox to Checked, and the second OK saves the update.
        /// </summary>
        static void AddTwoAndUpdateEach(string menu, string matrix, string column, string code, string numberBox, string remarksBox)
        {
            var user = new ClientUser();
            // Open returns the unique ID of the opened form, which every later action is addressed
            // to.
            string form = user.Open(menu);
            foreach (string number in new[] { "1", "2" })
            {
                user.Do("rclick", form, matrix);
                user.Do("menu", "1292");
                user.Do("cell", form, matrix, column, "1", code);
                user.Do("press", form, "1");
            }
            foreach (string number in new[] { "1", "2" })
            {
                user.Do("menu", "1281");
                user.Do("set", form, numberBox, number);
                user.Do("press", form, "1");
                user.Do("set", form, remarksBox, "Checked");
                user.Do("press", form, "1");
            }
        }

        [Fact]
        public void TwoQualityControlTestsWithTheSameDefectAreBothUpdated()
        {
            Company company = FreshDatabase.Make("sbo_test_qct_numbers", "QualityControl.QualityControlTest");
            AddTwoAndUpdateEach("DORBEFEN_OQCT", "QctDefMtx", "defCodCol", "D1", "SeriesTbx", "RmkTbx");
            // Each expected row is DocEntry, header test number, remarks, line test number and
            // defect code. "1 1 Checked 1 D1" shows that record 1 carries number 1 on its header
            // and its line and was saved as Checked.
            Assert.Equal("1 1 Checked 1 D1 | 2 2 Checked 2 D1", ClientUser.Rows(company, @"SELECT H.""DocEntry"", H.""U_QcTestNo"", H.""U_Remarks"", L.""U_QcTestNo"", L.""U_DefCode""
                FROM ""@DORBEFEN_OQCT"" H JOIN ""@DORBEFEN_QCT4"" L ON L.""DocEntry"" = H.""DocEntry"" ORDER BY H.""DocEntry"""));
            company.Disconnect();
        }

        [Fact]
        public void TwoNcmrsWithTheSameReasonAreBothUpdated()
        {
            Company company = FreshDatabase.Make("sbo_test_ncmr_numbers", "QualityControl.NcmrTransaction");
            AddTwoAndUpdateEach("DORBEFEN_ONTR", "NTrRsnMtx", "rsnCodCol", "RN1", "DocNumTbx", "RmkTbx");
            // The same columns for NCMRs: DocEntry, header NCMR number, remarks, line NCMR number
            // and reason code.
            Assert.Equal("1 1 Checked 1 RN1 | 2 2 Checked 2 RN1", ClientUser.Rows(company, @"SELECT H.""DocEntry"", H.""U_NcmrNo"", H.""U_Remarks"", L.""U_NcmrNo"", L.""U_NcmrRsnCode""
                FROM ""@DORBEFEN_ONTR"" H JOIN ""@DORBEFEN_NTR2"" L ON L.""DocEntry"" = H.""DocEntry"" ORDER BY H.""DocEntry"""));
            company.Disconnect();
        }

        [Fact]
        public void TwoComplaintsWithTheSameReasonAreBothUpdated()
        {
            Company company = FreshDatabase.Make("sbo_test_cpl_numbers", "QualityControl.Complaint");
            AddTwoAndUpdateEach("DORBEFEN_CPL", "cplRsnMtx", "RsnCodCol", "CR1", "SeriesTbx", "NotesTbx2");
            // No DocEntry is selected here, so each row starts with the header complaint number,
            // then the notes, the line complaint number and the reason code.
            Assert.Equal("1 Checked 1 CR1 | 2 Checked 2 CR1", ClientUser.Rows(company, @"SELECT H.""U_ComplaintNo"", H.""U_Notes"", L.""U_ComplaintNo"", L.""U_RsnCode""
                FROM ""@DORBEFEN_OCPL"" H JOIN ""@DORBEFEN_CPL1"" L ON L.""DocEntry"" = H.""DocEntry"" ORDER BY H.""DocEntry"""));
            company.Disconnect();
        }
    }
}
