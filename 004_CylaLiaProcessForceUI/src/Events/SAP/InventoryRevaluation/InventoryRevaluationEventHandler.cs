/*
 * Redirects link-arrow clicks in column "6" of matrix "41" on form type "70001". If the row's item
 * has a default revision with a bill of materials, that bill of materials is opened. If not, the
 * item master form is opened and searched for the item code. The standard link action is cancelled
 * for every such click, even when nothing opens.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    internal class InventoryRevaluationEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "41" && itemEvent.ColUID == "6")
            {
                // The item code comes from column 1 of the clicked row.
                var itemCode = ((itemEvent.CurrentForm.Items.Item("41").Specific as Matrix).GetCellSpecific(1, itemEvent.Row) as EditText).Value;
                string itemName = string.Empty;
                var revN = ItemDetails.GetDefaultRevisionForItem(string.Empty, itemCode, out itemName);
                // An empty code or no default revision skips both branches.
                if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(revN))
                {
                    // A non-empty BOM code for this revision chooses the BOM form over the item
                    // master.
                    if (!string.IsNullOrEmpty(Technology.GetBomCode(string.Empty, itemCode, revN)))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revN, false);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        var itemTypeForm = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, string.Empty, string.Empty);
                        // The finally block unfreezes the form even if a control lookup below
                        // throws.
                        try
                        {
                            itemTypeForm.Freeze(true);
                            itemTypeForm.Mode = BoFormMode.fm_FIND_MODE;
                            (itemTypeForm.Items.Item("5").Specific as EditText).Value = itemCode;
                            // Clicking item "1" in find mode runs the search for the code just
                            // entered.
                            itemTypeForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                        }
                        finally
                        {
                            itemTypeForm.Freeze(false);
                        }
                    }
                }
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Handles only form type "70001", the same type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "70001";
        }
    }
}
