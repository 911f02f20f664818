/*
 * Redirects a link pressed in column "6" of matrix "41" on inventory revaluation forms. The item
 * code is read from column 1 of the same row, and the item's default revision is looked up. If
 * that revision has a bill of material code, the bill of material form opens. Otherwise the item
 * master data form opens and searches for the item. The default link action is suppressed for that
 * column every time, and errors are shown on the status bar.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    internal class InventoryRevaluationEventHandler : ApplicationItemEvent
    {
        public InventoryRevaluationEventHandler()
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region Material ItemCode

                if (itemEvent.ItemUID == "41" && itemEvent.ColUID == "6")
                {
                    // GetCellSpecific takes the column and then the row, so this reads column 1 of
                    // the clicked row.
                    var itemCode = (((Matrix)itemEvent.CurrentForm.Items.Item("41").Specific).GetCellSpecific(1, itemEvent.Row) as EditText).Value;
                    // The return value of this call is what is passed on as the revision below.
                    var BoM = API.Tools.ItemUtils.ItemDetails.GetDefaultRevisionForItem("", itemCode, out var revision);
                    // With an empty item code or no default revision, neither form opens. The
                    // default link is still suppressed further down.
                    if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(BoM))
                    {
                        var Code = API.Tools.ItemUtils.Technology.GetBomCode("", itemCode, BoM);
                        if (!string.IsNullOrEmpty(Code))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", Code, API.Core.ObjectTypes.BillOfMaterial);
                        }
                        else
                        {
                            #region Prepare Item Details Form

                            var form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", "");
                            try
                            {
                                form.Freeze(true);
                                // Find mode, the item code written into item "5", and a click on
                                // item "1" together run a search for the item.
                                form.Mode = BoFormMode.fm_FIND_MODE;
                                ((form.Items.Item("5")).Specific as EditText).Value = itemCode;
                                form.Items.Item("1").Click();
                            }
                            finally
                            {
                                // The form is unfrozen in finally, so a failed step cannot leave
                                // it frozen.
                                form.Freeze(false);
                            }

                            #endregion Prepare Item Details Form
                        }
                    }
                    // Reached on every path through this column, including when no form opened.
                    SetBubbleEvent(false);
                }

                #endregion Material ItemCode
            }
            catch (Exception ex)
            {
                // An error also stops the default link action.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "70001";
        }
    }
}
