/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_PLCOPERDTLS". HandleEvent filters
 * incoming events to that form type, and the overridden callbacks then react to clicks, button
 * presses and grid link presses. Folder clicks switch the visible pane and the grid that form
 * settings apply to. Link buttons open related documents or master data built from the UDO
 * returned by PlanningCostingOperationDetailsForm.GetSourceUdo, while grid link columns turn the
 * clicked row's value into the key the target form expects. SetBubbleEvent(false) after opening a
 * form stops further handling of that press.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using ItemDetails = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs for every click on the form, and SwitchPanel ignores any item other
                // than the three folders, so a click on anything else only freezes and unfreezes
                // the form.
                Form oForm = itemEvent.CurrentForm;
                oForm.Freeze(true);
                SwitchPanel(ref itemEvent);
                oForm.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The source UDO is read before the item is checked, so every press on the form
                // fetches it, not only presses on link buttons.
                var morUDO = PlanningCostingOperationDetailsForm.GetSourceUdo();
                if (itemEvent.ItemUID.Equals("morLnkBtn"))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6",
                        morUDO.DocEntry.ToString(),
                        ObjectTypes.DORBEFEN_OMOR);
                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ItemUID.Equals("revLnkBtn"))
                {
                    // GetItemDetailCode maps the UDO's U_ItemCode to the key under which the
                    // DORBEFEN_1 master data form is opened.
                    var itemCode =
                        CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("",
                            morUDO.U_ItemCode);

                    FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode,
                        ObjectTypes.DORBEFEN_OIDT, false);
                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ItemUID.Equals("rtgLnkBtn"))
                {
                    // When U_RtgCode is empty, no form is opened, but the press is still
                    // suppressed below.
                    if (!string.IsNullOrEmpty(morUDO.U_RtgCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_13", morUDO.U_RtgCode,
                            ObjectTypes.DORBEFEN_ORTG, false);
                    }

                    SetBubbleEvent(false);

                    return;
                }

                if (itemEvent.ItemUID.Equals("itemLnkBtn"))
                {
                    // The bill of materials opens for the item and revision stored on the UDO.
                    // This is the last check, so no return is needed after it.
                    FormOpener.OpenBillOfMaterials(morUDO.U_ItemCode, morUDO.U_Revision, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // okBtn closes the form only in the After phase, once the press itself has been
                // processed.
                if (itemEvent.ItemUID.Equals("okBtn"))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only Grid items are handled. The "as" cast yields null for any other item type,
                // and the method then returns without suppressing the event.
                var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;
                if (matrix == null)
                {
                    return;
                }

                var dt = matrix.DataTable;
                if (itemEvent.ColUID.Equals("operCode"))
                {
                    // The value is read from the grid's DataTable at the clicked row, not from the
                    // displayed cell.
                    var code = dt.GetValue("operCode", itemEvent.Row);

                    // The grid shows U_OprCode, but the master data form is keyed by Code. The
                    // lookup therefore finds the @DORBEFEN_OOPR row whose U_OprCode matches and
                    // returns its Code.
                    var ID = QueryManager.ExecuteSimpleQuery<string>("",
                        "@DORBEFEN_OOPR", "Code", "U_OprCode", code);

                    FormOpener.OpenMasterDataForm("DORBEFEN_14", ID, ObjectTypes.DORBEFEN_OOPR);
                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ColUID.Equals("rscCode"))
                {
                    var code = dt.GetValue("rscCode", itemEvent.Row);
                    // Same mapping for resources: U_RscCode in the grid is turned into the Code
                    // key of @DORBEFEN_ORSC.
                    var ID = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC",
                        "Code", "U_RscCode", code);

                    FormOpener.OpenMasterDataForm("DORBEFEN_12", ID,
                        ObjectTypes.DORBEFEN_ORSC);
                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ColUID.Equals("itemCode"))
                {
                    var itemCode = dt.GetValue("itemCode", itemEvent.Row);
                    try
                    {
                        // The bill of materials opens only when GetBillOfMaterialCode returns at
                        // least one record. With zero records the event keeps bubbling, so the
                        // default link handling goes ahead. The using block disposes the recordset
                        // on both paths.
                        using (CTRecordset result = API.Tools.ItemUtils.Technology.GetBillOfMaterialCode("", itemCode))
                        {
                            if (result.RecordCount > 0)
                            {
                                // The revision comes from the item's default revision, not from
                                // the grid row.
                                string itemRevision = ItemDetails.GetDefaultRevision("", itemCode);
                                FormOpener.OpenBillOfMaterials(itemCode, itemRevision);
                                SetBubbleEvent(false);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // string.Equals compares ordinally and case-sensitively, so only the exact form
                // type string makes this handler process the event.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_PLCOPERDTLS");
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Maps folder01, folder02 and folder03 to pane levels 1, 2 and 3, pointing form settings
        /// at paRscTime, paMatCost and paRscCost respectively. For example, a click on folder02
        /// shows pane 2 and applies settings to paMatCost. Any other item leaves the form
        /// unchanged.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "folder01")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "paRscTime";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else
                {
                    if (itemEvent.ItemUID == "folder02")
                    {
                        form.Freeze(true);
                        form.Settings.MatrixUID = "paMatCost";
                        form.Settings.Enabled = true;
                        form.PaneLevel = 2;
                        form.Freeze(false);
                    }
                    else
                    {
                        if (itemEvent.ItemUID == "folder03")
                        {
                            form.Freeze(true);
                            form.Settings.MatrixUID = "paRscCost";
                            form.Settings.Enabled = true;
                            form.PaneLevel = 3;
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported on the status bar instead of being rethrown. A failed pane
                // switch therefore does not throw out of OnClickAfter, which goes on to unfreeze
                // the form.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long,
                    BoStatusBarMessageType.smt_Error);
            }
        }
    }
}
