/*
 * Fills a report grid with the actual tasks of one document: a query resource, given DocEntry as
 * its parameter, runs into a scratch "Query" table, and its rows are copied into "Data". Each
 * row's U_RunStartTime is then rewritten from a numeric time into a formatted time string. Three
 * combo columns show descriptions rather than codes. The finally block unfreezes and shows the
 * form on every path, including the early return when the query finds nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Resources.Technology;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport
{
    /// <summary>
    /// The form is bound to two form types, "DORBEFEN_MORATRpt" and "3".
    /// </summary>
    [LoadForm("UI/Forms/Custom/ManufacturingActualTaskProgressReport/DORBEFEN_ManufacturingActualTaskProgressReportForm.xml", new string[] { "DORBEFEN_MORATRpt", "3" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Base)]
    public class ManufacturingActualTaskProgressReportForm : AbstractFormInitializer
    {
        public ManufacturingActualTaskProgressReportForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Scratch table that holds the raw query result before it is copied into "Data".
                var query = form.DataSources.DataTables.Add("Query");
                QueryManager qm = new QueryManager();

                var procDetGrid = form.Items.Item("Rpt").Specific as Grid;

                (procDetGrid.Columns.Item("Stats") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (procDetGrid.Columns.Item("Assigned") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (procDetGrid.Columns.Item("DownStatus") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;

                qm.CommandText = QueryResourceManager.GetResurce("ManufacturingActualTasksQuery");
                qm.AddParameter("docEntry", DocEntry);

                string sqlxml = qm.GetPreparedSQL();

                query.ExecuteQuery(sqlxml);

                // With no rows, "Data" is left as it was, and the finally block still unfreezes
                // and shows the form.
                if (query.Rows.Count == 0)
                    return;

                var data = form.DataSources.DataTables.Item("Data");
                data.Rows.Clear();
                // Only row values are moved (dxs_DataOnly), so the query's columns have to match
                // those already defined on "Data".
                string xml = query.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                data.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // The stored numeric time is turned into a DateTime and then into a time
                    // string using the SAP formatting settings, and written back into the same
                    // cell.
                    string value = data.GetValue("U_RunStartTime", i);
                    DateTimeFormattingSapSettings sett = new DateTimeFormattingSapSettings();
                    string newValue = DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(DateAndTimeConversionsToolClass.ConvertTimeAsNumberToDateTimeObject(value), sett);
                    data.SetValue("U_RunStartTime", i, newValue);
                }
            }
            finally
            {
                // There is no catch, so an exception reaches the caller only after the form has
                // been unfrozen and shown.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
