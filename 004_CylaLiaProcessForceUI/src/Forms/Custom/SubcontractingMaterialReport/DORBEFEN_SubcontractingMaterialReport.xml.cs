/*
 * Fills the subcontracting material report form from one parameterized SQL query when it loads.
 * The query text is chosen by database type, run into a new "Query" data table, and its rows are
 * copied into the form's "Data" table. Exceptions are not caught here, so they reach the caller
 * after the finally block shows and unfreezes the form.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport
{
    [LoadForm("DORBEFEN_SubMtRpt", "UI/Forms/Custom/SubcontractingMaterialReport/DORBEFEN_SubcontractingMaterialReport.xml", new[] { "DORBEFEN_SUBCMRpt", "3" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.BetaVersion)]
    partial class SubcontractingMaterialReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
       public SubcontractingMaterialReportForm(Application application) : base(application)
        {
        }

       public override void InitializeForm(Form form)
        {
            try
            {
                //BUILD THE QUERY
                DataTable statement = form.DataSources.DataTables.Add("Query");
                // MSSQL connections use Query, and every other database type uses HQuery.
                QueryManager queryManager = new QueryManager
                {
                    CommandText = CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? Query : HQuery
                };
                queryManager.AddParameter("DocEntry", DocEntry.ToString());
                string sql = queryManager.GetPreparedSQL();

                statement.ExecuteQuery(sql);

                if (statement.Rows.Count > 0)
                {
                    var docEntry = statement.GetValue("DocEntry", 0).ToString();
                    // An empty or "0" DocEntry in the first row counts as no result, so "Data"
                    // keeps its current rows; this early return still runs the finally block.
                    if (string.IsNullOrEmpty(docEntry) || (docEntry == "0"))
                    {
                        return;
                    }
                        
                    string xml = statement.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                    
                }
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
