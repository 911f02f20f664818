/*
 * Handles events on form type 721. When a link in column 1 of matrix 13 is pressed, it reads that
 * row's item code and revision. If a matching bill of materials exists, it opens that bill and
 * stops the event from bubbling further. Data selector results on the same form either create or
 * open a quality control test or pool, depending on the selection type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.ProcessForce.API.UI;

using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter("721", "143")]
    class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
                {
                    var dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                    // Matrix rows count from 1 and data source offsets from 0, so pressing row 3
                    // reads offset 2.
                    var itemCode = dataSource.GetValue("ItemCode", itemEvent.Row-1).Trim();
                    var revision = dataSource.GetValue("U_Revision", itemEvent.Row-1).Trim();

                    // Without a matching bill for this item and revision, nothing here changes and
                    // the standard link handling goes ahead.
                    if (Technology.BillOfMaterialExists("", itemCode, revision, false))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        // Cancelling bubbling keeps the standard link action from also running
                        // after the bill of materials form opens.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // The form is looked up by the FormUID argument, so selections from other form
                // types are ignored, as are calls when no selector form is recorded.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        // The shared GoodsReceiptForm.QualityControlData is passed along with the
                        // selection arguments.
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);
                    }

                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only form type 721 is claimed, so every other form gets false.
                var isFormType = itemEvent.FormTypeEx == "721";
                return isFormType;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
