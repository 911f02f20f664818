/*
 * Seeds two time recordings and one adjustment into the shared API database. Recording 9201 points
 * at order 9301, recording 9202 at order 9302, and adjustment 9203 at order 9301. The report form
 * is then loaded from its XML through batch actions, its initializer's static DocEntry is set to
 * 9301, and it is initialized on that form. The grid must list only the two documents of order
 * 9301, each with its object type, number, operation, resource, time type and closed flag.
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
    /// The manufacturing order time bookings report (form initializer of DORBEFEN_MorTrRpt), opened
    /// behind the licence check from its shipped form XML for the order the order's menu hands it.
    /// </summary>
    public class ManufacturingTimeBookingReportTests
    {
        [Fact]
        public void TheReportListsTheOrdersTimeRecordingAndAdjustmentLinesOnly()
        {
            // Uses the shared database sbo_test_api rather than a fresh one, so the tables are
            // created only if missing and the fixed keys are deleted before each insert. A rerun
            // therefore starts from the same rows.
            Company company = ApiDatabase.Prepare();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"
                    CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OOTR"" (""DocEntry"" integer, ""DocNum"" integer, ""U_DocDate"" timestamp, ""U_Closed"" varchar(1));
                    CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OTR1"" (""DocEntry"" integer, ""LineId"" integer, ""U_BaseEntry"" integer, ""U_OprCode"" varchar(50), ""U_RscCode"" varchar(50),
                        ""U_TimeType"" varchar(1), ""U_StartDate"" timestamp, ""U_EndDate"" timestamp, ""U_WorkingHours"" integer);
                    CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OATR"" (""DocEntry"" integer, ""DocNum"" integer, ""U_DocDate"" timestamp, ""U_Closed"" varchar(1));
                    CREATE TABLE IF NOT EXISTS ""@DORBEFEN_ATR1"" (""DocEntry"" integer, ""LineId"" integer, ""U_MORDocEntry"" integer, ""U_OprCode"" varchar(50), ""U_RscCode"" varchar(50),
                        ""U_TimeType"" varchar(1), ""U_StartDate"" timestamp, ""U_EndDate"" timestamp, ""U_WorkingHours"" integer);
                    DELETE FROM ""@DORBEFEN_OTR1"" WHERE ""DocEntry"" IN (9201, 9202);
                    DELETE FROM ""@DORBEFEN_OOTR"" WHERE ""DocEntry"" IN (9201, 9202);
                    DELETE FROM ""@DORBEFEN_ATR1"" WHERE ""DocEntry"" = 9203;
                    DELETE FROM ""@DORBEFEN_OATR"" WHERE ""DocEntry"" = 9203;
                    INSERT INTO ""@DORBEFEN_OOTR"" (""DocEntry"", ""DocNum"", ""U_DocDate"", ""U_Closed"") VALUES (9201, 501, '2026-12-01', 'N'), (9202, 502, '2026-12-02', 'N');
                    INSERT INTO ""@DORBEFEN_OTR1"" (""DocEntry"", ""LineId"", ""U_BaseEntry"", ""U_OprCode"", ""U_RscCode"", ""U_TimeType"", ""U_WorkingHours"")
                        VALUES (9201, 1, 9301, 'CUT', 'SAW', 'R', 2), (9202, 1, 9302, 'WELD', 'ROBOT', 'R', 3);
                    INSERT INTO ""@DORBEFEN_OATR"" (""DocEntry"", ""DocNum"", ""U_DocDate"", ""U_Closed"") VALUES (9203, 601, '2026-12-03', 'Y');
                    INSERT INTO ""@DORBEFEN_ATR1"" (""DocEntry"", ""LineId"", ""U_MORDocEntry"", ""U_OprCode"", ""U_RscCode"", ""U_TimeType"", ""U_WorkingHours"")
                        VALUES (9203, 1, 9301, 'CUT', 'SAW', 'S', 1)", db))
                    fill.ExecuteNonQuery();
            }

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ManufacturingTimeBookingReport/DORBEFEN_ManufacturingTimeBookingReportForm.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            // Last takes the newest DORBEFEN_MorTrRpt form, the one just loaded, even if earlier
            // runs left others open.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_MorTrRpt");

            Type formType = System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport.ManufacturingTimeBookingReportForm");
            // The static field is set before the instance is created and initialized, since
            // InitializeForm reads the order from it.
            formType.GetField("DocEntry").SetValue(null, 9301);
            var report = (CylaLia.Core.UI.Forms.AbstractFormInitializer)Activator.CreateInstance(formType, ConnectionHolder.Application);
            report.InitializeForm(form);

            SAPbouiCOM.DataTable data = ((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).DataTable;
            // Recording 502 belongs to order 9302 and must be left out. The adjustment keeps its
            // own time type S and closed flag Y.
            Assert.Equal(new[] { "DORBEFEN_OperTimeRec 501 CUT SAW R N", "DORBEFEN_OperTRecAdj 601 CUT SAW S Y" },
                Enumerable.Range(0, data.Rows.Count)
                    .Select(i => $"{data.GetValue("Object", i)} {data.GetValue("DocNum", i)} {data.GetValue("U_OprCode", i)} {data.GetValue("U_RscCode", i)} {data.GetValue("U_TimeType", i)} {data.GetValue("U_Closed", i)}")
                    .ToArray());
            // After initialization the report form is shown.
            Assert.True(form.Visible);
        }
    }
}
