/*
 * Copies the series picked in a chooser grid back into its parent form. HandleEvent limits the
 * handler to forms of type DORBEFEN_MORSSCSC. Clicking item "1" reads the grid "dataView" and
 * finds the parent form through the UID stored under the "MORSelectorSC" resource. It then empties
 * the parent's "series" data table and refills it with the code and series of every row whose
 * choose column is "y". Pressing a cell in the choose column switches the chooser form to OK mode.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Packages;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelectorSelectionCriteria.Series
{
    [EnableEvent("DORBEFEN_MORSSCSC")]

    partial class SeriesChooserEventHandler : ApplicationItemEvent
    {
        private DataTable _dataTable;
        private Form _parentForm;

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("1")) {
                var dataTable = (itemEvent.CurrentForm.Items.Item("dataView").Specific as Grid).DataTable;
                // The count is taken once before the loop; the grid's rows are only read, so it
                // stays valid.
                var count = dataTable.Rows.Count;

                // The parent UID comes from shared FormDataHolder state, which must be set before
                // this click; the cast assumes it is a string.
                var parentUid = FormDataHolder.GetResource("MORSelectorSC", "parentID");
                Form parentForm = ConnectionHolder.Application.Forms.Item((string)parentUid);
                DataTable seriesTable = GetDateTableByFormAndUid(parentForm, "series");
                // Clearing first makes the result replace earlier selections rather than extend
                // them; with nothing chosen, the parent table ends up empty.
                seriesTable.Rows.Clear();

                for (int i = 0; i < count; i++) {
                    // Compared ignoring case, so "Y" counts too; the cast assumes the column holds
                    // strings.
                    if (((string)dataTable.GetValue("choose", i)).Equals("y",StringComparison.OrdinalIgnoreCase)) {
                        int code = (int)dataTable.GetValue("code", i);
                        string seriesName = (string)dataTable.GetValue("series", i);

                        seriesTable.Rows.Add();
                        // Rows.Count - 1 is the row just added; for example, with grid rows 0, 2
                        // and 5 chosen, they land at indexes 0, 1 and 2.
                        seriesTable.SetValue("code", seriesTable.Rows.Count - 1, code);
                        seriesTable.SetValue("series", seriesTable.Rows.Count - 1, seriesName);
                    }
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only presses in the choose column change the mode; presses in other columns leave it
            // as is.
            if (itemEvent.ColUID.Equals("choose")) {
                itemEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        private DataTable GetDateTableByFormAndUid(Form parentForm, string dataTableUid)
        {
            if (_dataTable != null) return _dataTable;
            try {
                return parentForm.DataSources.DataTables.Item(dataTableUid);
            }
            catch (Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        private Form GetParentForm(Form seriesChooserForm)
        {
            if (_parentForm != null) return _parentForm;
            string parentFormUid = seriesChooserForm.DataSources.UserDataSources.Item("parentUid").Value;
            try {
                return ConnectionHolder.Application.Forms.Item(parentFormUid);
            }
            catch (Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx.Equals("DORBEFEN_MORSSCSC"));
        }
    }
}
