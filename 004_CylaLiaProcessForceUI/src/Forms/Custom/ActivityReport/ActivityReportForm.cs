/*
 * Shows the activities linked to one document in a report grid. InitializeForm hides the form and
 * picks a HANA or SQL query that is filtered by the static DocEntry and DocType. The result goes
 * into a "Query" table and is then copied into the form's "Data" table. If nothing usable comes
 * back, a status message is shown and the form closes. The finally block always unfreezes the form
 * and shows it again.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.FormEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Helpers;

using System;
using System.Data;
using DI_Core = CylaLia.Core.DI;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport {
    [LoadForm("DORBEFEN_ActivRpt", "UI/Forms/Custom/ActivityReport/DORBEFEN_ActivityReport.xml", new string[] { "DORBEFEN_ActivRpt", "3" }, RequiredLicenceType.ReportGenerator, RequiredLicenceType.ProcessForce)]
    public partial class ActivityReportForm : AbstractFormInitializer {
        public ActivityReportForm(Application application) : base(application) {
        }

        // Starts both filters as empty strings, so the query gets "" rather than null when no
        // caller has set them.
        static ActivityReportForm() {
            DocEntry = "";
            DocType = "";
        }

        public override void InitializeForm(Form form) {
            // Set by either early return and read in the finally block. The form is closed there
            // only after it has been made visible again.
            var CloseForm = false;
            form.Visible = false;
            form.VisibleEx = false;
            try {
                var table = form.DataSources.DataTables.Add("Query");

                QueryManager qm = new QueryManager();
                SAPbouiCOM.Grid grid = form.Items.Item("Rpt").Specific;

                (grid.Columns.Item("DurType") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;

                (grid.Columns.Item("Action") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("RecurPat") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Priority") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Closed") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;

                // Both query texts use the DocKey and DocType parameters added below.
                qm.CommandText = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA ? HANAQuery : SQLQuery;
                qm.AddParameter("DocKey", DocEntry);
                qm.AddParameter("DocType", DocType);
                string qSQL = qm.GetPreparedSQL();
                table.ExecuteQuery(qSQL);

                if (table.Rows.Count == 0) {
                    StatusBarTools.DisplayMessage("DORBEFEN_RelatedActivitiesNotFound");
                    CloseForm = true;
                    return;
                }

                // A returned row whose ClgCode is empty or "0" counts as having no activity, just
                // like an empty result.
                var clgCode = table.GetValue("ClgCode", 0).ToString();
                if (String.IsNullOrEmpty(clgCode) || clgCode == "0") {
                    StatusBarTools.DisplayMessage("DORBEFEN_RelatedActivitiesNotFound");
                    CloseForm = true;
                    return;
                }
                // Only the row data is serialized, so the "Data" table keeps its own column
                // definitions.
                var xmlData = table.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlData);
            } finally {
                // Runs on success, on both early returns and on exceptions.
                form.Freeze(false);
                form.VisibleEx = true;
                if (CloseForm) { form.Close(); }
            }
        }

    }
}
