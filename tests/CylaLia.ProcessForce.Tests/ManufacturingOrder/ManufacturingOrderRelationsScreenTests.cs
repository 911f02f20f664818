/*
 * Checks what LoadRelations puts in the relations grid for order 9201 when a pending model already
 * exists, on the shared sbo_test_api database. The test first makes sure the quantity fields and
 * the @DORBEFEN_OMAR table with its fields exist. It then replaces its own rows through a direct
 * Npgsql connection, loads the screen from the form XML in the output folder, and stores both the
 * parent order and a pending model before invoking LoadRelations by reflection. The grid is read
 * back as one formatted line per row, and the delete script that ran before the inserts removes
 * the rows again.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order relations screen (DORBEFEN_MORRel), opened behind the licence check
    /// from its shipped form XML: its grid shows the order's stored relations with both orders and
    /// the linked lines, less the relations whose delete is pending, with pending quantities.
    /// </summary>
    public class ManufacturingOrderRelationsScreenTests
    {
        /// <summary>
        /// Direct PostgreSQL connection to sbo_test_api, used to seed and remove the test rows
        /// without going through the DI API.
        /// </summary>
        const string Db = "Host=127.0.0.1;Username=postgres;Database=sbo_test_api";

        [Fact]
        public void TheGridShowsTheStoredRelationsWithThePendingDeletesAndQuantitiesApplied()
        {
            Company company = ApiDatabase.Prepare();
            // Float fields for the order quantity and the planned quantities. The seeded values
            // 10, 20 and 15 reappear in the grid below.
            foreach (var (table, name) in new[] { ("@DORBEFEN_OMOR", "Quantity"), ("@DORBEFEN_MOR1", "PlannedQty"), ("@DORBEFEN_MOR3", "PlannedQty") })
            {
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = table;
                field.Name = name;
                field.Description = name;
                field.Type = BoFieldTypes.db_Float;
                field.EditSize = 10;
                field.Add();
            }
            var relations = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // The relations table and its eight fields are created only when GetByKey finds no
            // table, so a database set up by an earlier run is reused.
            if (!relations.GetByKey("DORBEFEN_OMAR"))
            {
                relations.TableName = "DORBEFEN_OMAR";
                relations.TableDescription = "Manufacturing Relations";
                relations.TableType = BoUTBTableType.bott_NoObject;
                Assert.Equal(0, relations.Add());
                foreach (var (name, type) in new[] { ("ItemCode", BoFieldTypes.db_Alpha), ("Revision", BoFieldTypes.db_Alpha),
                    ("Quantity", BoFieldTypes.db_Float), ("ParentDocEntry", BoFieldTypes.db_Numeric), ("ParentLineNum", BoFieldTypes.db_Numeric),
                    ("ChildDocEntry", BoFieldTypes.db_Numeric), ("ChildLineNum", BoFieldTypes.db_Numeric), ("ChildType", BoFieldTypes.db_Alpha) })
                {
                    var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                    field.TableName = "@DORBEFEN_OMAR";
                    field.Name = name;
                    field.Description = name;
                    field.Type = type;
                    // Text fields get size 50; every numeric or float field gets size 9.
                    field.EditSize = type == BoFieldTypes.db_Alpha ? 50 : 9;
                    Assert.Equal(0, field.Add());
                }
            }
            // Removes exactly the rows this test inserts, matched by their DocEntry, Code and
            // ItemCode values. It runs both before the inserts and at the end, so rows left by a
            // run that stopped early are cleared the next time.
            const string clear = @"DELETE FROM ""@DORBEFEN_OMOR"" WHERE ""DocEntry"" IN (9201, 9202, 9203);
                DELETE FROM ""@DORBEFEN_MOR3"" WHERE ""DocEntry"" = 9201;
                DELETE FROM ""@DORBEFEN_OMAR"" WHERE ""Code"" IN ('REL1', 'REL2', 'REL3');
                DELETE FROM ""OITM"" WHERE ""ItemCode"" IN ('REL-P', 'REL-B', 'REL-C');";
            using (var db = new NpgsqlConnection(Db))
            {
                db.Open();
                // Order 9201 (REL-P) takes REL-B from 9202 on its line 1 and REL-C from 9203 on its
                // line 2; 9203's link is pending delete, REL1's quantity has a pending change.
                using (var fill = new NpgsqlCommand(clear + @"
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""OnHand"", ""IsCommited"", ""OnOrder"") VALUES ('REL-P', 'P', 0, 0, 0), ('REL-B', 'B', 3, 1, 2), ('REL-C', 'C', 0, 0, 0);
                    INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"")
                        VALUES (9201, 501, 'REL-P', 'R1', 10), (9202, 502, 'REL-B', 'R1', 20), (9203, 503, 'REL-C', 'R1', 30);
                    INSERT INTO ""@DORBEFEN_MOR3"" (""DocEntry"", ""LineId"", ""U_ItemCode"", ""U_Revision"", ""U_PlannedQty"")
                        VALUES (9201, 1, 'REL-B', 'R1', 15), (9201, 2, 'REL-C', 'R1', 25);
                    INSERT INTO ""@DORBEFEN_OMAR"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"",
                        ""U_ParentDocEntry"", ""U_ParentLineNum"", ""U_ChildDocEntry"", ""U_ChildLineNum"", ""U_ChildType"")
                        VALUES ('REL1', 'REL1', 'REL-C', 'R1', 6, 9201, 2, 9203, 0, 'HR'), ('REL2', 'REL2', 'REL-B', 'R1', 4, 9201, 1, 9202, 0, 'HR')", db))
                    fill.ExecuteNonQuery();
            }

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // The form XML is read from the test output folder and loaded with LoadBatchActions,
            // so the screen opens without FormDispatcher.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ManufacturingOrderRelations/ManufacturingOrderRelationsForm.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            // The new form is found by its type DORBEFEN_MORRel, taking the last form of that type
            // in the Forms collection.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_MORRel");

            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.DocEntry = 9201;
            // parentMor is keyed by the form's UniqueID, while the pending model below is keyed by
            // MOR plus the parent's DocEntry, giving MOR9201.
            FormDataHolder.SetResource(form.UniqueID, "parentMor", order);
            var pending = new ManufacturingAdvancedRelationsModel();
            // Deleting REL1 should drop the REL-C row that links to 9203, so only one row is
            // expected.
            pending.relationsToBeDeleted.Add("REL1");
            // A pending quantity of 3.5 for REL2 should replace its stored 4 in
            // AssignmentQuantity.
            pending.relationsToBeUpdated["REL2"] = 3.5;
            FormDataHolder.SetResource("MOR9201", "relationModel", pending);
            try
            {
                System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                    .GetType("CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationsForm")
                    .GetMethod("LoadRelations").Invoke(null, new object[] { form });
            }
            finally
            {
                // The model is cleared right after loading. The grid has already been filled by
                // then, so the assertions below do not depend on it.
                FormDataHolder.Clear("MOR9201");
            }

            SAPbouiCOM.DataTable data = form.DataSources.DataTables.Item("Data");
            Assert.Equal(new[] { "502 REL-B 20 > 501 REL-P 10: REL-B line 1 of 15, assigned 3.5, stock 3/1/2" },
                Enumerable.Range(0, data.Rows.Count)
                    .Select(i => $"{data.GetValue("ChildNumber", i)} {data.GetValue("ChildItemCode", i)} {Convert.ToDouble(data.GetValue("ChildQuantity", i))} > " +
                        $"{data.GetValue("ParentNumber", i)} {data.GetValue("ParentItemCode", i)} {Convert.ToDouble(data.GetValue("ParentQuantity", i))}: " +
                        $"{data.GetValue("ItemCode", i)} line {data.GetValue("ParentLineNum", i)} of {Convert.ToDouble(data.GetValue("ParentCompQuantity", i))}, " +
                        $"assigned {Convert.ToDouble(data.GetValue("AssignmentQuantity", i))}, stock {Convert.ToDouble(data.GetValue("OnStock", i))}/" +
                        $"{Convert.ToDouble(data.GetValue("Commited", i))}/{Convert.ToDouble(data.GetValue("Ordered", i))}")
                    .ToArray());
            // Cleanup runs only when the assertion passes; otherwise the clear at the start of the
            // next run removes the rows.
            using (var db = new NpgsqlConnection(Db))
            {
                db.Open();
                using (var cleanup = new NpgsqlCommand(clear, db))
                    cleanup.ExecuteNonQuery();
            }
        }
    }
}
