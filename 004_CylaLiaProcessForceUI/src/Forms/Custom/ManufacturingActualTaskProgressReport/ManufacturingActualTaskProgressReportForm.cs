/*
 * Builds a read-only report of one manufacturing order's actual tasks. A query from a named
 * resource, filtered by DocEntry, fills a scratch table. Its rows are copied into the form's
 * "Data" table, which the "Rpt" grid shows, and each run start time is reformatted as a readable
 * time. The form is unfrozen and made visible on every exit, including when the query returns
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.BoObjectsService.Interfaces;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Technology;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Resources.Logistics.Order;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Resources.Technology;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport
{
    [LoadForm("DORBEFEN_MORATRpt"
   , @"UI/Forms/Custom/ManufacturingActualTaskProgressReport/DORBEFEN_ManufacturingActualTaskProgressReportForm.xml"
   , new string[] { "DORBEFEN_MORATRpt", "3" }
   , RequiredLicenceType.ProcessForce, RequiredLicenceType.ResourceCapacityPlanner
   )]
    public class ManufacturingActualTaskProgressReportForm : AbstractFormInitializer
    {
        /// <summary>The manufacturing order whose tasks the report shows (set by the order's right-click entry before it opens the report).</summary>
        public static int DocEntry { get; set; }

        public ManufacturingActualTaskProgressReportForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dt = form.DataSources.DataTables.Add("Query");
                QueryManager qm = new QueryManager();

                // These status-like combo columns show the description text instead of the stored
                // code.
                Grid grid = form.Items.Item("Rpt").Specific;
                (grid.Columns.Item("Stats") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Assigned") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("DownStatus") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;


                // The SQL comes from a named resource, and the order's entry is bound as the
                // docEntry parameter before the query runs.
                qm.CommandText = QueryResourceManager.GetResurce("ManufacturingActualTasksQuery");
                qm.AddParameter("docEntry", DocEntry);
                string query = qm.GetPreparedSQL();
                dt.ExecuteQuery(query);
                // With no rows, "Data" is left untouched, and the finally block still shows the
                // form.
                if (0 == dt.Rows.Count)
                {
                    return;
                }
                DataTable bundledDataTable = form.DataSources.DataTables.Item("Data");
                bundledDataTable.Rows.Clear();
                // Rows are moved as data-only XML, so "Data" keeps its own column definitions from
                // the form XML and takes values by matching column names.
                string s = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                bundledDataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, s);
                for (int i = 0; i < bundledDataTable.Rows.Count; i++)
                {
                    // U_RunStartTime holds a time encoded as a number. It is turned into a
                    // DateTime and written back as a time string in the user's SAP display format.
                    string timeItem = bundledDataTable.GetValue("U_RunStartTime", i);
                    var format = DateTimeFormattingSapSettings.InitializeFromUIConnection();
                    string items = DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(DateAndTimeConversionsToolClass.ConvertTimeAsNumberToDateTimeObject(timeItem), format);
                    bundledDataTable.SetValue("U_RunStartTime", i, items);
                }
                return;
            }
            finally
            {
                // This runs after both the early and the normal return, so the form is never left
                // frozen or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
