/*
 * Takes over link-button clicks on one matrix column of the revaluation form. It finds the row
 * item's default revision and that revision's bill of materials code, then opens the bill of
 * materials master data form. If no code is found, it opens the item master form in find mode and
 * searches for the item. Whenever the item and column match, SetBubbleEvent(false) blocks the
 * default link action, even if nothing was opened.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")] // Inventory Revaluation 70001 SAP
    internal class InventoryRevaluationEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "41" && itemEvent.ColUID == "6")
            {
                // The item code comes from matrix column 1 of the clicked row, read as an
                // EditText.
                var itemCode = (itemEvent.CurrentForm.Items.Item("41").Specific as Matrix).GetCellSpecific(1, itemEvent.Row) as EditText;
                string source = string.Empty;
                // The revision lookup runs before the item code is checked for emptiness, so it
                // also runs for an empty code.
                var revCode = ItemDetails.GetDefaultRevisionForItem(string.Empty, itemCode.Value, out source);
                // Both an item code and a revision are needed; if either is empty, no form opens,
                // but the default action is still blocked below.
                if (!string.IsNullOrEmpty(itemCode.Value) && !string.IsNullOrEmpty(revCode))
                {
                    string bomCode = Technology.GetBomCode(string.Empty, itemCode.Value, revCode);
                    if (!string.IsNullOrEmpty(bomCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial, false);
                    }
                    else
                    {
                        var form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", "");
                        try
                        {
                            // Freeze stops redrawing while the search field is filled; finally
                            // unfreezes the form even if setting the value or clicking throws.
                            form.Freeze(true);
                            form.Mode = BoFormMode.fm_FIND_MODE;
                            (form.Items.Item("5").Specific as EditText).Value = itemCode.Value;
                            // Clicking item 1 while in find mode runs the search for the code just
                            // entered.
                            form.Items.Item("1").Click();
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "70001";
    }
}
