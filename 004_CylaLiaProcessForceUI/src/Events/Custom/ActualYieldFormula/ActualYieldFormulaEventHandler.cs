/*
 * Handles events on the actual-yield formula form, a child window whose parent form UID is kept in
 * its FatherUID user data source. When item "1" is pressed outside OK mode, the four formula texts
 * are copied into the ExtendedUDO that FormDataHolder keeps for this form. Yields are evaluated
 * only for manufacturing orders, and the UDO is then loaded back into the parent form, which is
 * put into update mode. Any failure cancels the press and shows the message. Closing clears the
 * parent's ChildForm data source, and double-clicks on formula items are cancelled.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.FormFactories;
using CylaLia.ProcessForce.API.Core;

using SAPbouiCOM;

using Translation = CylaLia.Core.Translations.Translation;
using UDOBean = CylaLia.ProcessForce.API.Core.UDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    /// <summary>
    /// Only forms of type DORBEFEN_ACTYFrm reach this handler; HandleEvent below applies the same
    /// filter per event.
    /// </summary>
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "1" triggers the write-back; presses on other items pass through
                // untouched.
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        // In OK mode nothing has been edited, so the press goes on without
                        // touching the UDO or the parent form.
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                        {
                            // If no ExtendedUDO is registered under "UDO" for this form, egb is
                            // null and the first field write throws into the catch below.
                            ExtendedUDO egb = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                            // The values are trimmed, so a whitespace-only main formula counts as
                            // empty at the IsNullOrEmpty check.
                            string formulaValue = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                            string formulaIValue = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                            string formulaCValue = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                            string formulaSValue = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                            // The formula texts are stored on the order even when the UDO is not a
                            // manufacturing order; only the yield calculation is limited to
                            // DORBEFEN_ManufacOrd.
                            egb.FieldDictionary["U_YieldFormula"].Value = formulaValue;
                            egb.FieldDictionary["U_ItemFormula"].Value = formulaIValue;
                            egb.FieldDictionary["U_ScrapFormula"].Value = formulaSValue;
                            egb.FieldDictionary["U_CoproductFormula"].Value = formulaCValue;

                            if (egb.UDOCode == "DORBEFEN_ManufacOrd")
                            {
                                if (!string.IsNullOrEmpty(formulaValue))
                                {
                                    // One call evaluates all four formulas, each paired with its
                                    // target field name; the code reads Item1 to Item4 as actual,
                                    // item, coproduct and scrap yield.
                                    var result = egb.CalculateExpression(formulaValue, "U_ActualYield", formulaIValue, "U_ItemYield", formulaCValue, "U_CoproductYield", formulaSValue, "U_ScrapYield");
                                    // Each result is checked right before its field is written.
                                    // If, say, the coproduct formula fails, actual and item yields
                                    // are already set on the UDO, but scrap is skipped and the
                                    // parent form is not reloaded.
                                    if (!result.Item1.IsNumberValue)
                                    {
                                        // The actual-yield message passes an empty second
                                        // argument, while the other three pass a translated label
                                        // naming the failed formula.
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", result.Item1.TextValue));
                                    }

                                    egb.FieldDictionary["U_ActualYield"].Value = result.Item1.NumberValue;
                                    if (!result.Item2.IsNumberValue)
                                    {
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), result.Item2.TextValue));
                                    }

                                    egb.FieldDictionary["U_ItemYield"].Value = result.Item2.NumberValue;
                                    if (!result.Item3.IsNumberValue)
                                    {
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), result.Item3.TextValue));
                                    }

                                    egb.FieldDictionary["U_CoproductYield"].Value = result.Item3.NumberValue;
                                    if (!result.Item4.IsNumberValue)
                                    {
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), result.Item4.TextValue));
                                    }

                                    egb.FieldDictionary["U_ScrapYield"].Value = result.Item4.NumberValue;
                                }
                                else
                                {
                                    // An empty main formula resets all four yields to zero, even
                                    // when the item, coproduct or scrap formulas hold text; the
                                    // casts keep the stored values doubles.
                                    egb.FieldDictionary["U_ActualYield"].Value = (double)0;
                                    egb.FieldDictionary["U_ItemYield"].Value = (double)0;
                                    egb.FieldDictionary["U_CoproductYield"].Value = (double)0;
                                    egb.FieldDictionary["U_ScrapYield"].Value = (double)0;
                                }
                            }

                            // The parent form is found by the UID stored on this child form.
                            string fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                            Form mnoForm = ConnectionHolder.Application.Forms.Item(fatherUID);
                            // Pushes the UDO values into the parent's controls; switching OK to
                            // update mode marks the parent as changed so it has to be saved.
                            egb.LoadToForm(mnoForm);
                            if (mnoForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                mnoForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Cancelling the bubble stops the default handling of item "1" after an
                        // error.
                        SetBubbleEvent(false);
                        ExceptionHandler.DisplayException(ex.Message, ex, false);
                    }
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so anything thrown outside the inner block
                // reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Has no behaviour; click events pass through unaltered.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any item whose UID ends with "Formula" has its double-click cancelled.
                if (itemEvent.ItemUID.EndsWith("Formula"))
                {
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The parent's ChildForm link is cleared before this form closes; any exception in
                // the lookup is rethrown.
                var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                ConnectionHolder.Application.Forms.Item(fatherUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Case-sensitive match on FormTypeEx; false makes the handler ignore the event.
                return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
