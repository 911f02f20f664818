// The client's serial and batch numbers screens of a document's lines, opened on its Add: a goods receipt (721) saves
// the numbers typed on 21 and 41 with the document; a goods issue (720) takes the numbers in stock that the add-on's
// Auto Select All picks on 25 and 42. The inventory transaction log (OITL/ITL1) holds each line's numbers.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Database seeds accounts 1400 and 5000, sets them on every item group (the UPDATE has no
    /// WHERE), adds warehouse 01, a serial-managed SER1 and a batch-managed BAT1. Add types a SER1
    /// line and a BAT1 line, using the counts it is given as the quantities in column 9, then adds
    /// the document. The tests then answer the numbers screens in the order they open, serials
    /// before batches. Finally they read the inventory transaction log through the Log query,
    /// completed with the document type and an ordering.
    /// </summary>
    public class DocumentNumbersScreensTests
    {
        static Company Database(string name)
        {
            var company = FreshDatabase.Make(name, "ItemDetails", "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The statements run one after another on one recordset, so the accounts exist before
            // the item groups point at them.
            foreach (string sql in new[]
            {
                "INSERT INTO \"OACT\" (\"AcctCode\") VALUES ('1400'), ('5000')",
                "UPDATE \"OITB\" SET \"BalInvntAc\" = '1400', \"ExpensesAc\" = '5000'",
                "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ManSerNum\", \"ManBtchNum\") VALUES ('SER1', 'Y', 'N'), ('BAT1', 'N', 'Y')",
            })
                rs.DoQuery(sql);
            return company;
        }

        /// <summary>A document of the menu entry with a line of SER1 and one of BAT1, added: its first numbers screen opens.</summary>
        static ClientUser Add(string menu, string type, string serials, string batches)
        {
            var user = new ClientUser();
            user.Do("menu", menu);
            foreach (var line in new[] { new[] { "1", "SER1", serials }, new[] { "2", "BAT1", batches } })
            {
                // The second line's right click carries two extra arguments, 1 and 1; the first is
                // made on the matrix alone.
                user.Do(line[0] == "1" ? new[] { "rclick", type, "13" } : new[] { "rclick", type, "13", "1", "1" });
                user.Do("menu", "1292");
                user.Do("cell", type, "13", "1", line[0], line[1]);
                // The count becomes the line's quantity: Add("3078", "721", "2", "5") gives SER1 a
                // quantity of 2 and BAT1 a quantity of 5.
                user.Do("cell", type, "13", "9", line[0], line[2]);
                user.Do("cell", type, "13", "15", line[0], "01");
            }
            user.Do("press", type, "1");
            return user;
        }

        /// <summary>
        /// Each log header is joined to its rows, and each row is matched by MdAbsEntry and item to
        /// the serial or batch master; COALESCE takes whichever matched. The quantity is cast to
        /// integer so the text compares as whole numbers.
        /// </summary>
        const string Log = "SELECT L.\"DocLine\", L.\"ItemCode\", COALESCE(S.\"DistNumber\", B.\"DistNumber\"), CAST(I.\"Quantity\" AS integer) FROM \"OITL\" L " +
            "JOIN \"ITL1\" I ON I.\"LogEntry\" = L.\"LogEntry\" LEFT JOIN \"OSRN\" S ON S.\"AbsEntry\" = I.\"MdAbsEntry\" AND S.\"ItemCode\" = L.\"ItemCode\" " +
            "LEFT JOIN \"OBTN\" B ON B.\"AbsEntry\" = I.\"MdAbsEntry\" AND B.\"ItemCode\" = L.\"ItemCode\" WHERE L.\"DocType\" = ";

        [Fact]
        public void AReceiptSavesTheNumbersTypedOnItsScreens()
        {
            var company = Database("sbo_test_clientscreens_rcvnum");
            var user = Add("3078", "721", "2", "5");
            // Two serials, S-1 and S-2, match SER1's quantity of 2.
            user.Do("cell", "21", "3", "54", "1", "S-1");
            user.Do("cell", "21", "3", "54", "2", "S-2");
            user.Do("press", "21", "1");
            user.Do("press", "21", "1");
            user.Do("cell", "41", "3", "2", "1", "B-1");
            // One batch, B-1, takes all 5 of BAT1's quantity.
            user.Do("cell", "41", "3", "5", "1", "5");
            user.Do("press", "41", "1");
            user.Do("press", "41", "1");

            // Document type 59 is appended; DocLine is 0 and 1 for the two lines, with one row per
            // serial and one for the batch.
            Assert.Equal("0 SER1 S-1 1 | 0 SER1 S-2 1 | 1 BAT1 B-1 5", ClientUser.Rows(company, Log + "59 ORDER BY I.\"LogEntry\", I.\"SysNumber\""));
            company.Disconnect();
        }

        [Fact]
        public void AutoSelectAllPicksTheIssuesNumbersFromStock()
        {
            var company = Database("sbo_test_clientscreens_issnum");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // In warehouse 01, S-1 has a quantity of 0 and S-2 a quantity of 1, so only S-2 can be
            // issued; B-1 holds 2 and B-2 holds 5.
            foreach (string sql in new[]
            {
                "INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'SER1', 1, 'S-1'), (2, 'SER1', 2, 'S-2')",
                "INSERT INTO \"OSRQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'SER1', 1, '01', 0, 1), (2, 'SER1', 2, '01', 1, 2)",
                "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'BAT1', 1, 'B-1'), (2, 'BAT1', 2, 'B-2')",
                "INSERT INTO \"OBTQ\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") VALUES (1, 'BAT1', 1, '01', 2, 1), (2, 'BAT1', 2, '01', 5, 2)",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES ('SER1', '01', 1), ('BAT1', '01', 7)",
            })
                rs.DoQuery(sql);
            // The issue asks for 1 serial of SER1 and 3 units of BAT1.
            var user = Add("3079", "720", "1", "3");
            user.Do("press", "25", "autoSelAll");
            user.Do("press", "25", "1");
            user.Do("press", "42", "autoSelAll");
            user.Do("press", "42", "1");

            // Issues are negative: S-2 gives -1, and the 3 units split into all 2 of B-1 and then
            // 1 of B-2.
            Assert.Equal("0 SER1 S-2 -1 | 1 BAT1 B-1 -2 | 1 BAT1 B-2 -1", ClientUser.Rows(company, Log + "60 ORDER BY I.\"LogEntry\", I.\"SysNumber\""));
            company.Disconnect();
        }
    }
}
