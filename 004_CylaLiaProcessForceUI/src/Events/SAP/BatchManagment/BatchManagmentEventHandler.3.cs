/*
 * Handles SAP item events for form type 65271 by pairing a value from the selected row of matrix
 * "35" with each row code of matrix "3". When item "1" is pressed while the form is in update
 * mode, the after-event builds these pairs and passes each one to
 * AdditionalBatchDetailsGenerator.SynchronizeSAPToPF. When item "36" is pressed, the pairs are
 * stored as the form's "BatchList" resource and static fields on BachSelectorEventHandler are set,
 * and the after-event clears its OpenGenerateBatches flag. The _Update field carries the form mode
 * from the before-event to the after-event of the same press.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using SAPbouiCOM;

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
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        private bool _Update;

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The mode is taken in the before-event so that the after-event acts on the mode
                // the form had when the button was pressed.
                _Update = itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE;
            }

            if (itemEvent.ItemUID == "36")
            {
                FormDataHolder.SetResource(itemEvent.FormUID, "BatchList", GetBatchesToUpdate(itemEvent.CurrentForm));
                BachSelectorEventHandler.ParentFormUID = itemEvent.FormUID;
                BachSelectorEventHandler.ParentFormType = itemEvent.FormTypeEx;
                // This flag is true only between the before-event and the after-event of the same
                // press.
                BachSelectorEventHandler.OpenGenerateBatches = true;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && this._Update)
            {
                try
                {
                    var lst = this.GetBatchesToUpdate(itemEvent.CurrentForm);
                    this.SynchronizeSAPToPFBatch(lst);
                }
                finally
                {
                    // Reset in finally so that a failed sync cannot leave the flag set for a later
                    // press.
                    _Update = false;
                }
            }

            if (itemEvent.ItemUID == "36")
            {
                BachSelectorEventHandler.OpenGenerateBatches = false;
            }
        }

        private void SynchronizeSAPToPFBatch(List<Tuple<string,string>> lst)
        {
            foreach (var strings in lst)
            {
                AdditionalBatchDetailsGenerator.SynchronizeSAPToPF(string.Empty,strings.Item1,strings.Item2);
            }
        }

        public List<Tuple<string,string>> GetBatchesToUpdate(Form frm)
        {
            Matrix mtLeft = null;
            Matrix mtRight = null;
            Items tmpItems = frm.Items;
            try
            {
                List<Tuple<string, string>> result = new List<Tuple<string, string>>();
                mtLeft = tmpItems.Item("35").Specific;
                mtRight = tmpItems.Item("3").Specific;

                // Searching from 0 returns the first selected row, or -1 when no row is selected,
                // which gives an empty list.
                int leftIndex = mtLeft.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (leftIndex == -1)
                {
                    return result;
                }

                dynamic slobs = mtLeft.GetCellSpecific(5,leftIndex).Value.Trim();
                // Rows are 1-based; with a value "L1" and three right rows, the result holds three
                // pairs, ("L1", code1) through ("L1", code3).
                for (int rowIndex = 1; rowIndex <= mtRight.RowCount; rowIndex++)
                {
                    dynamic scode = mtRight.GetCellSpecific(2, rowIndex).Value;
                    result.Add(new Tuple<string, string>(slobs, scode));
                }
                return result;
            }
            finally
            {
                // Runs on the early return too.
                Memory.ReleaseComObject(mtLeft, mtRight, tmpItems);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 65271;
        }
    }
}
