/*
 * Checks how a component's quantity and ratio are split across routing operations when item "1" is
 * pressed in update mode, then writes that split into the UDO held for the form and reloads the
 * parent form. Quantity and Ratio are summed over the "Data" table and checked against tolerance
 * bands built from the minimum quantity value. If the check passes, each row is copied onto its
 * matching UDO line and the parent is refreshed as either a manufacturing order or a bill of
 * materials. A failed check shows a status message and cancels the press, while missing data
 * throws a UDOException.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{  

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOOBREP")]
    partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the press is processed, so calling SetBubbleEvent(false) keeps the press
        /// from going any further.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("1") && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                // The total is parsed with the invariant culture, so it does not depend on the
                // user's locale.
                var totalQty = Convert.ToDecimal(itemEvent.CurrentForm.DataSources.UserDataSources.Item("TotalQty").ValueEx, System.Globalization.CultureInfo.InvariantCulture);
                // A total of zero still passes and is validated; only a negative total reaches the
                // throw at the end.
                if (totalQty >= 0)
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    decimal sumQty = 0;
                    decimal sumRatio = 0;
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        // The casts expect the Quantity and Ratio columns to return decimal
                        // values.
                        sumQty += (decimal)dataTable.GetValue("Quantity", i);
                        sumRatio += (decimal)dataTable.GetValue("Ratio", i);
                    }
                    var minQty = CylaLia.Core.DI.Tools.ItemUtils.GetMinQuantityValue();
                    // Example: with a minimum quantity of 0.001, the ratio sum must lie strictly
                    // between 0.999 and 1.001.
                    decimal minSumRatio = 1 - minQty;
                    decimal maxSumRatio = 1 + minQty;
                    int roundingNum = CylaLia.Core.DI.Tools.ItemUtils.GetQuantity_Precision();
                    // Example: a total of 10 with a minimum of 0.001 and a precision of 3 accepts
                    // sums from 9.999 to 10.001, both inclusive.
                    decimal minSumQty = Math.Round(totalQty - minQty, roundingNum);
                    decimal maxSumQty = Math.Round(totalQty + minQty, roundingNum);
                    // The ratio bounds are exclusive, but the quantity bounds are inclusive.
                    if (sumRatio > minSumRatio && sumRatio < maxSumRatio && sumQty >= minSumQty && sumQty <= maxSumQty)
                    {
                        // Without a UDO stored for this form, the update cannot be applied, and
                        // the else branch throws.
                        dynamic udo = GetUDOFromFormDataHolder(itemEvent.CurrentForm);
                        if (udo != null)
                        {
                            string compType = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CompType").Value;
                            string compLine = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CompLine").Value;
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                string routing = dataTable.GetValue("Routing", i);
                                string oprNo = dataTable.GetValue("RtgOprCode", i);
                                // Each table row is matched to a UDO line by routing, operation
                                // code, component line and component type. A row with no match
                                // throws, and lines already updated in earlier passes keep their
                                // new values.
                                var row = GetLineFromFormDataHolder2(itemEvent.CurrentForm, udo, routing, oprNo, compLine, compType);
                                if (row != null)
                                {
                                    row.U_Ratio = dataTable.GetValue("Ratio", i);
                                    row.U_Quantity = dataTable.GetValue("Quantity", i);
                                }
                                else
                                {
                                    throw new CylaLia.ProcessForce.API.Core.UDOException(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ErrorInComputing"), "DORBEFEN_ManufacOrd");
                                }

                            }
                            // The parent form's UID was stored as a resource under this form's
                            // UID.
                            string parentForm = (string)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                            var mainForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentForm);
                            try
                            {
                                // The parent stays frozen while it is reloaded, and the finally
                                // block unfreezes it and closes this form even if the reload
                                // throws.
                                mainForm.Freeze(true);
                                // "MO" stores the updated UDO back on the parent and reloads the
                                // in/out items for the selected operation. Any other value is
                                // treated as a bill of materials and loaded to the form directly.
                                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("MOorBOM").Value.Trim() == "MO")
                                {
                                    FormDataHolder.SetResource(parentForm, "udo", udo);
                                    ManufacturingOrderOperationBindEventHandler.LoadSelectedInOutItems(mainForm, udo, ManufacturingOrderOperationBindEventHandler.GetOperationSelectedRow(mainForm));
                                }
                                else
                                {
                                    (udo as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(mainForm);
                                    HandleAlreadyDisplayedValue(udo, mainForm, itemEvent.CurrentForm.UniqueID);
                                }
                                // Forcing update mode marks the parent as changed, so the new
                                // split can be saved there.
                                if (mainForm.Mode != SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                                {
                                    mainForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            finally
                            {
                                mainForm.Freeze(false);
                                itemEvent.CurrentForm.Close();
                            }
                        }
                        else
                        {
                            throw new CylaLia.ProcessForce.API.Core.UDOException(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ErrorInComputing"), "DORBEFEN_ManufacOrd");
                        }
                    }
                    else
                    {
                        // The ratio test runs first, so a sum outside the ratio tolerance is
                        // reported as a ratio problem; otherwise only the quantity failed and
                        // that is reported instead.
                        if (sumRatio <= minSumRatio || sumRatio >= maxSumRatio)
                            CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_SumIsNotEqual"), SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                        else
                            CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QtyIsNotEqual"), SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                        this.SetBubbleEvent(false);
                    }
                }                
                else
                {
                    throw new CylaLia.ProcessForce.API.Core.UDOException(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ErrorInComputing"), "DORBEFEN_ManufacOrd");
                }
            }
        }

    }
}
