/*
 * Intercepts matrix link clicks and data-selector results on forms of type "721". A link in matrix
 * "13", column "1" opens the linked row's bill of materials when one exists. A data-selector
 * result either creates or opens a quality control test or pool.
 */
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using System;

using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent]
    [global::CylaLia.Core.UI.Attributes.ApplyFilter(new System.String[]{"721", "143"})]
    internal class GoodsReceiptEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
            {
                SAPbouiCOM.DBDataSource BomItem = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                // Matrix rows start at 1 and data source offsets at 0, so clicking row 3 reads
                // record 2; item code and revision come from the same record.
                string itemCode = BomItem.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                string revision = BomItem.GetValue("U_Revision", itemEvent.Row - 1).Trim();
                // When no bill of materials matches, the link keeps its default behaviour.
                if (Technology.BillOfMaterialExists("", itemCode, revision, false))
                {
                    FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                    // Cancelling the bubble stops the default link target from opening alongside
                    // the bill of materials form.
                    SetBubbleEvent(false);
                }

            }
        }

        public override void OnDataSelectionAfter(string FormUID, global::CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            // Acts only when a selector form id is stored and the event's form is of type "721".
            if (!string.IsNullOrEmpty(DataSelector.DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
            {

                if (evargs.Type == "DORBEFEN_CreateQCT")
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);

                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only events whose form type is "721" are claimed by this handler.
            return itemEvent.FormTypeEx == "721";
        }
    }
}
