/*
 * Handles the events of a formula dialog that edits four formulas for a parent form's object.
 * Pressing item "1" outside OK mode copies the dialog's four formula texts into the object that
 * FormDataHolder keeps under this form's UID. For the "DORBEFEN_ManufacOrd" code, it also turns
 * those formulas into four yield values. It then loads the object into the parent form named by
 * the "FatherUID" data source and marks that form as changed. Closing the dialog clears the
 * parent's "ChildForm" link, and double-clicks on formula items are blocked.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.ProductionTree;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    /// <summary>
    /// Registers the handler for this form type; HandleEvent repeats the same form-type check for
    /// each event.
    /// </summary>
    [EnableEvent("DORBEFEN_ACTYFrm")]

    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "1" runs the copy and evaluation; presses on other items pass through
                // untouched.
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        // In OK mode the dialog holds no edits, so nothing is copied and the press
                        // goes ahead normally.
                        if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            var udo = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                            // The values are trimmed, so a formula made only of spaces counts as
                            // empty in the check below.
                            string formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                            string itemFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                            string coFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                            string scrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                            // The formula texts are stored for every object code, but only the
                            // manufacturing-order code evaluates them.
                            udo.FieldDictionary["U_YieldFormula"].Value = formula;
                            udo.FieldDictionary["U_ItemFormula"].Value = itemFormula;
                            udo.FieldDictionary["U_ScrapFormula"].Value = scrapFormula;
                            udo.FieldDictionary["U_CoproductFormula"].Value = coFormula;

                            if (udo.UDOCode == "DORBEFEN_ManufacOrd")
                            {
                                if (formula != string.Empty)
                                {
                                    // The formulas are passed in pairs with their target fields
                                    // (yield, item, coproduct, scrap), and Item1 to Item4 of the
                                    // result follow that same order.
                                    var calulation = udo.CalculateExpression(formula, "U_ActualYield", itemFormula,"U_ItemYield", coFormula, "U_CoproductYield", scrapFormula, "U_ScrapYield");
                                     // Each result is checked just before it is written, so an
                                     // error in a later part leaves the earlier yields already set
                                     // on the object. The message is built from a translated label
                                     // for the part, or "" for the overall yield, plus the
                                     // result's text.
                                     if (!calulation.Item1.IsNumberValue)
                                   throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", "", calulation.Item1.TextValue));
                                    udo.FieldDictionary["U_ActualYield"].Value = calulation.Item1.NumberValue;

                                    if (!calulation.Item2.IsNumberValue)
                                        throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), calulation.Item2.TextValue));
                                    udo.FieldDictionary["U_ItemYield"].Value = calulation.Item2.NumberValue;

                                    if (!calulation.Item3.IsNumberValue)
                                        throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), calulation.Item3.TextValue));
                                    udo.FieldDictionary["U_CoproductYield"].Value = calulation.Item3.NumberValue;

                                    if (!calulation.Item4.IsNumberValue)
                                        throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), calulation.Item4.TextValue));
                                    udo.FieldDictionary["U_ScrapYield"].Value = calulation.Item4.NumberValue;
                                }
                                else
                                {
                                    
                                    // When the main formula is empty, all four yields become 0.0,
                                    // even if the item, coproduct or scrap formulas are filled in.
                                    udo.FieldDictionary["U_ActualYield"].Value = 0.0;
                                    udo.FieldDictionary["U_ItemYield"].Value = 0.0;
                                    udo.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                    udo.FieldDictionary["U_ScrapYield"].Value = 0.0;
                                    
                                }
                            }

                            // The parent's form UID was stored in "FatherUID", and LoadToForm
                            // pushes the updated object values into that form.
                            var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                            var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUid);
                            udo.LoadToForm(fatherForm);
                            
                            // Only a parent in OK mode is moved to update mode, so it sees the
                            // change and saves it. A parent in any other mode keeps that mode.
                            if (fatherForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE  )
                            {
                                fatherForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // Cancelling the bubble stops item "1" from taking its default action, so
                        // the dialog stays open while the error is shown.
                        base.SetBubbleEvent(false);
                        CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
                    }
                   
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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

                // Any item whose UID ends in "Formula" (Formula, IFormula, CFormula, SFormula) has
                // its double-click cancelled before the default handling runs.
                if (itemEvent.ItemUID.EndsWith("Formula"))
                    base.SetBubbleEvent(false);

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
                var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();

                var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUid);
                // Clearing "ChildForm" drops the parent's reference to this dialog as it closes.
                fatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = "";

 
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

                // True only for events raised by this dialog's form type.
                return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
