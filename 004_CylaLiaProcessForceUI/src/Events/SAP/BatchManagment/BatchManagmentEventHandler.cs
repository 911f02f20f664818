/*
 * Handles item events for form type 65271. Before item "36" is pressed it stores the collected
 * batch pairs under "BatchList" and sets static fields on the batch selector handler, clearing its
 * flag after the press. A press of item "1" in update mode, noted before the press in _Update,
 * syncs each collected pair afterwards.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchManagment
{
    using System.Collections.Generic;

    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Generators;
    using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;

    using SAPbouiCOM;

    using Item = SAPbouiCOM.Item;

    [EnableEvent("65271")]
    public partial class BatchManagmentEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Freeze(true);
            itemEvent.CurrentForm.Freeze(false);
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Read before the press so the after-handler acts on the mode the form had when it
                // was pressed.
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
                    List<System.Tuple<string, string>> lst = GetBatchesToUpdate(itemEvent.CurrentForm);
                    SynchronizeSAPToPFBatch(lst);
                }
                finally
                {
                    // Reset in finally so a failed synchronization does not leave the flag set for
                    // a later press.
                    _Update = false;
                }
            }
            if (itemEvent.ItemUID == "36")
            {
                BachSelectorEventHandler.OpenGenerateBatches = false;
            }
        }

        private void SynchronizeSAPToPFBatch(List<System.Tuple<string, string>> lst)
        {
            foreach (System.Tuple<string, string> item in lst)
            {
                AdditionalBatchDetailsGenerator.SynchronizeSAPToPF(string.Empty, item.Item1, item.Item2);
            }
        }

        public List<System.Tuple<string, string>> GetBatchesToUpdate(Form frm)
        {
            Matrix matBatches = null, matPF = null;
            Items items = frm.Items;
            try
            {
                List<System.Tuple<string, string>> lst = new List<System.Tuple<string, string>>();
                matBatches = items.Item("35").Specific;
                matPF = items.Item("3").Specific;
                // Only the first selected row of matrix "35" is used, and its column 5 value
                // becomes the first element of every pair.
                int row = matBatches.GetNextSelectedRow();
                string pfBatch = matBatches.GetCellSpecific(5, row).Value.Trim();
                // Matrix rows are 1-based, so the loop runs to RowCount inclusive; three rows in
                // matrix "3" give three pairs sharing one first value.
                for (int i = 1; i <= matPF.RowCount; i++)
                {
                    string sapBatch = matPF.GetCellSpecific(2, i).Value;
                    lst.Add(new System.Tuple<string, string>(pfBatch, sapBatch));
                }

                return lst;
            }
            finally
            {
                // Runs on success and on exceptions, so the COM wrappers are released either way.
                Memory.ReleaseComObject(matBatches, matPF, items);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits handling to the form type also named in the EnableEvent attribute.
            return itemEvent.FormType == 65271;
        }
    }
}
