/*
 * Handles item events for the actual-yield formula dialog, which edits a business object on behalf
 * of a parent form. Pressing item "1" outside OK mode copies four trimmed formula texts from the
 * dialog's user data sources into the ExtendedUDO stored under "UDO" for this form UID. For
 * manufacturing orders it also turns those formulas into four yield values. It then loads the
 * object into the parent form named by the "FatherUID" data source. Closing the dialog clears the
 * parent's "ChildForm" value, and double-clicks on formula items are suppressed.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ItemEvent;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ApplicationContext;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so renaming it means changing both
    /// places.
    /// </summary>
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        // In OK mode nothing was edited, so the press goes through without
                        // touching the object or the parent form.
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                        {
                            // If the stored resource is not an ExtendedUDO, the as-cast yields
                            // null and the first field write throws; the inner catch then cancels
                            // the press.
                            var debugBean = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                            var yieldFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                            var itemFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                            var bProductFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                            var scrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                            // The formula texts are written for every object type, but only
                            // manufacturing orders get computed yield values below.
                            debugBean.FieldDictionary["U_YieldFormula"].Value = yieldFormula;
                            debugBean.FieldDictionary["U_ItemFormula"].Value = itemFormula;
                            debugBean.FieldDictionary["U_ScrapFormula"].Value = scrapFormula;
                            debugBean.FieldDictionary["U_CoproductFormula"].Value = bProductFormula;
                            if (debugBean.UDOCode == "DORBEFEN_ManufacOrd")
                            {
                                if (!string.IsNullOrEmpty(yieldFormula))
                                {
                                    // The tuple items line up with the formula and field pairs in
                                    // argument order: Item1 actual, Item2 item, Item3 coproduct,
                                    // Item4 scrap.
                                    var yieldResult = debugBean.CalculateExpression(yieldFormula, "U_ActualYield", itemFormula, "U_ItemYield", bProductFormula, "U_CoproductYield", scrapFormula, "U_ScrapYield");
                                    // Each result is checked just before its field is written. If,
                                    // say, the coproduct formula fails, the actual and item yields
                                    // are already set on the object, but the parent form is not
                                    // reloaded.
                                    if (!yieldResult.Item1.IsNumberValue)
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", yieldResult.Item1.TextValue));
                                    debugBean.FieldDictionary["U_ActualYield"].Value = yieldResult.Item1.NumberValue;

                                    if (!yieldResult.Item2.IsNumberValue)
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), yieldResult.Item2.TextValue));
                                    debugBean.FieldDictionary["U_ItemYield"].Value = yieldResult.Item2.NumberValue;

                                    if (!yieldResult.Item3.IsNumberValue)
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), yieldResult.Item3.TextValue));
                                    debugBean.FieldDictionary["U_CoproductYield"].Value = yieldResult.Item3.NumberValue;

                                    if (!yieldResult.Item4.IsNumberValue)
                                        throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), yieldResult.Item4.TextValue));
                                    debugBean.FieldDictionary["U_ScrapYield"].Value = yieldResult.Item4.NumberValue;
                                }
                                else
                                {
                                    // An empty yield formula zeroes all four yields, even when the
                                    // item, coproduct or scrap formulas are filled in.
                                    debugBean.FieldDictionary["U_ActualYield"].Value = 0.0;
                                    debugBean.FieldDictionary["U_ItemYield"].Value = 0.0;
                                    debugBean.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                    debugBean.FieldDictionary["U_ScrapYield"].Value = 0.0;
                                }
                            }

                            var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                            var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUID);
                            // Loading writes the object's fields into the parent form.
                            debugBean.LoadToForm(fatherForm);
                            // An unchanged parent in OK mode is moved to update mode so the loaded
                            // values can be saved.
                            if (fatherForm.Mode == BoFormMode.fm_OK_MODE)
                                fatherForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the block above cancels the press of item "1", so its
                        // default action does not run, and the message is shown.
                        SetBubbleEvent(false);
                        ExceptionHandler.DisplayException(ex.Message, ex, false);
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
                // The match is by suffix, so "Formula", "IFormula", "CFormula" and "SFormula" all
                // have double-clicks cancelled.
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
                // Forms.Item is called with the stored parent UID; any exception it raises is
                // rethrown out of this handler.
                var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUID);
                fatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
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
                // Returns true only for events raised by this dialog's form type.
                return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
