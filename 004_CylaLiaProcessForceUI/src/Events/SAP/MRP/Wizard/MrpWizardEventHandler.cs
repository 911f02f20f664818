/*
 * Handles item events for form type "65200". It cancels the form load when no default co-product
 * component is set, and redirects link presses in two matrices to a bill of materials form. For
 * column "4" of matrix "93" or "113", it reads that row's item code and checks through a query
 * whether the item has a product tree. If it does, it opens the item's default bill of materials,
 * or shows an error when there is none.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    using API.Core;

    [CylaLia.Core.UI.Attributes.EnableEvent("65200")]
    internal class MrpWizardEventHandler : ApplicationItemEvent
    {
        public MrpWizardEventHandler() : base()
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Items with an empty code or no product tree leave the bubble event alone, so the
            // default link target still opens.
            if (itemEvent.ItemUID == "93" && itemEvent.ColUID == "4")
            {
                string itemCode = (((Matrix)form.Items.Item("93").Specific).GetCellSpecific("4", itemEvent.Row) as EditText).Value;

                if (!string.IsNullOrEmpty(itemCode) && CheckProductTree(itemCode))
                {
                    string bomCode = OrderRecommendationValidator.GetBomDefaultCode(itemCode);

                    if (!string.IsNullOrEmpty(bomCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials, false);
                    else
                        StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_NoDefaultBomForItemError");

                    // This is cancelled whether or not a BOM code was found, so the default link
                    // never opens for an item with a product tree.
                    SetBubbleEvent(false);
                }
            }

            // This repeats the matrix "93" branch for matrix "113" and follows the same rules.
            if (itemEvent.ItemUID == "113" && itemEvent.ColUID == "4")
            {
                string itemCode = (((Matrix)form.Items.Item("113").Specific).GetCellSpecific("4", itemEvent.Row) as EditText).Value;

                if (!string.IsNullOrEmpty(itemCode) && CheckProductTree(itemCode))
                {
                    string bomCode = OrderRecommendationValidator.GetBomDefaultCode(itemCode);

                    if (!string.IsNullOrEmpty(bomCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials, false);
                    else
                        StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_NoDefaultBomForItemError");

                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Cancelling the load keeps the wizard closed until the global co-product component is
            // filled.
            if (!MrpTools.IsPOComponentFilled(PFGlobals.defaultCoProductComponent))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                SetBubbleEvent(false);
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65200";
        }

        private bool CheckProductTree(string itemCode)
        {
            var matrixWhereUsedRet = new MRPBaseQueries().CheckProductTree("", itemCode);
            try
            {
                if (matrixWhereUsedRet.RecordCount == 0)
                {
                    return false;
                }
                // This is true only when the first field of the first record is greater than zero.
                return matrixWhereUsedRet.Fields.Item(0).Value <= 0 ? false : true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The recordset is released on every path, including the early return and the
                // exception case.
                matrixWhereUsedRet.CleanMemory();
            }
        }
    }
}
