/*
 * A test that checks the semi-product creation report's grid. The test adds two user fields to the
 * order table and writes three orders for two items and their first revisions straight into the
 * shared test database. It loads the report form from its XML and hands the initializer two of the
 * three orders through a static property before InitializeForm. It then compares the grid rows
 * with the expected order, item, name, revision description and quantity, and deletes the rows it
 * wrote.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The semi-product creation report (form initializer of DORBEFEN_SemiRpt), opened behind the
    /// licence check from its shipped form XML after the order screen's handler handed it the orders.
    /// </summary>
    public class SemiProductCreationReportTests
    {
        [Fact]
        public void TheReportListsTheHandedOrdersWithItemNameAndRevisionDescription()
        {
            Company company = ApiDatabase.Prepare();
            // Quantity and RequiredDate become user fields on @DORBEFEN_OMOR, so the table gets
            // the U_Quantity column that the insert below fills. The return code of Add is never
            // read, so a run where the fields already exist carries on.
            foreach (var (name, type) in new[] { ("Quantity", BoFieldTypes.db_Float), ("RequiredDate", BoFieldTypes.db_Date) })
            {
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "@DORBEFEN_OMOR";
                field.Name = name;
                field.Description = name;
                field.Type = type;
                field.EditSize = 10;
                field.Add();
            }
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                // The deletes come first so that each run on the shared sbo_test_api database
                // starts from the same rows. Order 9102 is written but never handed to the report,
                // so it checks that the report keeps to the handed list.
                using (var fill = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OMOR"" WHERE ""DocEntry"" IN (9101, 9102, 9103);
                    DELETE FROM ""@DORBEFEN_IDT1"" WHERE ""U_ParentItemCode"" IN ('SEMI-A', 'SEMI-B');
                    DELETE FROM ""OITM"" WHERE ""ItemCode"" IN ('SEMI-A', 'SEMI-B');
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('SEMI-A', 'Dough'), ('SEMI-B', 'Filling');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Description"", ""U_ParentItemCode"")
                        VALUES ('SEMI-A', 1, 'R1', 'Dough, first recipe', 'SEMI-A'), ('SEMI-B', 1, 'R1', 'Filling, first recipe', 'SEMI-B');
                    INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"")
                        VALUES (9101, 9101, 'SEMI-A', 'R1', 5), (9102, 9102, 'SEMI-B', 'R1', 7), (9103, 9103, 'SEMI-B', 'R1', 2)", db))
                    fill.ExecuteNonQuery();
            }

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            // ConnectionHolder.Application is set before the form is loaded and the initializer is
            // built with it.
            ConnectionHolder.Application = api.GetApplication();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            // Last picks the newest form of this type, so a report form left open by an earlier
            // load in the same session is not the one checked.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_SemiRpt");

            Type formType = System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport.SemiProductCreationReportForm");
            // The static property is set before the instance is created and InitializeForm runs;
            // only 9101 and 9103 are handed.
            formType.GetProperty("ListOfDocEntrys").SetValue(null, new[] { 9101, 9103 });
            var report = (CylaLia.Core.UI.Forms.AbstractFormInitializer)Activator.CreateInstance(formType, ConnectionHolder.Application);
            report.InitializeForm(form);

            SAPbouiCOM.DataTable data = ((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).DataTable;
            Assert.Equal(new[] { "9101 SEMI-A Dough / Dough, first recipe 5", "9103 SEMI-B Filling / Filling, first recipe 2" },
                Enumerable.Range(0, data.Rows.Count)
                    .Select(i => $"{data.GetValue("DocEntry", i)} {data.GetValue("U_ItemCode", i)} {data.GetValue("ItemName", i)} / {data.GetValue("U_Description", i)} {Convert.ToDouble(data.GetValue("U_Quantity", i))}")
                    .OrderBy(s => s).ToArray());
            Assert.True(form.Visible);
            // The same rows are removed again, so the next run's inserts do not collide on
            // DocEntry or ItemCode.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                using (var clear = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OMOR"" WHERE ""DocEntry"" IN (9101, 9102, 9103);
                    DELETE FROM ""@DORBEFEN_IDT1"" WHERE ""U_ParentItemCode"" IN ('SEMI-A', 'SEMI-B');
                    DELETE FROM ""OITM"" WHERE ""ItemCode"" IN ('SEMI-A', 'SEMI-B')", db))
                    clear.ExecuteNonQuery();
            }
        }
    }
}
