/*
 * Handles the batch management form of type 65271. Before item "1" is pressed, it records in
 * _Update whether the form is in update mode. After the press, when that flag is set, it reads the
 * selected batch and every serial row and synchronizes each pair through
 * AdditionalBatchDetailsGenerator. Pressing item "36" stores the same pair list in FormDataHolder
 * under "BatchList" and sets static fields on BachSelectorEventHandler. OpenGenerateBatches is
 * cleared again after the press, so it is true only while item "36" is being handled.
 */
using CylaLia.Core.DI.Grid.CellInfos;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchManagment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65271")]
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

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The mode is captured before the press because the after-handler tests only
                // _Update, not the form's mode.
                _Update = itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }

            if (itemEvent.ItemUID == "36")
            {
                // The list is keyed by this form's UID, and the ParentFormUID and ParentFormType
                // statics identify which form it belongs to.
                Core.UI.Tools.FormDataHolder.SetResource(itemEvent.FormUID, "BatchList", GetBatchesToUpdate(itemEvent.CurrentForm));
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
                    // The list is read again after the press, so it reflects the matrices as they
                    // stand once the save has run.
                    var batchesToUpdate = GetBatchesToUpdate(itemEvent.CurrentForm);
                    SynchronizeSAPToPFBatch(batchesToUpdate);
                    
                }
                finally
                {
                    // The flag is reset in finally, so an exception during synchronization does
                    // not leave it set for the next press of item "1".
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
            // Each tuple is (batch number, serial), and SynchronizeSAPToPF is called once per
            // tuple with an empty string as its first argument.
            foreach (var item in lst)
            AdditionalBatchDetailsGenerator.SynchronizeSAPToPF(string.Empty, item.Item1, item.Item2);
        }

        /// <summary>
        /// Returns one tuple per row of matrix "3", each pairing that row's column 2 value with the
        /// single batch number taken from column 5 of the selected row in matrix "35". If matrix
        /// "3" has no rows, the list is empty.
        /// </summary>
        public List<Tuple<string, string>> GetBatchesToUpdate(SAPbouiCOM.Form frm)
        {
            SAPbouiCOM.Matrix matrixBatches = null;
            SAPbouiCOM.Matrix matrixSerialBatches = null;
            var items = frm.Items;

            try
            {
                var lst = new List<Tuple<string, string>>();
                matrixBatches = items.Item("35").Specific as SAPbouiCOM.Matrix;
                matrixSerialBatches = items.Item("3").Specific as SAPbouiCOM.Matrix;
                var selectedRow = matrixBatches.GetNextSelectedRow();
                var batchNumber = matrixBatches.GetCellSpecific(5, selectedRow).Value.ToString().Trim();
                // Matrix rows are 1-based, so the loop runs from 1 to RowCount inclusive.
                for (var i = 1; i <= matrixSerialBatches.RowCount; i++)
                {
                    var serial = matrixSerialBatches.GetCellSpecific(2, i).Value;
                    lst.Add(new Tuple<string, string>(batchNumber, serial));
                }
                return lst;
            }
            finally
            {
                // The COM wrappers for both matrices and the items collection are released whether
                // the read succeeds or throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixBatches, matrixSerialBatches, items);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 65271;
        }
    }
}
