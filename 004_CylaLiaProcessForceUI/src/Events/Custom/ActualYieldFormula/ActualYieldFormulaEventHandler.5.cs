/*
 * Copies formula text from a yield-formula dialog into the ExtendedUDO that the opener stored for
 * this form, and then loads that UDO back onto the opener (father) form. When the OK button is
 * pressed outside OK mode, the four trimmed formulas go into the UDO. For the DORBEFEN_ManufacOrd
 * UDO the four yields are also computed from them, then the UDO is pushed to the father form. The
 * father's UID comes from the dialog's "FatherUID" data source. Closing the dialog clears the
 * father's "ChildForm" link.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Exceptions.UDOExceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    /// <summary>
    /// HandleEvent below matches the same form type string, so the two literals must stay equal.
    /// </summary>
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the press is processed, so failures here can stop the dialog's own handling
        /// of the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // In the UI API, item "1" is the form's standard OK/Update button; presses on any
            // other item are ignored.
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing was edited, so the UDO and father form are left
                    // untouched.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // The "as" cast yields null if the stored resource is missing or of
                        // another type; the first FieldDictionary access then throws, and the
                        // catch below reports it.
                        ExtendedUDO extendedUDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        string formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string itemFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        string coproductFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string scrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        // The formula texts are written before validation, so they stay on the UDO
                        // even when a calculation below throws.
                        extendedUDO.FieldDictionary["U_YieldFormula"].Value = formula;
                        extendedUDO.FieldDictionary["U_ItemFormula"].Value = itemFormula;
                        extendedUDO.FieldDictionary["U_ScrapFormula"].Value = scrapFormula;
                        extendedUDO.FieldDictionary["U_CoproductFormula"].Value = coproductFormula;

                        //validation
                        if (extendedUDO.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!String.IsNullOrEmpty(formula))
                            {
                                // The formula and target field names are passed in pairs; Item1 to
                                // Item4 of the result line up with actual, item, coproduct and
                                // scrap yields in that order.
                                var calculation = extendedUDO.CalculateExpression(formula,
                                                                                  "U_ActualYield", itemFormula,
                                                                                  "U_ItemYield", coproductFormula,
                                                                                  "U_CoproductYield", scrapFormula,
                                                                                  "U_ScrapYield");
                                // Each result is checked and stored before the next is checked. If
                                // Item3 fails, for example, actual and item yields are already set
                                // on the UDO, but LoadToForm is never reached.
                                if (!calculation.Item1.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", calculation.Item1.TextValue));
                                }
                                extendedUDO.FieldDictionary["U_ActualYield"].Value = calculation.Item1.NumberValue;
                                if (!calculation.Item2.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), calculation.Item2.TextValue));
                                }
                                extendedUDO.FieldDictionary["U_ItemYield"].Value = calculation.Item2.NumberValue;
                                if (!calculation.Item3.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), calculation.Item3.TextValue));
                                }
                                extendedUDO.FieldDictionary["U_CoproductYield"].Value = calculation.Item3.NumberValue;
                                if (!calculation.Item4.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), calculation.Item4.TextValue));
                                }
                                extendedUDO.FieldDictionary["U_ScrapYield"].Value = calculation.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main formula resets all four yields to zero, even if
                                // the item, coproduct or scrap formulas have text.
                                extendedUDO.FieldDictionary["U_ActualYield"].Value = 0.0;
                                extendedUDO.FieldDictionary["U_ItemYield"].Value = 0.0;
                                extendedUDO.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                extendedUDO.FieldDictionary["U_ScrapYield"].Value = 0.0;
                            }
                        }

                        // For other UDO codes, no yields are computed, but the formulas are still
                        // loaded to the father form.
                        var fatherFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var formFather = ConnectionHolder.Application.Forms.Item(fatherFormUID);
                        extendedUDO.LoadToForm(formFather);
                        // Moving the father from OK to Update mode marks it as changed, so the
                        // loaded values can be saved.
                        if (formFather.Mode == BoFormMode.fm_OK_MODE)
                        {
                            formFather.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing father form, cancels the press and shows
                    // the message, leaving the dialog open.
                    SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Applies to every item whose UID ends in "Formula", such as the formula fields bound
            // above.
            if (itemEvent.ItemUID.EndsWith("Formula"))
            {
                SetBubbleEvent(false);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing the father's "ChildForm" value drops its link to this dialog once it
            // closes.
            var fatherFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            ConnectionHolder.Application.Forms.Item(fatherFormUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
        }
    }
}
