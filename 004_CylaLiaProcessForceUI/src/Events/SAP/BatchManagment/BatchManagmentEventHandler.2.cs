/*
 * Handles item events on form type 65271. Pressing item "1" in update mode collects the batch
 * rows, and once SAP has processed the press, each row is synchronized through
 * AdditionalBatchDetailsGenerator. The mode is recorded in _Update before the press because the
 * after-event reads it and then clears it. Pressing item "36" passes the batch list and the parent
 * form's identity to BachSelectorEventHandler through FormDataHolder and static fields.
 * OpenGenerateBatches stays raised only between that press's before and after events.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchManagment
{
    [EnableEvent("65271")]
    public partial class BatchManagmentEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Freeze(true);
            try
            {
            }
            finally
            {
                //unlock form
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Captured here because the after-event needs the mode as it was before SAP
                // handled the press.
                _Update = itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE;
            }

            if (itemEvent.ItemUID == "36")
            {
                FormDataHolder.SetResource(itemEvent.FormUID, "BatchList", GetBatchesToUpdate(itemEvent.CurrentForm));
                BachSelectorEventHandler.ParentFormUID = itemEvent.FormUID;
                BachSelectorEventHandler.ParentFormType = itemEvent.FormTypeEx;
                BachSelectorEventHandler.OpenGenerateBatches = true;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && _Update)
            {
                try
                {
                    var rows = GetBatchesToUpdate(itemEvent.CurrentForm);
                    SynchronizeSAPToPFBatch(rows);
                }
                finally
                {
                    // Cleared in finally so a failed synchronization does not leave the flag set
                    // for a later press.
                    _Update = false;
                }
            }

            if (itemEvent.ItemUID == "36")
            {
                BachSelectorEventHandler.OpenGenerateBatches = false;
            }
        }

        private void SynchronizeSAPToPFBatch(List<System.Tuple<string,string>> lst)
        {
            foreach (var item in lst)
            {
                AdditionalBatchDetailsGenerator.SynchronizeSAPToPF(string.Empty, item.Item1, item.Item2);
            }
        }

        public List<System.Tuple<string, string>> GetBatchesToUpdate(SAPbouiCOM.Form frm)
        {
            Matrix matrix = null;
            Matrix mSelectors = null;
            Items oItems = frm.Items;
            try
            {
                List<System.Tuple<string, string>> ret = new List<System.Tuple<string, string>>();

                matrix = (Matrix)oItems.Item("35").Specific;
                mSelectors = (Matrix)oItems.Item("3").Specific;
                // Only the first selected row of matrix "35" is read, and its trimmed column 5
                // value becomes the first element of every returned pair.
                int firstAffectedRow = matrix.GetNextSelectedRow();
                var pfUID = matrix.GetCellSpecific(5, firstAffectedRow).Value.Trim();

                // Matrix rows are 1-based, and each row of matrix "3" yields one pair with its
                // column 2 value, so an empty matrix gives an empty list.
                for (int i = 1; i <= mSelectors.RowCount; i++)
                {
                    var batch = mSelectors.GetCellSpecific(2, i).Value;
                    ret.Add(new System.Tuple<string, string>(pfUID, batch));
                }

                return ret;
            }

            finally
            {
                // Runs whether the reads succeed or throw, releasing the COM references taken
                // above.
                Memory.ReleaseComObject(matrix, mSelectors, oItems);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the form type named in the EnableEvent attribute.
            return itemEvent.FormType == 65271;
        }
    }
}
