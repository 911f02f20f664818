/*
 * Fills the report form as it opens. It runs one query, filtered by DocEntry, into a new "Query"
 * data table. It copies those rows into the form's "Data" table only when the first row has a real
 * property code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    [LoadForm("DORBEFEN_MorItmRvRpt", @"UI\Forms\Custom\ManufacturingOrderRecorderValue\MORItemsRecordedValuesReportForm.xml", new string[] { "DORBEFEN_MORItPrpRecRep", "3" }, RequiredLicenceType.LocalReports, RequiredLicenceType.Production)]
    
    partial class MORItemsRecordedValuesReport : AbstractFormInitializer
    {
        public MORItemsRecordedValuesReport(SAPbouiCOM.Application application) : base(application)
        {
        }
        
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Add("Query");
            QueryManager queryManager = new QueryManager();

            (((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).Columns.Item("U_Expression") as SAPbouiCOM.ComboBoxColumn).DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;


            // HANA gets its own SQL text, and every other database type uses Query.
            queryManager.CommandText = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA ? HANAQuery : Query;

            queryManager.AddParameter("DocEntry", DocEntry);

            // The prepared SQL string carries the DocEntry value, because ExecuteQuery takes only
            // text.
            var preparedQ = queryManager.GetPreparedSQL();

            dt.ExecuteQuery(preparedQ);

            if (dt.Rows.Count > 0)
            {
                var prpCode = dt.GetValue("U_PrpCode", 0).ToString();
                // An empty code or "0" counts as no property, so "Data" is left as it was.
                if (!(string.IsNullOrEmpty(prpCode) || prpCode == "0"))
                {
                    // Only data is serialized, not the column layout, so the load depends on
                    // matching columns already defined in "Data".
                    var schData = dt.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);

                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, schData);
                }
            }


        }
    }
}
