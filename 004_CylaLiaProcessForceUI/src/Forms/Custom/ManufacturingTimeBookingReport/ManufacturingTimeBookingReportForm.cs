/*
 * Fills the form's grid with time bookings returned by a SQL query bound to the form's DocEntry.
 * The query runs into a scratch table named Query, and its rows are copied into the Data table
 * only when the first row has a DocEntry other than empty or "0". The form is unfrozen and shown
 * either way.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Resources.Technology;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport
{
    [LoadForm("DORBEFEN_MorTrRpt", "UI/Forms/Custom/ManufacturingTimeBookingReport/DORBEFEN_ManufacturingTimeBookingReportForm.xml", new[] { "DORBEFEN_MORTimeRep", "3" },
        RequiredLicenceType.Production, RequiredLicenceType.Standard)]
    public partial class ManufacturingTimeBookingReportForm : AbstractFormInitializer
    {
        public ManufacturingTimeBookingReportForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                SAPbouiCOM.DataTable queryData = form.DataSources.DataTables.Add("Query");

                var queryManager = new QueryManager();

                SAPbouiCOM.Grid rpt = form.Items.Item("Rpt").Specific;

                (rpt.Columns.Item("Object") as SAPbouiCOM.ComboBoxColumn).DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                (rpt.Columns.Item("U_Closed") as SAPbouiCOM.ComboBoxColumn).DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                (rpt.Columns.Item("U_TimeType") as SAPbouiCOM.ComboBoxColumn).DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                // docEntry is bound through the query manager instead of being pasted into the SQL
                // text.
                queryManager.CommandText = QueryResourceManager.GetResurce("ManufacturingTimeBookingReportQuery");
                queryManager.AddParameter("docEntry", DocEntry);
                var query = queryManager.GetPreparedSQL();
                queryData.ExecuteQuery(query);

                if (queryData.Rows.Count == 0)
                    return;

                var docNo = queryData.GetValue("DocEntry", 0).ToString();

                // An empty or "0" DocEntry in the first row counts as no match, so the grid keeps
                // whatever rows it had.
                if (!(String.IsNullOrEmpty(docNo) || docNo == "0"))
                {
                    SAPbouiCOM.DataTable viewData = form.DataSources.DataTables.Item("Data");
                    // Clearing first stops old rows from staying in the grid next to the new
                    // result.
                    viewData.Rows.Clear();
                    // Data-only XML has rows but no column definitions, so Data must already have
                    // columns that match the query's result.
                    var xmlToLoad = queryData.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);
                    viewData.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xmlToLoad);
                }
                
            }            
            finally
            {
                // This runs even when the query throws, so the form is never left frozen and
                // hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
