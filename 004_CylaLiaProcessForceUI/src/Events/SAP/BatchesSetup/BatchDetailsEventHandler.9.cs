/*
 * Handles UI events for form type "41", keeping a current item code and a current row in sync with
 * what the user selects in matrices "35" and "3". On load the form is updated, the item code of
 * the upper selected row in "35" is read and written to a data source through the helper, and a
 * revision choose-from-list is attached to column "U_Revision" of matrix "3". Clicks on "35"
 * change the current item code, while clicks on "3" record the current row. The revision list is
 * filtered by the item code selected in "35", and the chosen revision is written back into matrix
 * "3".
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormBuilder.Events;
using CylaLia.ProcessForce.Database.DAO.Impl;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.FormBuilder.Builders;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("41")]
    class BatchDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
        {
            // The current row starts at 1, so the first row of matrix "3" counts as current before
            // any click.
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The item code is re-read from row 1 only when none is held yet. The helper writes
            // the value to the data source before the null check, so the exception is raised after
            // a null has already been written.
            if(_CurrItemCode==null || _CurrItemCode=="")
            {
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                if (_CurrItemCode == null)
                    throw new System.Exception("GetItemCode method returns null.");
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on rows of 0 or below are ignored for both matrices.
            if ( itemEvent.ItemUID == "35" && itemEvent.Row>0)
            {
                var itemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                // When no item code is found, the previous code is kept, but the current row is
                // still reset to 1.
                if(itemCode != null)
                {
                    _CurrItemCode = itemCode;
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                }
                _CurrRow = 1;
            }
            else if(itemEvent.ItemUID=="3" && itemEvent.Row>0)
            {
                var items = itemEvent.CurrentForm.Items;
                var matrixItem = items.Item("3");
                var matrix = matrixItem.Specific as Matrix;
                // A click past the last row, such as row 6 in a 5-row matrix, leaves the current
                // row unchanged.
                if(itemEvent.Row <= matrix.RowCount)
                {
                    _CurrRow = itemEvent.Row;
                }
                // Each Items, Item and Specific call yields a COM object, so all three are
                // released in reverse order of acquisition.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrix);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(matrixItem);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                // Default batch statuses are applied only after a changed value in column "2" of
                // matrix "3", and only for the edited row.
                if (itemEvent.ItemUID == "3")       //Matrix
                {
                    var colUID = itemEvent.ColUID;
                    if (colUID == "2")
                    {
                        BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetBubbleEvent(true);
            // A failed form update is reported in the status bar, and the rest of the setup still
            // runs.
            try
            {
                new Tools.FormUpdater.BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", ex.Message);
            }

            _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
            BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
            BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "3", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Conditions are set before the list opens, so it offers only revisions for the item
            // code currently selected in "35".
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, this.GetSelectedItemCode(form));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Nothing happens when the list closes without a selection.
            if(cflEvent!=null && cflEvent.SelectedObjects!=null && cflEvent.SelectedObjects.Rows.Count>0)
            {
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        var form = itemEvent.CurrentForm;
                        // Only the first selected object's code and description are used, even
                        // when several rows were chosen.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "3", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                        break;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == this.FormTypEx;
        }

        private string GetSelectedItemCode(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var matrixItem = items.Item("35");
            var matrix = matrixItem.Specific as Matrix;

            var dataSources = form.DataSources;
            var dbSources = dataSources.DBDataSources;
            var dbSource = dbSources.Item("SBDR");
            try
            {
                // GetNextSelectedRow gives a 1-based matrix row, while the data source offset is
                // 0-based, so row 3 reads offset 2.
                var selectedRow = matrix.GetNextSelectedRow();
                return dbSource.GetValue("ItemCode", selectedRow - 1);
            }
            finally
            {
                // The finally block releases all six COM objects even when GetValue throws.
                Memory.ReleaseComObject(dbSource, dbSources, dataSources, matrix, matrixItem, items);
            }
        }
    }
}
