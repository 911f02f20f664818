/*
 * A test that checks the subcontracting procurement report for one manufacturing order on a fresh
 * database. The test links a purchase order line through the order's resource line to its routing
 * operation, where the same operation code appears twice with different sequences. It loads the
 * report form from its XML, sets the static DocEntry field and runs InitializeForm. It then
 * expects a single grid row carrying the sequence of the operation that the resource line names.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The subcontracting procurement report (form initializer of DORBEFEN_SubCpRpt), opened behind the
    /// licence check from its shipped form XML for the order the order's menu hands it.
    /// </summary>
    public class SubcontractingProcurementReportTests
    {
        // A purchase order line for a subcontracted resource of the order's second routing operation shows once,
        // with that operation's sequence, though the routing holds the same operation twice.
        [Fact]
        public void TheReportListsAResourceLineOnceWithItsOwnOperationsSequence()
        {
            Company company = FreshDatabase.Make("sbo_test_subcontracting_procurement", "ManufacturingOrder", "Operations", "Resources", "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('S9', 'Painter')",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PAINTSVC', 'Painting service')",
                "INSERT INTO \"OPOR\" (\"DocEntry\", \"DocNum\", \"ObjType\", \"CardCode\", \"CardName\") VALUES (9501, 701, '22', 'S9', 'Painter')",
                "INSERT INTO \"POR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"U_DocEntry\", \"U_LineNum\", \"U_ItemType\") VALUES (9501, 0, 'PAINTSVC', 9601, 1, 'RS')",
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_RscCode\") VALUES (9601, 1, 1, 'R1', 'PAINT', 2, 'SUB')",
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_OprSequence\") VALUES (9601, 1, 'R1', 'PAINT', 1, 10), (9601, 2, 'R1', 'PAINT', 2, 30)",
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"DocEntry\", \"U_RscCode\", \"U_RscName\") VALUES ('SUB', 1, 'SUB', 'Subcontractor')",
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"DocEntry\", \"U_OprCode\", \"U_OprName\") VALUES ('PAINT', 1, 'PAINT', 'Painting')",
            })
                rs.DoQuery(sql);

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // The path and type names are written as they are shipped, including the Procurment
            // spelling. A different spelling would not find the file or the type.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/SubcontractingProcurmentReport/SubcontractingProcurmentReportForm.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_SubCpRpt");

            Type formType = System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport.SubcontractingProcurmentReportForm");
            // The static DocEntry field is set to 9601 before the instance is created.
            formType.GetField("DocEntry").SetValue(null, 9601);
            var report = (CylaLia.Core.UI.Forms.AbstractFormInitializer)Activator.CreateInstance(formType, ConnectionHolder.Application);
            report.InitializeForm(form);

            SAPbouiCOM.DataTable data = ((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).DataTable;
            // One expected row: purchase order 9501, number 701, item PAINTSVC, resource SUB,
            // operation PAINT and sequence 30.
            Assert.Equal(new[] { "9501 701 PAINTSVC SUB PAINT 30" },
                Enumerable.Range(0, data.Rows.Count)
                    .Select(i => $"{data.GetValue("DocEntry", i)} {data.GetValue("DocNum", i)} {data.GetValue("ItemCode", i)} {data.GetValue("U_RscCode", i)} {data.GetValue("U_OprCode", i)} {data.GetValue("U_OprSequence", i)}")
                    .ToArray());
        }
    }
}
