/*
 * Runs a label print from the DORBEFEN_PrtParams form when its btnPrint button is pressed.
 * OnItemPressedAfter reads the colParamValue column of the form's dtPrintParams data table by row
 * position. Row 0 is the document entry, row 1 the report path, row 2 the number of copies, and
 * each later row an extra report parameter, kept in row order. After checking the row count and
 * parsing the copies, it passes these values to Printing.PrintLabel. Every other item event
 * override has an empty body, so the handler reacts to nothing else and cancels no event.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ReopenProductionOrder;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PostProduction;
using CylaLia.ProcessForce.API.Printing;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Item event handler for the print parameters form. Only the after handler for item presses
    /// does any work.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {

        }
        /// <summary>
        /// Every before handler from here down to OnGridSortBefore is empty, so this class runs no
        /// check ahead of any item event on the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnLostFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnComboSelectBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){ }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnDataSourceLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){ }
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormUnLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {}
        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormResizeBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){ }
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){ }
        public override void OnRightClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnMenuClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        /// <summary>
        /// The before hooks for form data add, update, delete and load are empty too, so saving on
        /// this form is not checked by this class.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormDataUpdateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){ }
        public override void OnFormDataDeleteBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnFormDataLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent){}
        public override void OnPickerClickedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnGridSortBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        /// <summary>
        /// Runs after the client has handled the press, so it cannot cancel the press. It only
        /// starts the print.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Presses on any other item of the form fall through with no action.
            if (itemEvent.ItemUID == "btnPrint")
            {
                // The table is looked up by its UID on the form that raised the event. Values are
                // read from the colParamValue column only.
                DataTable dtPrintParameters = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPrintParams");
                // Rows 0 to 2 are read by fixed position below, so the table must hold at least
                // three rows.
                if (dtPrintParameters.Rows.Count < 3)
                {
                    // With fewer than three rows the print is refused before any value is read, so
                    // the fixed-position reads below always stay inside the table.
                    StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }

                // Values are read by fixed position. For example, rows "15", "label.rpt" and "2"
                // give document entry 15, report path label.rpt and 2 copies.
                string docEntry = dtPrintParameters.GetValue("colParamValue", 0);
                string reportPath = dtPrintParameters.GetValue("colParamValue", 1);
                string copies = dtPrintParameters.GetValue("colParamValue", 2);
                List<string> reportParams = new List<string>();

                // Collects rows from index 3 onward in order. A table with five rows yields two
                // extra parameters (rows 3 and 4), and one with exactly three rows yields an empty
                // array.
                for (int i = 3; i < dtPrintParameters.Rows.Count; i++)
                {
                    // ToString keeps each extra value as text, and the report receives the values
                    // as an array in table order.
                    reportParams.Add(dtPrintParameters.GetValue("colParamValue", i).ToString());
                }
                // A copies value that is blank or not a whole number stops the print with an
                // error. The first argument is always an empty string.
                int copyCount;
                // int.TryParse with default settings accepts surrounding spaces and a leading
                // sign, so " 2 " gives 2 and "-1" gives -1, while "2.5" or "two" fail.
                if (!int.TryParse(copies, out copyCount))
                {
                    StatusBarTools.DisplayErrorMessage("Incorrect Parameters");
                    return;
                }
                // Apart from the parsed copy count, docEntry and reportPath are passed exactly as
                // read, with no trimming or checking in this method.
                Printing.PrintLabel(string.Empty, docEntry, reportPath, copyCount, reportParams.ToArray());
            }
        }

        /// <summary>
        /// All after handlers other than OnItemPressedAfter are empty, so a press of btnPrint is
        /// the only item event this form acts on.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnGotFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnLostFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnMatrixLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormUnLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormMenuHighLightAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnPrintAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnEditReportAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnRightClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnMenuClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        /// <summary>
        /// The after hooks for form data events are empty as well, so nothing on this form is saved
        /// or reloaded by this class.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnPickerClickedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }

        /// <summary>
        /// OnEveryEvent is empty, so no shared step runs for every event of this form.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }

        /// <summary>
        /// Routing filter: this handler receives events only from forms whose type is
        /// DORBEFEN_PrtParams.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The string comparison is ordinal, so the form type must match exactly, including
            // case.
            return itemEvent.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
