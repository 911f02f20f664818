/*
 * Validates edits on the bill-of-materials technology form before SAP Business One accepts them. A
 * negative operation overlay value in the operation grid is rejected. For a ratio or quantity edit
 * in the input or output selection grids, the form is loaded into a bill-of-materials document and
 * the matching routing operation row is updated. When the component's full quantity can be found,
 * the entered value is bounded against it and the paired field is recomputed, and then the
 * document is written back to the form. If the component is bound to several operations whose
 * ratios or quantities no longer add up to the whole, the user is offered a view of all of them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Data;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrderOperationBind;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Functions;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect wraps this handler with logging of entry, exit and exceptions.
        /// </summary>
        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form activeForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "OprGrd" && itemEvent.ColUID == "U_OprOverlayValue")
                {
                    var DT = activeForm.DataSources.DataTables.Item("OprGrdDT");
                    var OprGrd = ((Grid)activeForm.Items.Item(itemEvent.ItemUID).Specific);
                    // GetDataTableRowIndex maps the visible grid row to its data table row, which
                    // can differ once the grid is sorted or grouped.
                    if ((double)DT.GetValue("U_OprOverlayValue", OprGrd.GetDataTableRowIndex(itemEvent.Row)) < 0)
                    {
                        // Clearing the bubble event rejects the validation, so the user stays on
                        // the cell; the checks below still run for the same event.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationOverlayValueValidation"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }

                }

                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ColUID == "U_Ratio" || itemEvent.ColUID == "U_Quantity")
                    {

                        // Only the input and output selection grids carry routing operation
                        // bindings, so edits to ratio or quantity columns elsewhere are ignored.
                        if (itemEvent.ItemUID == "OBSelInGrd" || itemEvent.ItemUID == "OBSelOutGr")
                        {
                            var fullQuantity = 0M;
                            var grid = ((Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific);

                            var DT = grid.DataTable;
                            var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                            var rtgCode = DT.GetValue("U_RtgCode", rowIndex).Trim();
                            var rtgoprcode = DT.GetValue("U_RtgOprCode", rowIndex).ToString().Trim();
                            var direction = DT.GetValue("U_Direction", rowIndex).Trim();
                            var iOOPRcode = DT.GetValue("U_IOOprCode", rowIndex).ToString().Trim();
                            // The edited column is read back from the data table, so the grid has
                            // already stored the new value when this event fires.
                            var newValue = (decimal)DT.GetValue(itemEvent.ColUID, rowIndex);

                            // A blank document is filled from the whole form, so the edit can be
                            // applied to the model and the form refreshed from it afterwards.
                            IBillOfMaterial BOM = (IBillOfMaterial)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                            (BOM as UIUDOBean).LoadFromForm(activeForm);

                            // A binding row is identified by routing code, routing operation code,
                            // direction and input/output operation code together; the grid's
                            // direction text is converted to the enum before comparing.
                            var RowOperation = BOM.RoutingsOperationInputOutput.FirstOrDefault(p => p.U_RtgCode == rtgCode && p.U_RtgOprCode.ToString().Equals(rtgoprcode) && p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction) && p.U_IOOprCode.ToString().Equals(iOOPRcode));

                            // A missing match leaves the document unchanged here; the
                            // recalculation further down then writes only the grid.
                            if (RowOperation != null)
                            {
                                if (itemEvent.ColUID == "U_Quantity")
                                {
                                    RowOperation.U_Quantity = (double)newValue;
                                }
                                else
                                {
                                    RowOperation.U_Ratio = (double)newValue;
                                }
                            }

                            // The U_ItemType value is held in ItemCode, is used as the component
                            // key for the full quantity lookup, and is also converted to a
                            // component type.
                            var ItemCode = DT.GetValue("U_ItemType", rowIndex).ToString().Trim();
                            var baseLine = DT.GetValue("U_BaseLine", rowIndex).ToString().Trim();

                            int baseLineInt = -1;
                            ManufacturingComponentType manufacturingComponentType = ManufacturingComponentType.Component;

                            // With short-circuit evaluation, a baseline that does not parse skips
                            // the type conversion entirely, and TryParse then leaves baseLineInt
                            // at 0 rather than -1.
                            if (int.TryParse(baseLine, out baseLineInt) && ManufacturingComponentTypeConverter.Convert(ItemCode, out manufacturingComponentType))
                            {
                                fullQuantity = (decimal)BOM.GetFullQuantityOfMOComponent(ItemCode, baseLineInt);
                                // A zero full quantity skips both the bounds checks and the
                                // recalculation, which also keeps the division below from dividing
                                // by zero.
                                if (fullQuantity != 0)
                                {
                                    // The tolerance t loosens each bound; a ratio is accepted from
                                    // -t up to 1 + t, and a quantity up to fullQuantity × (1 + t).
                                    var tolerance = ItemUtils.GetMinQuantityValue();
                                    if (itemEvent.ColUID == "U_Ratio")
                                    {
                                        if (newValue > 1 + tolerance)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            SetBubbleEvent(false);
                                        }
                                        else if (newValue < -tolerance)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            SetBubbleEvent(false);
                                        }
                                    }
                                    else if (itemEvent.ColUID == "U_Quantity")
                                    {
                                        if (newValue > fullQuantity * (1 + tolerance))
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            SetBubbleEvent(false);
                                        }
                                        else if (newValue < -tolerance)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            SetBubbleEvent(false);
                                        }

                                    }

                                    // The paired value is recomputed whether or not the checks
                                    // above rejected the entry. For a full quantity of 10, a
                                    // quantity of 4 gives a ratio of 0.4, and a ratio of 0.25
                                    // gives a quantity of 2.5.
                                    if (itemEvent.ColUID == "U_Quantity")
                                    {
                                        // The ratio is written both to the document row, when one
                                        // matched, and to the grid, so the two stay in step until
                                        // the form is reloaded.
                                        var newRatio = newValue / fullQuantity;
                                        if (RowOperation != null)
                                            RowOperation.U_Ratio = (double)newRatio;
                                        DT.SetValue("U_Ratio", rowIndex, (double)newRatio);
                                    }
                                    else
                                    {
                                        var newquantity = newValue * fullQuantity;
                                        if (RowOperation != null)
                                            RowOperation.U_Quantity = (double)newquantity;
                                        DT.SetValue("U_Quantity", rowIndex, (double)newquantity);
                                    }

                                }
                            }

                            (BOM as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(activeForm);

                            // Sprawdzenie czy komponent ma dwie operacji i czy jeżeli sie zgadza abs od wszystkich wybranych wartości to 1 lub tyle ile w buildqunatity
                            if (BOM.RoutingsOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLineInt).ToList().Count > 1)
                            {
                                var miniMum = ItemUtils.GetMinQuantityValue();
                                // The sums must fall within 1 ± t for ratios and fullQuantity × (1
                                // ± t) for quantities. For example, two bindings with ratios 0.4
                                // and 0.5 sum to 0.9, which is outside the range for a small t, so
                                // the prompt appears.
                                var minMultiplied = 1 - miniMum;
                                var maxMultiplied = 1 + miniMum;
                                var checkRatio = BOM.RoutingsOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLineInt).Sum(q => (decimal)q.U_Ratio);
                                var checkQuantity = BOM.RoutingsOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLineInt).Sum(q => (decimal)q.U_Quantity);
                                // When fullQuantity stayed 0, both quantity bounds are 0, so any
                                // non-zero quantity sum fails this test.
                                if (checkRatio < minMultiplied || checkRatio > maxMultiplied || checkQuantity < fullQuantity * minMultiplied || checkQuantity > fullQuantity * maxMultiplied)
                                {
                                    // The message box has button 2, "No", as its default, and a
                                    // return value of 1 means the first button, "Yes", was
                                    // pressed; no prompt appears without a matched binding row.
                                    if (RowOperation != null && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_DoYouWantOpenAllBindedOperationForThisItem"),2, Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption"), Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption")) == 1)
                                    {
                                        // The report receives the in-memory document with the edit
                                        // already applied, along with the component's baseline,
                                        // type and routing code to select its bindings.
                                        OpenAllOperationsForComponentReport(itemEvent.CurrentForm.UniqueID, fullQuantity, itemEvent.ItemUID, rowIndex, BOM,  RowOperation.U_IOOprCode, baseLineInt, manufacturingComponentType, rtgCode);
                                    }
                                }
                            }


                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }
    }
}
