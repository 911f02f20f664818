/*
 * Initializes the form by running a query filtered by DocEntry into a new data table named Query.
 * When the first row holds a DocEntry that is neither empty nor "0", the result rows are copied
 * into the form's Data table. In every case the form is then unfrozen and shown.
 */
using CylaLia.Core;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
#pragma warning disable 618
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport
{
    [LoadForm("DORBEFEN_CQTMtRpt",
               "UI\\Forms\\Custom\\QualityControl\\QualityControlTest\\MaterialReport\\DORBEFEN_MaterialReport.xml",
               new string[] { "DORBEFEN_QCCMRpt", "3" }, RequiredLicenceType.ProcessForceQuality, RequiredLicenceType.ProcessForce)]
    partial class MaterialReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {

        public MaterialReportForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                SAPbouiCOM.DataTable DataTable = form.DataSources.DataTables.Add("Query");
                CylaLia.Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager() { CommandText = query };
                queryManager.AddParameter("DocEntry", DocEntry);

                string sql = queryManager.GetPreparedSQL(); 

                DataTable.ExecuteQuery(sql);
                // An empty result returns here, but the finally block still runs, so the form is
                // shown with Data left as it was.
                if (DataTable.Rows.Count == 0) return;
                var outlierStatus = DataTable.GetValue("DocEntry", 0).ToString();
                // An empty or "0" DocEntry in the first row counts as no match, so Data is not
                // overwritten.
                if (!(System.String.IsNullOrEmpty(outlierStatus) || outlierStatus == "0"))
                {
                    // Only row values are serialized, not column definitions, so the Data table's
                    // columns must already match the query's columns.
                    String dataUpdate = DataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, dataUpdate);
                }
            }
            finally
            {
                // This runs on the early return and when an exception is thrown, so initialization
                // cannot leave the form frozen or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }



    }

}
