/*
 * Handles SAP UI events for form type "41", the batch details form. It keeps the item code of the
 * chosen row of matrix "35" in `_CurrItemCode` and in a data source through `BatchesSetupHelper`,
 * and tracks the clicked row of matrix "3" in `_CurrRow`. On load it updates the layout, reads the
 * item code from the upper selected row and attaches a revision choose-from-list to column
 * "U_Revision". Clicks on matrix "35" switch the item code. The revision list is filtered by that
 * code, and the picked code and description are written back into matrix "3".
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using System;
    using SAPbouiCOM;

    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("41")]
    class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
        {
            // Starts at 1 so the tracked row is usable before any row of matrix "3" is clicked.
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only an empty code is refilled, so a code set earlier by load or a click survives
            // reactivation. Row 1 is used here.
            if (_CurrItemCode == null || _CurrItemCode == "")
            {
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                // A null result still reaches `SetItemCodeDs` and then raises an exception.
                if(_CurrItemCode == null)
                {
                    throw new Exception(@"GetItemCode method returns null.");
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // `Row > 0` limits this to clicks on data rows of matrix "35".
            if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
            {
                string itemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                if (itemCode != null)
                {
                    _CurrItemCode = itemCode;
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                }
                // Picking another item resets the tracked detail row to 1.
                _CurrRow = 1; // set to default
                return;
            }

            if (itemEvent.ItemUID == "3" && itemEvent.Row > 0) // batches details matrix
            {
                Items items = itemEvent.CurrentForm.Items;
                Item itm = items.Item("3");
                Matrix matrix = itm.Specific as Matrix;
                if (itemEvent.Row <= matrix.RowCount) // sometimes Row is set higher than rows count, that causes ds exception when editing
                {
                    _CurrRow = itemEvent.Row;
                }
                // All three COM wrappers are released on each path through this branch, including
                // when the row is out of range.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrix);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation without a real change does nothing.
            if (!itemEvent.ItemChanged)
                return;

            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2") // status
            {
                // A changed status cell triggers default statuses for that same row.
                BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetBubbleEvent(true);
            // A layout update failure is reported on the status bar and does not stop the rest of
            // the load steps.
            try
            {
                var formUpdater = new CylaLia.ProcessForce.Tools.FormUpdater.BatchesSetupFormUpdater();
                formUpdater.UpdateForm(itemEvent.CurrentForm, "41");
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", new object[] { ex.Message });
            }

            // The item code comes from the topmost selected row of the upper matrix.
            _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
            BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
            BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);

            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            // Conditions are set only for the revision list, using the selected or current item
            // code.
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, GetSelectedItemCode(form));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            // Guards against a closed list with no selection. Only the first selected record,
            // index 0, is used.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0
                && cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc"
                    , itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to form type "41".
            return itemEvent.FormTypeEx == "41";
        }

        private string GetSelectedItemCode(Form form)
        {
            Items items = form.Items;

            SAPbouiCOM.Item itm = items.Item("35");
            SAPbouiCOM.Matrix matrix = itm.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSources ds2 = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = ds2.DBDataSources;
            SAPbouiCOM.DBDataSource ds = dbDataSources.Item(@"SBDR");
            try
            {
                // Rows are 1-based and the data source offset is 0-based, so a selected row 3
                // reads record 2. A result below 1 means no selection, and the stored code is
                // returned instead.
                int selectedItemCode = matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                if (selectedItemCode < 1)
                {
                    return _CurrItemCode;
                }

                string itemCode = ds.GetValue("ItemCode", selectedItemCode - 1);
                return itemCode;
            }
            finally
            {
                // Runs on both returns, releasing every COM object taken above.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { ds, dbDataSources, ds2, matrix, itm, items });
            }
        }
    }
}
