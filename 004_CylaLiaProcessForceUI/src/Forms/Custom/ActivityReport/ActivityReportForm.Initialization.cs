/*
 * Builds the related-activities report form from a query keyed by the static DocEntry and DocType
 * values. InitializeForm hides the form, sets five grid combo columns to show descriptions, runs
 * the query for the current database type into a new "Query" data table, and copies the result
 * into the "Data" table. When no activity is found, it shows a message and closes the form in the
 * finally block. Otherwise the form is made visible.
 */
using System;
using CylaLia.Core.Connection;
using XForms = SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport
{
    [LoadForm(@"UI/Forms/Custom/ActivityReport/DORBEFEN_ActivityReport.xml", new[] { "DORBEFEN_ActivRpt", "3" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.UserDefined)]
    public partial class ActivityReportForm
        : AbstractFormInitializer
    {
        // These static fields are shared by every instance. InitializeForm reads them as the
        // DocKey and DocType query parameters, so they must be set before the form opens.
        public static String DocEntry = "";
        public static String DocType = "";

        public ActivityReportForm(XForms.Application application)
            : base(application)
        { }

        public override void InitializeForm(XForms.Form form)
        {
          // Set before each early return, so the finally block closes the form only after it has
          // been made visible.
          bool closeForm = false;
            form.Visible = false;
            form.VisibleEx = false;

            try
            {
                XForms.DataTable table = form.DataSources.DataTables.Add("Query");

               CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();

                XForms.Item grdItem = form.Items.Item("Rpt");
                XForms.Grid grid = grdItem.Specific;
                (grid.Columns.Item("DurType") as XForms.ComboBoxColumn).DisplayType = XForms.BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Action") as XForms.ComboBoxColumn).DisplayType = XForms.BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("RecurPat") as XForms.ComboBoxColumn).DisplayType = XForms.BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Priority") as XForms.ComboBoxColumn).DisplayType = XForms.BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Closed") as XForms.ComboBoxColumn).DisplayType = XForms.BoComboDisplayType.cdt_Description;

                qm.CommandText = ConnectionHolder.DbType == DatabaseType.HANA ? HANAQuery : SQLQuery;
                qm.AddParameter("DocKey", DocEntry);
                qm.AddParameter("DocType", DocType);
                string sql = qm.GetPreparedSQL();
                table.ExecuteQuery(sql);

                // An empty result means there are no related activities, so the user gets a
                // message and the form is closed.
                if (table.Rows.Count == 0)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_RelatedActivitiesNotFound");
                    closeForm = true;
                    return;
                }
                // A single row with an empty or "0" ClgCode in its first row is treated the same
                // as no activities.
                var cellValue = table.GetValue("ClgCode", 0).ToString();

                if (string.IsNullOrEmpty(cellValue) || cellValue == "0")
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_RelatedActivitiesNotFound");
                    closeForm = true;
                    return;
                }

                // The rows are carried into the "Data" table through data-only XML.
                string xml = table.SerializeAsXML(XForms.BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(XForms.BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                form.Freeze(false);
                form.VisibleEx = true;
                if (closeForm)
                    form.Close();
            }
        }

        // The static constructor sets both fields to empty strings before the class is first used.
        static ActivityReportForm() {
            DocEntry = "";
            DocType = "";
        }
    }
}
