/*
 * Handles item events on forms of type 721: a link pressed in column 1 of matrix 13 opens that
 * row's bill of materials when one exists for its item and revision, and data-selector results on
 * such a form create or open a quality control test or pool using the form's quality control data.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter("721", "143")]
    internal class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
            {
                var ds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                // The event row is one higher than the data source offset, so row 3 reads offset
                // 2; both values are trimmed before the lookup.
                var ItemCode = (ds).GetValue("ItemCode", itemEvent.Row - 1).Trim();
                var RevisionCode = (ds).GetValue("U_Revision", itemEvent.Row - 1).Trim();
                if (ItemUtils.Technology.BillOfMaterialExists("", ItemCode, RevisionCode))
                {
                    FormOpener.OpenBillOfMaterials(ItemCode, RevisionCode);
                    // Bubbling is turned off only after the bill opens; with no bill, the event
                    // passes on unchanged.
                    SetBubbleEvent(false);
                }
            }
        }

        [Log]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Selector results are acted on only while a selector form id is held and the event's
            // form is of type 721.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);
                }

                // These are two separate checks, so one selection can trigger only the action
                // whose type string it carries.
                if (evargs.Type == "DORBEFEN_OpenQCT") QualityControlTestTools.OpenQCTestOrPool(evargs);
            }
        }
        
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for type 721 forms and false for any other type.
            return itemEvent.FormTypeEx == "721";
        }
    }
}
