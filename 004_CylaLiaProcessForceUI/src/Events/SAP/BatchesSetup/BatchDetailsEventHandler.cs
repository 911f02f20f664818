/*
 * Handles SAP Business One item events for form type "41" and tracks which item code and row of
 * matrix "3" the user is working on. The item code is read through BatchesSetupHelper when the
 * form loads, when it activates with no code yet, and when a row of matrix "35" is clicked, and
 * each new code is written to the form through SetItemCodeDs. Editing column "2" of matrix "3"
 * applies default batch statuses to that row. The revision choose-from-list is filtered by the
 * selected item code and fills the revision columns of the row it was opened from.
 */
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {   
        public BatchDetailsEventHandler()
            : base()
        {
            // _CurrRow starts at 1, the same value it is reset to whenever a row of matrix "35" is
            // clicked.
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The code is only read when none is held, so activating the form does not replace a
            // code picked by a click; a null result is still written before the exception is
            // thrown.
            if (_CurrItemCode == null || _CurrItemCode == "")
            {
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                if (_CurrItemCode == null)
                {
                    throw new System.Exception("GetItemCode method returns null.");
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only rows above zero are handled, so clicks on a matrix title row are ignored.
            if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
            {
                var s = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                // A null code keeps the previous item code, but _CurrRow is still reset to 1.
                if (s != null)
                {
                    _CurrItemCode = s;
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                }
                _CurrRow = 1;
                return;
            }
            else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
            {
                var items = itemEvent.CurrentForm.Items;
                var item = items.Item("3");
                var matrix = item.Specific as Matrix;
                // Clicks past the last row, such as row 6 when RowCount is 5, leave _CurrRow
                // unchanged.
                if (itemEvent.Row <= matrix.RowCount)
                {
                    _CurrRow = itemEvent.Row;
                }

                // The COM wrappers are released in reverse order of acquisition.
                Marshal.ReleaseComObject(matrix);
                Marshal.ReleaseComObject(item);
                Marshal.ReleaseComObject(items);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (! itemEvent.ItemChanged)
            {
                return;
            }
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetBubbleEvent(true);
            try
            {
                new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
            }
            catch (System.Exception e)
            {
                // A failed form update is reported on the status bar, and the rest of the load
                // setup still runs.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", e.Message);
            }

            // The item code comes from the upper selected row.
            _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
            BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

            BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, GetSelectedItemCode(form));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            // Only the first selected object is used, so only one revision code and description
            // are written into the row.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var retVal = itemEvent.FormTypeEx == "41";

            return retVal;
        }

        /// <summary>
        /// Returns the ItemCode from the "SBDR" data source for the first selected row of matrix
        /// "35", moving from the 1-based matrix row to the 0-based data source offset; row 3 reads
        /// offset 2. With no row selected it falls back to _CurrItemCode.
        /// </summary>
        string GetSelectedItemCode(Form form)
        {
            var items = form.Items;
            var item = items.Item("35");
            var matrix = item.Specific as Matrix;
            var datasource = form.DataSources;
            var dbDatasources = datasource.DBDataSources;
            var sbdrDatasource = dbDatasources.Item("SBDR");
            try
            {
                var selectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (selectedRow < 1)
                {
                    return _CurrItemCode;
                }
                return sbdrDatasource.GetValue("ItemCode", selectedRow - 1);
            }
            finally
            {
                // The finally block releases every COM object taken above on both return paths.
                Memory.ReleaseComObject(sbdrDatasource, dbDatasources, datasource, matrix, item, items);
            }
        }
    }
}
