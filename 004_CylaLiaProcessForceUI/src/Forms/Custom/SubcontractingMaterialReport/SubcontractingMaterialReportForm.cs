/*
 * Loads subcontracting material report data into the form. A query for a DocEntry runs into a
 * temporary "Query" data table, and its rows are then copied into the form's "Data" table, but
 * only when a non-zero DocEntry came back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport
{
    
    /// <summary>
    /// Registered for form type "DORBEFEN_SUBCMRpt" and also "3", so both open through this
    /// initializer.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/SubcontractingMaterialReport/DORBEFEN_SubcontractingMaterialReport.xml", new[] { "DORBEFEN_SUBCMRpt", "3" })]
    internal partial class SubcontractingMaterialReportForm : AbstractFormInitializer
    {
        public SubcontractingMaterialReportForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                SAPbouiCOM.DataTable DbDataTableQuery = form.DataSources.DataTables.Add("Query");
                // Query is used when DbType equals the enum's default value, and HQuery for any
                // other database type.
                QueryManager t_queryManager = new QueryManager
                {
                    CommandText = ConnectionHolder.DbType == default(DatabaseType)
                        ? Query
                        : HQuery
                };

                // DocEntry is bound as the "DocEntry" parameter, and the prepared SQL text runs
                // against the newly added "Query" table.
                t_queryManager.AddParameter("DocEntry", DocEntry.ToString());
                var preparedQuery = t_queryManager.GetPreparedSQL();
                DbDataTableQuery.ExecuteQuery(preparedQuery);
                // No rows means an early return that leaves "Data" unchanged, although the finally
                // block still runs.
                if (DbDataTableQuery.Rows.Count == 0)
                {
                    return;
                }

                var docEntry = DbDataTableQuery.GetValue("DocEntry", 0).ToString();

                // An empty or "0" DocEntry in the first row also stops the load before anything is
                // copied.
                if (string.IsNullOrEmpty(docEntry) || docEntry == "0")
                {
                    return;
                }

                // Only row data is serialized, not column definitions, so the rows go into the
                // columns that "Data" already defines.
                var dataTable = DbDataTableQuery.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly,
                    dataTable);
            }
            finally

            {
                // Runs on every path, including both early returns and exceptions, so the form
                // always ends up visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
