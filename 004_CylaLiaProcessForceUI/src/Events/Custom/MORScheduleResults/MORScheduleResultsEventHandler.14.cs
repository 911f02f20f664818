/*
 * Handles item events for a schedule-results form. One routine sets every row of a chosen grid
 * column to one value, and the other reruns scheduling for the form's stored model. The column
 * fill edits the grid's DataTable as serialized XML, so all cells change in one reload instead of
 * cell by cell. Rescheduling loads the model from the form, reschedules it and writes it back,
 * advancing a progress bar between steps.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using System.Linq;
using System.Xml.Linq;
using ConnectionHolder = CylaLia.Core.Connection.ConnectionHolder;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        #region ITEM EVENT

        /// <summary>
        /// Acts on whichever form is active at the time of the call, not on a form chosen by UID.
        /// </summary>
        private void FillColumnRows(string columnUid, string value)
        {
            var myform = ConnectionHolder.Application.Forms.ActiveForm;
            // Freezing stops redraws while the grid data is replaced, and the finally block
            // unfreezes the form even if loading throws.
            myform.Freeze(true);
            try
            {
                var oGrid = ((SAPbouiCOM.Grid)myform.Items.Item("9").Specific);
                int countRows = oGrid.Rows.Count;
                SAPbouiCOM.DataTable oDT = oGrid.DataTable;
                FastChechAll(oDT, columnUid, value, countRows);
            }
            finally
            {
                myform.Freeze(false);
            }
        }

        private void FastChechAll(SAPbouiCOM.DataTable dt, string columnUID, string value, int countRows)
        {
            // Only the data part is serialized, so the reload below replaces cell values and
            // leaves the column definitions as they are.
            var document = XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));

            foreach (var element in document.Descendants()
               .Where(element => element.Name == "Cell")
               .Where(element => (string)element.Element("ColumnUid") == columnUID))
            {
                // The matched "Cell" element belongs to the chosen column;
                // setting "Value" there changes that row's value for the chosen column.
                element.SetElementValue("Value", value);
            }
            var boundXml = document.ToString();
            // Loading the edited XML back writes every changed cell in a single call.
            dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, boundXml);
        }

        private static void Reschedule(string FormUID, PItemEvent itemEvent)
        {
            // The bar is created with five steps, and four NextPosition calls are made before
            // Stop.
            ProgressBarManager progressBar = new ProgressBarManager(CylaLia.Core.Connection.ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_Resheduling"), 5);
            try
            {
                // The model is looked up under the form's UID with the key "Model".
                ScheduleResultModel sr = FormDataHolder.GetResource(FormUID, "Model");
                progressBar.NextPosition();
                progressBar.NextPosition();
                sr.LoadFromForm(itemEvent.CurrentForm);
                progressBar.NextPosition();
                try
                {
                    sr.Reschedule(itemEvent.CurrentForm);
                }
                catch (CannotRescheduleManufacturingOrderNotCorrectStatusesException)
                {
                    //no need for more interaction with the user - MOR status changed and this info it visible on the schedule form
                }

                progressBar.NextPosition();
                sr.LoadToForm(itemEvent.CurrentForm);
                progressBar.Stop();
                // This message is shown even when the status exception above was caught.
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORSchRescheduled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            finally
            {
                // Dispose sits in finally, so the bar is released even when a step throws.
                progressBar.Dispose();
            }
        }

        #endregion ITEM EVENT
    }
}
