/*
 * Fills a report grid on a loaded form. InitializeForm runs a stored query filtered by DocEntry
 * into a new "Query" data table, then copies its rows into the form's existing "Data" table
 * through data-only XML. Whatever happens, the form is unfrozen and made visible at the end.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Resources.Technology;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport
{
    [LoadForm(@"UI/Forms/Custom/ManufacturingTimeBookingReport/DORBEFEN_ManufacturingTimeBookingReportForm.xml", new string[] { "DORBEFEN_MORTimeRep", "3" }, RequiredLicenceType.ProcessForceWorkOrders, RequiredLicenceType.CostAccounting)]
    public class ManufacturingTimeBookingReportForm : AbstractFormInitializer
    {

        public ManufacturingTimeBookingReportForm(Application application) : base(application)
        {
        }


        #region implemented abstract members of AbstractFormInitializer

        public override void InitializeForm(Form form)
        {
            try
            {

                var dataTable = form.DataSources.DataTables.Add("Query");

                QueryManager queryManager = new QueryManager();

                // These three combo columns display descriptions rather than stored codes.
                Grid grid = form.Items.Item("Rpt").Specific;
                (grid.Columns.Item("Object") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("U_Closed") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("U_TimeType") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;


                queryManager.CommandText = QueryResourceManager.GetResurce("ManufacturingTimeBookingReportQuery");
                queryManager.AddParameter("docEntry", DocEntry);
                // The prepared SQL carries the docEntry parameter and is executed as plain text
                // below.
                var query = queryManager.GetPreparedSQL();

                dataTable.ExecuteQuery(query);
                // With no rows there is nothing to copy, and the finally block still shows the
                // form.
                if (dataTable.Rows.Count == 0)

                    return;

                var docEntry = dataTable.GetValue("DocEntry", 0).ToString();

                // A blank or "0" DocEntry in the first row counts as no result, so "Data" is left
                // untouched.
                if (string.IsNullOrEmpty(docEntry) || docEntry == "0")
                    return;


                var dt = form.DataSources.DataTables.Item("Data");
                // Rows are cleared first so "Data" holds only this query's result.
                dt.Rows.Clear();
                // dxs_DataOnly moves row values without column definitions.
                var xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);



            }
            finally
            {
                // This runs on every exit path, including early returns and exceptions, so the
                // form is never left frozen or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }


        #endregion
    }
}
