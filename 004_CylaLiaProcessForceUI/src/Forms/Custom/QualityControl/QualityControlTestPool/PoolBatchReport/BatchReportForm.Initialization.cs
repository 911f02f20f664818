/*
 * Fills the batch report grid for one QC pool when the form loads. It makes two grid columns show
 * descriptions only and narrows the row headers. It then runs a query parameterised by QcPoolNo
 * into a new "Query" data table and copies the rows into the "Data" table. There is no catch, so
 * errors propagate, but the finally block still releases the COM objects and shows the form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Tools;
using Application = SAPbouiCOM.Application;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool.PoolBatchReport
{
    [LoadForm("UI\\Forms\\Custom\\QualityControl\\QualityControlTestPool\\BatchReport\\DORBEFEN_BatchReport.xml", new string[] { "DORBEFEN_QCPoolBatchRpt", "3" }, RequiredLicenceType.Module_ProductionAndQualityCheck, ItemType.User)]
    partial class BatchReportForm : AbstractFormInitializer
    {
        public BatchReportForm(Application application): base(application){}

        public override void InitializeForm(Form form)
        {
            var items = form.Items;
            var ItGrid = items.Item("Rpt");
            var Grid = ItGrid.Specific as Grid;
            var rowHeaders = Grid.RowHeaders;
            try
            {
                // Names of grid columns that should show descriptions only instead of their stored
                // values.
                List<string> columnsToSetExpand = new List<string>(1);
                columnsToSetExpand.Add("QCStatus");
                columnsToSetExpand.Add("BStatus");
                FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, "Rpt", columnsToSetExpand, true);
                rowHeaders.Width = 20;


                DataTable dtSource = form.DataSources.DataTables.Add("Query");
                // The QcPoolNo value is bound as a parameter, and GetPreparedSQL returns the final
                // SQL text that the data table executes.
                QueryManager mng = new QueryManager { CommandText = Query };
                mng.AddParameter("QcPoolNo", QcPoolNo);
                string preparedSQL = mng.GetPreparedSQL();
                dtSource.ExecuteQuery(preparedSQL);
                // An empty result returns early; the finally block still runs, so the form opens
                // with "Data" left unchanged.
                if (dtSource.Rows.Count == 0)
                {
                    return;
                }
                
                    // A first row whose DocEntry is empty or "0" is also treated as having no
                    // result.
                    var xx = (dtSource.GetValue("DocEntry", 0)).ToString();
                if (string.IsNullOrEmpty(xx) || xx == "0")
                    return;
                // Only the rows are serialized (dxs_DataOnly), so "Data" keeps its own column
                // definitions and loads the query rows into them.
                string str = dtSource.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, str);
            }
            finally
            {
                // These COM wrappers are released explicitly; the form itself is left alone
                // because it is unfrozen and shown right after.
                Memory.ReleaseComObject(Grid);
                Memory.ReleaseComObject(ItGrid);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rowHeaders);
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
