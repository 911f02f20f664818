/*
 * Loads one record's rows into the form's "Data" table. It runs a parameterised query into a
 * temporary "Query" table, then copies those rows into "Data". If the query finds nothing, the
 * form is still shown.
 */
using System.Data;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport
{
    [LoadForm(@"UI\Forms\Custom\QualityControl\QualityControlTest\MaterialReport\DORBEFEN_MaterialReport.xml", new string[] { "DORBEFEN_QCCMRpt", "3" }, RequiredLicenceType.QualityControlTest, RequiredLicenceType.Standard)]
    partial class MaterialReportForm : AbstractFormInitializer
    {
        public MaterialReportForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(Form form)
        {
            try
            {

                // The query runs into its own "Query" table, so "Data" is only filled once a
                // usable row has been found.
                var rs = form.DataSources.DataTables.Add("Query");

                QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
                // MSSQL connections use Query; every other database type uses HQuery.
                qm.CommandText = ConnectionHolder.DbType == DatabaseType.MSSQL ? Query : HQuery;
                // The DocEntry value is bound under the parameter name "DocEntry".
                qm.AddParameter(nameof(DocEntry), DocEntry);

                var sQuery = qm.GetPreparedSQL();
                rs.ExecuteQuery(sQuery);

                // When there are no rows, or the first row's DocEntry is empty or "0", "Data" is
                // left as it was. The finally block still unfreezes and shows the form.
                if (rs.Rows.Count == 0) return;
                var docEntry = rs.GetValue(nameof(DocEntry), 0).ToString();
                if (string.IsNullOrEmpty(docEntry) || docEntry == "0") return;

                // Only data, not the table layout, is serialised. The "Data" table's columns must
                // therefore match the query's columns by name.
                string xml = rs.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                // There is no catch here, so a failed query propagates only after the form has
                // been unfrozen and made visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
