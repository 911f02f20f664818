/*
 * A test that checks the subcontracting material report against two stock transfers. Only lines
 * whose U_DocEntry names the handed order may appear. The test writes the transfer headers and
 * lines straight into the shared database, loads the form from its XML and sets the static
 * DocEntry field before building the initializer. It then compares the grid rows, in their
 * returned order, with the two lines of the first transfer.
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
    /// The subcontracting material report (form initializer of DORBEFEN_SubMtRpt), opened behind the
    /// licence check from its shipped form XML for the order the order's menu hands it.
    /// </summary>
    public class SubcontractingMaterialReportTests
    {
        [Fact]
        public void TheReportListsTheTransferLinesMadeForTheOrderOnly()
        {
            Company company = ApiDatabase.Prepare();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                // Transfer 9501 holds two lines tagged with order 9601. Transfer 9502 holds one
                // line tagged with 9602, so a report that ignored the order would show three rows
                // instead of two.
                using (var fill = new NpgsqlCommand(@"
                    DELETE FROM ""WTR1"" WHERE ""DocEntry"" IN (9501, 9502);
                    DELETE FROM ""OWTR"" WHERE ""DocEntry"" IN (9501, 9502);
                    INSERT INTO ""OWTR"" (""DocEntry"", ""DocNum"", ""DocDate"") VALUES (9501, 701, '2026-12-01'), (9502, 702, '2026-12-02');
                    INSERT INTO ""WTR1"" (""DocEntry"", ""LineNum"", ""ItemCode"", ""FromWhsCod"", ""WhsCode"", ""Quantity"", ""U_DocEntry"")
                        VALUES (9501, 0, 'STEEL', '01', 'SUB', 4, '9601'), (9501, 1, 'BOLT', '01', 'SUB', 20, '9601'), (9502, 0, 'PAINT', '01', 'SUB', 1, '9602')", db))
                    fill.ExecuteNonQuery();
            }

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/SubcontractingMaterialReport/DORBEFEN_SubcontractingMaterialReport.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_SubMtRpt");

            Type formType = System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport.SubcontractingMaterialReportForm");
            // DocEntry is a static field and is set before the instance is created. The report
            // reads nothing from the menu here.
            formType.GetField("DocEntry").SetValue(null, 9601);
            var report = (CylaLia.Core.UI.Forms.AbstractFormInitializer)Activator.CreateInstance(formType, ConnectionHolder.Application);
            report.InitializeForm(form);

            SAPbouiCOM.DataTable data = ((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).DataTable;
            Assert.Equal(new[] { "9501 701 STEEL 01 SUB 4", "9501 701 BOLT 01 SUB 20" },
                Enumerable.Range(0, data.Rows.Count)
                    .Select(i => $"{data.GetValue("DocEntry", i)} {data.GetValue("DocNum", i)} {data.GetValue("ItemCode", i)} {data.GetValue("FromWhsCod", i)} {data.GetValue("WhsCode", i)} {Convert.ToDouble(data.GetValue("Quantity", i))}")
                    .ToArray());
            Assert.True(form.Visible);
        }
    }
}
