/*
 * Handles SAP Business One item events for form type "41" and tracks the current item code and
 * matrix row in the base fields _CurrItemCode and _CurrRow. Each time the item code changes,
 * BatchesSetupHelper writes it into the form's data source. On load, the form is updated and given
 * an initial item code from its upper selected row. Clicks on item "35" switch the item code, and
 * clicks on matrix "3" move the current row. Changed values in column "2" of matrix "3" get
 * default batch statuses.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using System;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]
    partial class BatchDetailsEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public BatchDetailsEventHandler():base()
        {
            // Starts at row 1, the same row that a row change in item "35" resets to.
            base._CurrRow = 1;
        }

        #endregion Constructors

        #region Methods

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // An item code is only looked up when none is tracked yet. It is written to the
                // data source before the null check, so a null value is stored there before the
                // exception is thrown.
                if (_CurrItemCode == null || _CurrItemCode == "")
                {
                    _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    if (_CurrItemCode == null)
                    {
                        throw new Exception("GetItemCode method returns null.");
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row > 0 excludes header clicks. _CurrRow resets to 1 even when the clicked row
                // yields no item code.
                if (itemEvent.ItemUID == "35" && itemEvent.Row > 0)
                {
                    string ItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);
                    if (ItemCode != null)
                    {
                        _CurrItemCode = ItemCode;
                        BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                    }

                    _CurrRow = 1;
                }
                else if (itemEvent.ItemUID == "3" && itemEvent.Row > 0)
                {
                    Items items = itemEvent.CurrentForm.Items;
                    Item item = items.Item("3");
                    Matrix matrix = item.Specific as Matrix;
                    // A clicked row beyond RowCount leaves _CurrRow unchanged.
                    if(itemEvent.Row <= matrix.RowCount)
                    {
                        _CurrRow = itemEvent.Row;
                    }
                    // Releases the COM wrappers in the reverse order they were obtained.
                    Marshal.ReleaseComObject(matrix);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged limits the defaults to edits that actually altered the value.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
                {
                    BatchesSetupHelper.SetDefaultBatchStatuses(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SetBubbleEvent(true);
                try
                {
                    // A failed update is shown on the status bar but not rethrown, so item code
                    // setup and font sizing still run.
                    new BatchesSetupFormUpdater().UpdateForm(itemEvent.CurrentForm, "41");
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", exc.Message);
                }
        
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only form type "41", the same type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "41";
            
        }

        #endregion Methods
    }
}
