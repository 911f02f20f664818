/*
 * Handles item events on the MRP wizard form, type 65200. Link presses in column 4 of matrices 93
 * and 113 are taken over for items that have a product tree. For such an item, its default bill of
 * materials opens through FormOpener, or a status bar message appears when it has none; the
 * default link action is cancelled in both cases. An empty cell or an item without a product tree
 * keeps the default behaviour. The form is blocked from loading unless MrpTools reports the PO
 * component as filled.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.Wizard
{
    [Core.UI.Attributes.EnableEvent("65200")]
    internal class MrpWizardEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent) => itemEvent.FormTypeEx == "65200";

        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // The two blocks differ only in the matrix UID; both read the item code from the
            // column with UID "4".
            if (itemEvent.ItemUID == "93" &&
                itemEvent.ColUID == "4")
            {
                var matrix = (Matrix) form.Items.Item("93").Specific;
                var editText = (EditText) matrix.GetCellSpecific("4", itemEvent.Row);
                var itemCode = editText.Value;
                if (!string.IsNullOrEmpty(itemCode) && CheckProductTree(itemCode))
                {
                    var bomCode = OrderRecommendationValidator.GetBomDefaultCode(itemCode);
                    if (!string.IsNullOrEmpty(bomCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode,
                            ObjectTypes.BillOfMaterials, false);
                    else
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_NoDefaultBomForItemError");
                    // Cancelled whether or not a BOM code was found, so the default item link
                    // never opens for an item that has a product tree.
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID == "113" &&
                itemEvent.ColUID == "4")
            {
                var matrix = (Matrix) form.Items.Item("113").Specific;
                var editText = (EditText) matrix.GetCellSpecific("4", itemEvent.Row);
                var itemCode = editText.Value;
                if (!string.IsNullOrEmpty(itemCode) && CheckProductTree(itemCode))
                {
                    var bomCode = OrderRecommendationValidator.GetBomDefaultCode(itemCode);
                    if (!string.IsNullOrEmpty(bomCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode,
                            ObjectTypes.BillOfMaterials, false);
                    else
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_NoDefaultBomForItemError");
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (!MrpTools.IsPOComponentFilled(""))
            {
                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Returns true when the first field of the first row is greater than 0. No rows, or any
        /// error while reading the field, give false.
        /// </summary>
        private bool CheckProductTree(string itemCode)
        {
            // The query runs before the try, so an error raised while executing it propagates
            // instead of becoming false.
            var cTRecordSet = new MRPBaseQueries().CheckProductTree(string.Empty, itemCode);
            try
            {
                if (cTRecordSet.RecordCount == 0) return false;
                return cTRecordSet.Fields.Item(0).Value > 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns, so the recordset's memory is
                // released even when the check fails.
                cTRecordSet.CleanMemory();
            }
        }
    }
}
