// The bill of materials synchronizer (005 BillOfMaterialsSynchronizer), with which the manufacturing order screen's
// data handler restores the client's bills of an order's phantoms: the add-on's bill becomes the client's production
// bill of its item (added, then updated with the bill's lines: a line the bill no longer has goes).
using System.Globalization;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Synchronization;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsSynchronizerTests
    {
        /// <summary>
        /// Database of this class alone; Tree reads the client's bill from it directly.
        /// </summary>
        const string Database = "sbo_test_billofmaterials_bomsync";

        /// <summary>
        /// Reads the client's bills as one string. Each header gives code, tree type, quantity as
        /// float8 (2, not 2.000000) and warehouse. Its lines follow, ordered by ChildNum, each as
        /// "code quantity issue method" and joined by commas. concat_ws skips nulls. ExecuteScalar
        /// takes the first header row only.
        /// </summary>
        static string Tree()
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var read = new NpgsqlCommand("SELECT concat_ws(' ', T.\"Code\", T.\"TreeType\", T.\"Qauntity\"::float8, T.\"ToWH\", " +
                    "(SELECT string_agg(concat_ws(' ', L.\"Code\", L.\"Quantity\"::float8, L.\"IssueMthd\"), ',' ORDER BY L.\"ChildNum\") FROM \"ITT1\" L WHERE L.\"Father\" = T.\"Code\")) " +
                    "FROM \"OITT\" T", db))
                    return System.Convert.ToString(read.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void TheBillBecomesTheClientsBillOfItsItemAndItsLinesReplaceTheClientsOnTheNextRun()
        {
            Company company = FreshDatabase.Make(Database, "BillOfMaterials");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Phantom PH and raw materials RM1 and RM2. The add-on bill B-PH for PH has quantity 2
            // and warehouse W1, with lines RM1 4 (issue type M) and RM2 1 (issue type B).
            foreach (string sql in new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"Phantom\") VALUES ('PH', 'Dough', 'Y'), ('RM1', 'Flour', 'N'), ('RM2', 'Yeast', 'N')",
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_WhsCode\") VALUES ('B-PH', 'B-PH', 'PH', 'R1', 2, 'W1')",
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_IssueType\", \"U_Quantity\") " +
                    "VALUES ('B-PH', 1, 1, 'RM1', 'W1', 'M', 4), ('B-PH', 2, 2, 'RM2', 'W1', 'B', 1)",
            })
                rs.DoQuery(sql);

            // The client has no bill for PH yet, so this run adds one: tree type P, quantity 2,
            // W1, and both lines carrying their issue types.
            Assert.True(BillOfMaterialsSynchronizer.SynchronizeBillOfMaterials(string.Empty, "B-PH", false).Success);
            Assert.Equal("PH P 2 W1 RM1 4 M,RM2 1 B", Tree());

            // RM2 is dropped and RM1 set to 5. The next run updates the bill to RM1 5 alone, with
            // no trace of RM2.
            rs.DoQuery("DELETE FROM \"@DORBEFEN_BOM1\" WHERE \"U_ItemCode\" = 'RM2'");
            rs.DoQuery("UPDATE \"@DORBEFEN_BOM1\" SET \"U_Quantity\" = 5");
            Assert.True(BillOfMaterialsSynchronizer.SynchronizeBillOfMaterials(string.Empty, "B-PH", false).Success);
            Assert.Equal("PH P 2 W1 RM1 5 M", Tree());

            // A bill code with no add-on bill gives a result whose Success is false.
            Assert.False(BillOfMaterialsSynchronizer.SynchronizeBillOfMaterials(string.Empty, "NONE", false).Success);
        }
    }
}
