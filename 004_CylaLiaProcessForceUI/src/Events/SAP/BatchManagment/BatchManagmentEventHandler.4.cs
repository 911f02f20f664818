/*
 * Reacts to button presses on one form type. Pressing "1" in update mode sends each batch-and-row
 * pairing to AdditionalBatchDetailsGenerator, and pressing "36" passes the same pairings to the
 * batch selector through FormDataHolder and static fields on BachSelectorEventHandler. The before
 * handler sets state that the after handler reads, so both must run for the same press.
 * GetBatchesToUpdate builds the pairings for both paths.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchManagment
{
    [EnableEvent("65271")]
    public partial class BatchManagmentEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.Freeze(true);
            }
            finally
            {
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Captured here so the after handler acts on the mode the form had when pressed,
                // not the mode it is in afterwards.
                _Update = itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE;
            }

            if (itemEvent.ItemUID == "36")
            {
                FormDataHolder.SetResource(itemEvent.FormUID, "BatchList", GetBatchesToUpdate(itemEvent.CurrentForm));
                BachSelectorEventHandler.ParentFormUID = itemEvent.FormUID;
                BachSelectorEventHandler.ParentFormType = itemEvent.FormTypeEx;
                // This flag is true only during the press, because the after handler for "36" sets
                // it back to false.
                BachSelectorEventHandler.OpenGenerateBatches = true;
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && _Update)
            {
                try
                {
                    var batches = GetBatchesToUpdate(itemEvent.CurrentForm);
                    SynchronizeSAPToPFBatch(batches);
                }
                finally
                {
                    // Reset in finally so that a failed synchronization does not make the next
                    // press of "1" count as an update.
                    _Update = false;
                }
            }

            if (itemEvent.ItemUID == "36")
            {
                BachSelectorEventHandler.OpenGenerateBatches = false;
            }
        }

        private void SynchronizeSAPToPFBatch(List<Tuple<string, string>> lst)
        {
            foreach (var item in lst)
            {
                // The first argument is always the empty string, with one call per pair in matrix
                // row order.
                AdditionalBatchDetailsGenerator.SynchronizeSAPToPF(String.Empty, item.Item1, item.Item2);
            }
        }

        public List<Tuple<string, string>> GetBatchesToUpdate(Form frm)
        {
            Matrix oMatrix = null, oBatchMatrix = null;
            Items oItems = frm.Items;
            try
            {
                List<Tuple<string, string>> lst = new List<Tuple<string, string>>();

                oMatrix = oItems.Item("35").Specific;
                oBatchMatrix = oItems.Item("3").Specific;

                // Only the first selected row of matrix "35" is read, and any further selected
                // rows are ignored.
                int pos = oMatrix.GetNextSelectedRow();

                string batchCode = (oMatrix.GetCellSpecific(5, pos).Value).Trim();

                // Matrix rows are 1-based, so three rows give three pairs that all share the same
                // batchCode, and an empty matrix gives an empty list.
                for (int i = 1; i <= oBatchMatrix.RowCount; i++)
                {
                    string mnfSerial = oBatchMatrix.GetCellSpecific(2, i).Value;
                    lst.Add(new Tuple<string, string>(batchCode, mnfSerial));
                }

                return lst;
            }
            finally
            {
                // Runs on every exit, including when reading a cell throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix, oBatchMatrix, oItems);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form type 65271 is handled, which matches the EnableEvent attribute.
            return itemEvent.FormType == 65271;
        }
    }
}
