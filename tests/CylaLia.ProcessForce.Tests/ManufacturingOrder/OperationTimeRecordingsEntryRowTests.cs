using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The operation time recording screen (menu DORBEFEN_86): an order's only operation line, picked into the row the user adds, is
    /// saved without the empty entry row the pick leaves after it, and the recording found again is copied to an
    /// adjustment (Copy To) that is added there. After its Add the screen shows a new, empty record. A line's distribution
    /// rule picked from the line on the found recording is saved in the line.
    /// </summary>
    public class OperationTimeRecordingsEntryRowTests
    {
        private static Company Order(string database)
        {
            Company company = FreshDatabase.Make(database, "OperationTimeRecordings", "OperationTimeRecordingsAdjustment", "ManufacturingOrder", "Operations", "Resources");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 17, 'FG'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (7, 1, 1, 1, 'PACK', 10); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RunTime\", \"U_RunTotal\", \"U_NrOfResources\", \"U_Qty\", " +
                "\"U_RunStartDate\", \"U_RunStartTime\", \"U_RunEndDate\", \"U_RunEndTime\") VALUES (7, 1, 2, 1, 'PACK', 'MILL', 2, 7200, 2, 5, '2026-12-14', 800, '2026-12-14', 1000)");
            return company;
        }

        /// <summary>The order's operation line picked into a new recording, which is added.</summary>
        private static string Added(ClientUser user)
        {
            string form = user.Open("DORBEFEN_86");
            user.Do("set", form, "porDatBox", "20261216");
            user.Do("rclick", form, "lines");
            user.Do("menu", "1292");
            user.Do("choose", form, "lines", "bdcol", "1", "x");
            user.Do("press", form, "1");
            return form;
        }

        [Fact]
        public void ARecordingIsSavedWithoutItsEmptyEntryRowAndCopiedToAnAdjustment()
        {
            Company company = Order("sbo_test_manufacturingorder_entryrow");
            var user = new ClientUser();
            string form = Added(user);
            Assert.Equal("PACK MILL 2", ClientUser.Rows(company, "SELECT \"U_OprCode\", \"U_RscCode\", \"U_NrOfResources\" FROM \"@DORBEFEN_OTR1\""));

            user.Do("menu", "1281");
            user.Do("set", form, "porDNmBox", "1");
            user.Do("press", form, "1");
            user.Do("set", form, "CpyTo", "TOADT");
            user.Do("press", user.Form("DORBEFEN_OperTRecAdj").UniqueID, "1");
            Assert.Equal("PACK MILL 2", ClientUser.Rows(company, "SELECT \"U_OprCode\", \"U_RscCode\", \"U_NrOfResources\" FROM \"@DORBEFEN_ATR1\""));
        }

        [Fact]
        public void AfterItsAddTheScreenShowsANewRecordAndASecondOkAddsNoLineAgain()
        {
            Company company = Order("sbo_test_manufacturingorder_addnew");
            var user = new ClientUser();
            string form = Added(user);
            Assert.Equal(0, ((SAPbouiCOM.Matrix)user.Form("DORBEFEN_OperTimeRec").Items.Item("lines").Specific).RowCount);

            user.Do("press", form, "1");

            Assert.Equal("1", ClientUser.Rows(company, "SELECT COUNT(*) FROM \"@DORBEFEN_OTR1\""));
        }

        [Fact]
        public void TheRulePickedFromALineIsSavedInTheLine()
        {
            Company company = Order("sbo_test_manufacturingorder_otrrule");
            ClientUser.Rows(company, "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            var user = new ClientUser();
            string form = Added(user);
            user.Do("menu", "1281");
            user.Do("set", form, "porDNmBox", "1");
            user.Do("press", form, "1");

            user.Do("choose", form, "lines", "OcrCodeDS", "1", "CC1");
            string selection = user.Form("DORBEFEN_DistrRule").UniqueID;
            user.Do("choose", selection, "3", "Col02", "1", "CC1");
            user.Do("press", selection, "1");
            user.Do("press", form, "1");

            Assert.Equal("CC1", ClientUser.Rows(company, "SELECT \"U_OcrCode\" FROM \"@DORBEFEN_OTR1\""));
        }
    }
}
