/*
 * Handles item events for the actual-yield formula form, which edits formulas for the document
 * form that opened it. Pressing item "1" outside OK mode copies the four formula texts from the
 * form's user data sources into the ExtendedUDO stored for this form. For a manufacturing order,
 * it then evaluates them into four yield fields, loads the UDO onto the parent form and marks that
 * form as changed. Double-clicks on formula items are cancelled, and closing the form clears the
 * parent's ChildForm value.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventManagers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{

    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        [LogMethod]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        // In OK mode nothing was edited, so the press passes through without
                        // copying or recalculating anything.
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                        {
                            // If the resource stored under "UDO" for this FormUID is not an
                            // ExtendedUDO, the as-cast gives null and the first field write throws
                            // into the catch below, which cancels the press.
                            ExtendedUDO UDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                            string formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                            string iformula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                            string cformula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                            string sformula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                            // The formula texts are written for every UDO code; only the
                            // evaluation below depends on the code.
                            UDO.FieldDictionary["U_YieldFormula"].Value = formula;
                            UDO.FieldDictionary["U_ItemFormula"].Value = iformula;
                            UDO.FieldDictionary["U_ScrapFormula"].Value = sformula;
                            UDO.FieldDictionary["U_CoproductFormula"].Value = cformula;
                            // Only the manufacturing order UDO gets its yield values recalculated;
                            // other UDOs keep whatever yield values they already hold.
                            if (UDO.UDOCode == "DORBEFEN_ManufacOrd")
                            {
                                if (!string.IsNullOrEmpty(formula))
                                {
                                    // Each formula is passed with the field it targets, and the
                                    // four results come back in the same order: actual, item,
                                    // coproduct, scrap.
                                    var result = UDO.CalculateExpression(formula, "U_ActualYield", iformula, "U_ItemYield", cformula, "U_CoproductYield", sformula, "U_ScrapYield");
                                    // Results are checked one at a time, so a non-numeric second
                                    // result throws after U_ActualYield has already been set from
                                    // the first.
                                    if (!result.Item1.IsNumberValue)
                                    {
                                        // The empty second argument means this message carries no
                                        // part label, while the three below name the item,
                                        // coproduct or scrap part.
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", result.Item1.TextValue));
                                    }

                                    UDO.FieldDictionary["U_ActualYield"].Value = result.Item1.NumberValue;
                                    if (!result.Item2.IsNumberValue)
                                    {
                                        throw new Exception(
                                                            Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"),
                                                                                             result.Item2.TextValue));
                                    }

                                    UDO.FieldDictionary["U_ItemYield"].Value = result.Item2.NumberValue;
                                    if (!result.Item3.IsNumberValue)
                                    {
                                        throw new Exception(
                                                            Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"),
                                                                                             result.Item3.TextValue));
                                    }

                                    UDO.FieldDictionary["U_CoproductYield"].Value = result.Item3.NumberValue;
                                    if (!result.Item4.IsNumberValue)
                                    {
                                        throw new Exception(
                                                            Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"),
                                                                                             result.Item4.TextValue));
                                    }

                                    UDO.FieldDictionary["U_ScrapYield"].Value = result.Item4.NumberValue;
                                }
                                else
                                {
                                    // An empty main formula zeroes all four yields, even when the
                                    // item, coproduct or scrap formulas are filled in.
                                    UDO.FieldDictionary["U_ActualYield"].Value = 0.0;
                                    UDO.FieldDictionary["U_ItemYield"].Value = 0.0;
                                    UDO.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                    UDO.FieldDictionary["U_ScrapYield"].Value = 0.0;
                                }
                            }
                            // FatherUID holds the UID of the document form that opened this one,
                            // and the UDO is loaded back onto that form.
                            string uid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                            Form documentForm = ConnectionHolder.Application.Forms.Item(uid);
                            UDO.LoadToForm(documentForm);
                            // Switching the parent from OK to update mode makes the loaded values
                            // count as unsaved changes on that form.
                            if (documentForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                documentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure cancels the press and shows the message instead of
                        // rethrowing, so the form stays open with its entries intact.
                        SetBubbleEvent(false);
                        ExceptionHandler.DisplayException(ex.Message, ex, false);
                    }
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so it adds no handling of its own.
                throw;
            }
        }

        [LogMethod]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogMethod]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Any item whose UID ends in "Formula" has its double-click cancelled, for example
                // "Formula", "IFormula", "CFormula" and "SFormula".
                if (itemEvent.ItemUID.EndsWith("Formula"))
                    SetBubbleEvent(false);

            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogMethod]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string uid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                // Emptying ChildForm on the parent removes its record of this child form; if the
                // parent UID no longer resolves, the exception propagates from this handler.
                ConnectionHolder.Application.Forms.Item(uid).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogMethod]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The form type string is the same one given to EnableEvent above, so only events
                // from this form type are routed here.
                bool result = ("DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx);
                return result;

            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
