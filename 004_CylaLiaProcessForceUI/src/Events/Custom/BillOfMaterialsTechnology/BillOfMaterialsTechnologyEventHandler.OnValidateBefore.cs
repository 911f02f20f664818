/*
 * Checks grid edits on a bill-of-materials technology form before they are accepted, and vetoes
 * them with a status-bar error. On the operation grid, a negative overlay quantity is rejected. On
 * the two input/output selection grids, an edited ratio or quantity is applied to a bill of
 * materials built from the form. It is range-checked against the component's full quantity, its
 * companion column is recalculated, and the document is written back to the form. If the
 * component's rows then stray from the full quantity, the user can open a bind form that receives
 * its context through FormDataHolder.
 */
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using Connection = CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Calling SetBubbleEvent(false) anywhere below stops the edit from being accepted. The
        /// method keeps running afterwards, so every later step still executes.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);

            Form form = itemEvent.CurrentForm;
            // Only the operation grid takes this branch. Every other item falls to the else
            // branch, which filters further by change flag, column and grid ID.
            if (itemEvent.ItemUID == "OprGrd")
            {
                if (itemEvent.ColUID == "U_OprOverlayQty")
                {
                    DataTable dt = form.DataSources.DataTables.Item("OprGrdDT");
                    Grid GD = form.Items.Item(itemEvent.ItemUID).Specific;
                    // The event row is a grid row, so it is mapped to its data-table row before
                    // values are read.
                    int eventRowUDT = GD.GetDataTableRowIndex(itemEvent.Row);
                    // Zero is accepted here; only a strictly negative overlay quantity is
                    // rejected.
                    if ((double)dt.GetValue("U_OprOverlayQty", eventRowUDT) < 0)
                    {
                        base.SetBubbleEvent(false);
                        Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationOverlayValueValidation"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            else
            {
                // Nothing is checked unless the value was actually changed.
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ColUID == "U_Ratio" || itemEvent.ColUID == "U_Quantity")
                    {
                        if (itemEvent.ItemUID == "OBSelInGrd" || itemEvent.ItemUID == "OBSelOutGr")
                        {
                            double fullQuantity = 0;
                            Grid gridSel = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                            // Unlike the operation grid, this data table is taken from the grid
                            // itself, so both selection grids share this code.
                            DataTable dt = gridSel.DataTable;
                            int eventRowUDT = gridSel.GetDataTableRowIndex(itemEvent.Row);

                            // These four values identify one routing operation input/output row in
                            // the document. The direction text is converted by
                            // GetItemDirectionFormString so it can be compared with the document's
                            // value.
                            var rtgcode = dt.GetValue("U_RtgCode", eventRowUDT).Trim();
                            var rtgoprcode = dt.GetValue("U_RtgOprCode", eventRowUDT).ToString().Trim();
                            var direction = dt.GetValue("U_Direction", eventRowUDT).Trim();
                            var iOOPRcode = dt.GetValue("U_IOOprCode", eventRowUDT).ToString().Trim();
                            // change holds the newly entered value of whichever column was edited,
                            // either a ratio or a quantity.
                            double change = dt.GetValue(itemEvent.ColUID, eventRowUDT);

                            // A new bill of materials is filled from the current form so the edit
                            // can be applied to it and written back afterwards.
                            ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial BOM = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);

                            BOM.LoadFromForm(form);
                            // FirstOrDefault yields null when no document row matches all four
                            // keys.
                            var RoutingsOperationInputOutput = BOM.RoutingsOperationInputOutput
                                                                    .FirstOrDefault(p => p.U_RtgCode == rtgcode
                                                                                && p.U_RtgOprCode.ToString().Equals(rtgoprcode)
                                                                                && p.U_Direction == ManufacturingOrderOperationBindEventHandler.GetItemDirectionFormString(direction)
                                                                                && p.U_IOOprCode.ToString().Equals(iOOPRcode));

                            if (RoutingsOperationInputOutput != null)
                            {
                                // The row receives the typed value in the edited column; its
                                // companion column is set further down.
                                if (itemEvent.ColUID == "U_Quantity")
                                {
                                    RoutingsOperationInputOutput.U_Quantity = change;
                                }
                                else
                                {
                                    RoutingsOperationInputOutput.U_Ratio = change;
                                }
                            }

                            var udtItemType = dt.GetValue("U_ItemType", eventRowUDT).ToString().Trim();
                            var udtBaseLine = dt.GetValue("U_BaseLine", eventRowUDT).ToString().Trim();

                            // If parsing fails, baseLine stays -1 and ctype stays Out. These
                            // defaults are still used by the bind check after the form is
                            // reloaded.
                            int baseLine = -1;
                            ManufacturingComponentType ctype = ManufacturingComponentType.Out;

                            // Both the base line and the item type must parse, otherwise
                            // fullQuantity stays 0 and all range checks and recalculation are
                            // skipped.
                            if (int.TryParse(udtBaseLine, out baseLine) && ManufacturingOrderOperationBindEventHandler.GetManufacturingComponentType(udtItemType, out ctype))
                            {
                                fullQuantity = GetFullQuantityOfMOComponent(BOM, udtItemType, baseLine);

                                // A zero full quantity skips the block, which also keeps change /
                                // fullQuantity from dividing by zero.
                                if (fullQuantity != 0)
                                {
                                    if (itemEvent.ColUID == "U_Ratio")
                                    {
                                        // Ratios carry a 1% tolerance on each side. For example,
                                        // 1.005 passes, 1.02 is rejected, and -0.005 passes.
                                        if (change > 1.01)
                                        {
                                            Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            base.SetBubbleEvent(false);
                                        }
                                        else if (change < -0.01)
                                        {
                                            Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            base.SetBubbleEvent(false);
                                        }
                                    }
                                    else if (itemEvent.ColUID == "U_Quantity")
                                    {
                                        // The upper bound allows 1% over the full quantity, e.g.
                                        // up to 202 when fullQuantity is 200. The lower bound is
                                        // strictly 0, with no tolerance.
                                        if (change > fullQuantity * 1.01)
                                        {
                                            Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            base.SetBubbleEvent(false);
                                        }
                                        else if (change < 0)
                                        {
                                            Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            base.SetBubbleEvent(false);
                                        }
                                    }

                                    // The companion column is recalculated whether or not a check
                                    // above vetoed the event. With fullQuantity 200, a quantity of
                                    // 50 gives ratio 0.25, and a ratio of 0.4 gives quantity 80.
                                    if (itemEvent.ColUID == "U_Quantity")
                                    {
                                        // Without a matching row only the grid is recalculated.
                                        double ratio = change / fullQuantity;
                                        if (RoutingsOperationInputOutput != null)
                                            RoutingsOperationInputOutput.U_Ratio = ratio;
                                        dt.SetValue("U_Ratio", eventRowUDT, ratio);
                                    }
                                    else
                                    {
                                        // The ratio is scaled by the full quantity to give the
                                        // quantity written to the row and to the grid.
                                        double quantity = change * fullQuantity;
                                        if (RoutingsOperationInputOutput != null)
                                            RoutingsOperationInputOutput.U_Quantity = quantity;
                                        dt.SetValue("U_Quantity", eventRowUDT, quantity);
                                    }
                                }
                            }
                            (BOM as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

                            //Sprawdzenie czy potrzebny jest Bind operacji
                            if (BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).ToList().Count > 1)
                                if (BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).Sum(x => x.U_Ratio) < 0.99 || BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).Sum(x => x.U_Ratio) > 1.01
                                        || BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).Sum(x => x.U_Quantity) < fullQuantity * 0.99 || BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).Sum(x => x.U_Quantity) > fullQuantity * 1.01)
                                {
                                    // This runs only when the component has more than one row and
                                    // their ratios fall outside 0.99–1.01, or their quantities
                                    // fall outside ±1% of fullQuantity. For example, ratios 0.5
                                    // and 0.3 sum to 0.8, which triggers it. The dialog is offered
                                    // only when a matching row exists, because its IOOprCode is
                                    // stored below. A return value of 1 means the first button,
                                    // Yes, was pressed.
                                    if (RoutingsOperationInputOutput != null && Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_DoYouWantOpenAllBindedOperationForThisItem"), 2, Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption"), Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption")) == 1)
                                    {
                                        try
                                        {
                                            // The bind form is loaded by its dispatcher key, and
                                            // its MOorBOM data source is set to "BOM".
                                            var frm = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                                            frm.DataSources.UserDataSources.Item("MOorBOM").Value = "BOM";

                                            // The bind form is filled with the same component rows
                                            // the check above summed, plus the full quantity they
                                            // are measured against.
                                            ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(frm, BOM, BOM.RoutingsOperationInputOutput.Where(x => (x.U_ItemType == ctype && x.U_BaseLine == baseLine)).ToList(), fullQuantity);

                                            // Each resource is keyed by the new form's UniqueID,
                                            // which lets the bind form reach the parent form, this
                                            // bill of materials object, the edited grid row and
                                            // the IOOprCode of the changed row.
                                            FormDataHolder.SetResource(frm.UniqueID, "parentForm", itemEvent.CurrentForm.UniqueID);
                                            FormDataHolder.SetResource(frm.UniqueID, "BOM", BOM); //Bill Of Materials objec
                                            FormDataHolder.SetResource(frm.UniqueID, "editedRowGrid", eventRowUDT); //row number in the edited grid
                                            FormDataHolder.SetResource(frm.UniqueID, "editedRowUdo", RoutingsOperationInputOutput.U_IOOprCode); //IOOperationCode of the changed operation
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors are registered rather than rethrown, so the
                                            // validation event still completes.
                                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                                        }
                                    }
                                }
                        }
                    }
                }
            }
        }
    }
}
