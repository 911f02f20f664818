/*
 * Handles events on the form type named in the EnableEvent attribute. When item "1" is pressed
 * outside OK mode, it copies four formula texts from the form's user data sources into the UDO
 * stored for the form, computes four yields from them for manufacturing-order UDOs, and loads the
 * UDO into the parent form named by the "FatherUID" data source. Double-clicks on items whose UID
 * ends in "Formula" are cancelled. Closing the form clears the parent's "ChildForm" data source. A
 * UDO must already be stored with FormDataHolder under the key "UDO" for this form before the
 * press.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula {

[EnableEvent("DORBEFEN_ACTYFrm")]
public class ActualYieldFormulaEventHandler : ApplicationItemEvent {
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
        try {
            // Only a press of item "1" is processed; presses on other items bubble through
            // unchanged.
            if (itemEvent.ItemUID == "1") {
                try {
                    // In OK mode nothing is written back and the press continues normally.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) {

                    } else {
                        // The `as` cast yields null if the stored resource is not an ExtendedUDO.
                        var udo = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        var formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        var iformula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        var cFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        var sFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        // The formula texts are stored on the UDO whatever its code, so they reach
                        // the parent form even when no yields are computed.
                        udo.FieldDictionary["U_YieldFormula"].Value = formula;
                        udo.FieldDictionary["U_ItemFormula"].Value = iformula;
                        udo.FieldDictionary["U_ScrapFormula"].Value = sFormula;
                        udo.FieldDictionary["U_CoproductFormula"].Value = cFormula;

                        // Yields are calculated only for this UDO code; other UDOs just receive
                        // the formula texts.
                        if (udo.UDOCode == "DORBEFEN_ManufacOrd") {
                            if (!string.IsNullOrEmpty(formula)) {
                                // Each formula is passed with the name of the field that will hold
                                // its result. The four tuple items are read in the order actual,
                                // item, coproduct, scrap.
                                var result =
                                    udo.CalculateExpression(formula, "U_ActualYield", iformula,
                                        "U_ItemYield",
                                        cFormula, "U_CoproductYield", sFormula,
                                        "U_ScrapYield");

                                // Results are checked in order, and the first non-numeric one
                                // stops the handler. The message receives a translated label for
                                // the failing formula (empty for the main yield) plus the result's
                                // text.
                                if (!result.Item1.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError",
                                        new object[] { "", result.Item1.TextValue }));

                                udo.FieldDictionary["U_ActualYield"].Value = result.Item1.NumberValue;


                                if (!result.Item2.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError",
                                        new object[] { Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"),
                                        result.Item2.TextValue }));

                                udo.FieldDictionary["U_ItemYield"].Value = result.Item2.NumberValue;

                                if (!result.Item3.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError",
                                        new object[] { Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"),
                                        result.Item3.TextValue }));

                                udo.FieldDictionary["U_CoproductYield"].Value = result.Item3.NumberValue;

                                if (!result.Item4.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError",
                                        new object[] { Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"),
                                        result.Item4.TextValue }));

                                udo.FieldDictionary["U_ScrapYield"].Value = result.Item4.NumberValue;


                            } else {
                                // If the main yield formula is empty, all four yields are reset to
                                // zero, even when the other formulas have text.
                                udo.FieldDictionary["U_ActualYield"].Value = 0.0;
                                udo.FieldDictionary["U_ItemYield"].Value = 0.0;
                                udo.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                udo.FieldDictionary["U_ScrapYield"].Value = 0.0;
                            }
                        }

                        // The parent form is looked up by the UID kept in this form's data source,
                        // and the UDO values are loaded into it.
                        var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUid);
                        udo.LoadToForm(fatherForm);

                        // The parent is moved from OK to update mode so the loaded values count as
                        // pending changes.
                        if (fatherForm.Mode == BoFormMode.fm_OK_MODE) fatherForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                } catch (Exception ex) {
                    // Any failure cancels the press and shows the message, so the form stays as it
                    // is.
                    SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
            }
        } catch (Exception ex) {
            throw;
        }
    }

    public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) {
        try {
        } catch (Exception ex) {
            throw;
        }
    }


    public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) {
        try {
            // Cancelling the double-click blocks the default double-click handling for the formula
            // items.
            if (itemEvent.ItemUID.EndsWith("Formula")) SetBubbleEvent(false);
        } catch (Exception ex) {
            throw;
        }
    }

    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) {
        try {
            var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();

            var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUid);
            // Clearing "ChildForm" on the parent removes its reference to this form as it closes.
            fatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        } catch (Exception ex) {
            throw;
        }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent) {
        try {
            // Events are handled only for forms whose type matches the type in the EnableEvent
            // attribute.
            return ("DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx);
        } catch (Exception ex) {
            throw;
        }
    }
}
}
