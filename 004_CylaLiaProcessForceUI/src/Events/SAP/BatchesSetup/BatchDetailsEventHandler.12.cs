/*
 * Tracks the current item code and batch row on the Batches Setup form (type 41). The handler
 * keeps _CurrItemCode and _CurrRow between events. On load it runs the form updater, then takes
 * the item code from the upper selected row and copies it to a data source. Activation fills the
 * item code from row 1 if it is still empty. Clicks on item 35 switch the current item and reset
 * the row to 1; clicks on matrix 3 record the clicked row when it lies within RowCount.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.XML;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.Core.Connection;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchesSetup
{
    [EnableEvent("41")]    //UDO ID of the Batches Setup window
    partial class BatchDetailsEventHandler : ApplicationItemEvent
    {
        public BatchDetailsEventHandler()
            : base()
        {
            // Matrix rows are 1-based, so the current row starts at the first row.
            _CurrRow = 1;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if ((_CurrItemCode == null) || (_CurrItemCode == ""))
            {
                // The item code is written to the data source before the null check, so a null is
                // passed to SetItemCodeDs before the exception is thrown.
                _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, 1);
                BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);

                if (_CurrItemCode == null)
                    throw new Exception("GetItemCode method returns null.");
            }
        }
        
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only positive row numbers, that is clicks on actual rows, change the current item.
            if ((itemEvent.ItemUID == "35") && (itemEvent.Row > 0))    //PForce Item accordion item
            {
                string lSub = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, itemEvent.Row);

                if (lSub != null)
                {
                    _CurrItemCode = lSub;
                    BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);
                }

                // The batch row resets to 1 even when no item code was found for the clicked row.
                _CurrRow = 1;
            }
            else if ((itemEvent.ItemUID == "3") && (itemEvent.Row > 0))    //Batches data table
            {
                SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                SAPbouiCOM.Item item = items.Item("3");
                SAPbouiCOM.Matrix ml = (SAPbouiCOM.Matrix)item.Specific;

                // For example, a click reported as row 5 on a 3-row matrix leaves _CurrRow at its
                // earlier value.
                if (itemEvent.Row <= ml.RowCount)
                    _CurrRow = itemEvent.Row;

                // The COM wrappers are released in reverse order of acquisition.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ml);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(items);
            }
        }
        
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetBubbleEvent(true);

            try
            {
                (new BatchesSetupFormUpdater()).UpdateForm(itemEvent.CurrentForm, "41");
            }
            catch (Exception lException)
            {
                // An updater failure is only shown on the status bar; the load goes on and the
                // item code is still set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchesSetup_FormUpdateError", lException.Message);
            }

            // The current item is taken from the upper selected row, not fixed to row 1 as on
            // activation.
            _CurrItemCode = BatchesSetupHelper.GetItemCode(itemEvent.CurrentForm, BatchesSetupHelper.GetUpperRowSelected(itemEvent.CurrentForm));
            BatchesSetupHelper.SetItemCodeDs(itemEvent.CurrentForm, _CurrItemCode);            

            // Font sizes are adjusted last, after the form updater has run.
            BatchesSetupHelper.UpdateFontSize(itemEvent.CurrentForm);
        } //OnFormLoadAfter

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "41");    //UDO ID
        }
    } //class BatchDetailsEventHandler
} //namespace BatchesSetup
