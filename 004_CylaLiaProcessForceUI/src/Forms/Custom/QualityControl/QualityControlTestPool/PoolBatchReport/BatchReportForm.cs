/*
 * Fills the quality-control pool batch report when its form opens. It sets up the "Rpt" grid's
 * columns and row headers, runs Query with the QcPoolNo parameter into a new "Query" data table,
 * and copies the rows into the "Data" table only if the first row has a real DocEntry. A finally
 * block releases the COM wrappers and shows the form, whether the load succeeded, returned early
 * or threw.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Models;
using SAPbouiCOM;
using CylaLia.Core.DI.UI.Infrastructure;
using CylaLia.ProcessForce.UI.Models.Custom;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.ProcessForce.Native;
using CylaLia.ProcessForce.UI.Cache;
using RequiredLicenceType = CylaLia.Core.DI.Database.LicenceManagement.RequiredLicenceType;
using System.Data;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool.PoolBatchReport
{
    [LoadForm("DORBEFEN_QCTBatchRpt", "UI\\Forms\\Custom\\QualityControl\\QualityControlTestPool\\BatchReport\\DORBEFEN_BatchReport.xml", new[] { "DORBEFEN_QCPoolBatchRpt", "3" }, RequiredLicenceType.QualityManagement, RequiredLicenceType.Full)]
    internal partial class BatchReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {

        public BatchReportForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            var items = form.Items;
            var reportItem = items.Item("Rpt");
            var grid = reportItem.Specific as SAPbouiCOM.Grid;

            var rowHeaders = grid.RowHeaders;

            try
            {
                List<string> resizableColumnIds = new List<string>(1);
                resizableColumnIds.Add("QCStatus");
                resizableColumnIds.Add("BStatus");

                FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, "Rpt", resizableColumnIds, true);
                rowHeaders.Width = 20;

                // Results go into a separate "Query" table first, so "Data" is only overwritten
                // once the checks below pass.
                SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Add("Query");

                var queryManager = new QueryManager
                {
                    CommandText = Query
                };
                // QueryManager substitutes QcPoolNo for the QcPoolNo parameter in Query, and
                // GetPreparedSQL returns the finished SQL text.
                queryManager.AddParameter("QcPoolNo", QcPoolNo);

                var query = queryManager.GetPreparedSQL();
                dt.ExecuteQuery(query);
                // No rows, or a first-row DocEntry that is empty or "0", leaves "Data" unchanged;
                // the finally block still shows the form.
                if (dt.Rows.Count == 0)
                    return;
                var value = dt.GetValue("DocEntry", 0).ToString();

                if (string.IsNullOrEmpty(value) || value == "0")
                    return;

                // Only row data is serialized, so "Data" must already define the columns these
                // rows load into.
                var xmldata = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmldata);
            }
            finally
            {
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(reportItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rowHeaders);
                // Runs on every exit path, including the early returns, so the form is never left
                // frozen or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }

}
