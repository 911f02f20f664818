/*
 * Handles item events for the actual-yield formula form, a child form whose parent form UID is
 * kept in its FatherUID user data source. When button "1" is pressed outside OK mode, the four
 * formula texts are copied into the ExtendedUDO stored for this form under "UDO". For
 * manufacturing orders the yields are computed, and the UDO is loaded back into the parent form,
 * which is moved to update mode. Closing the form clears the parent's ChildForm data source, and
 * double-clicks on formula items are suppressed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using ItemEvent = CylaLia.Core.UI.Events.ItemEvent;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.ProcessForce.API.Core;
using SapBO = CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [LogKind(LogLevel.Exception, 7500, 7599)]
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing has been edited, so the press passes through without
                    // touching the UDO or the parent form.
                    if(itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // The UDO must already be registered in FormDataHolder for this FormUID
                        // under "UDO"; if the cast yields null, the next field access throws and
                        // the catch below cancels the press.
                        SapBO.ExtendedUDO UDO = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "UDO") as SapBO.ExtendedUDO;
                        var formulaStr = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        var iFormulaStr = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        var cFormulaStr = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        var sFormulaStr = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                        // The formula texts are stored for every UDO type, but yields are computed
                        // only for manufacturing orders.
                        UDO.FieldDictionary["U_YieldFormula"].Value = formulaStr;
                        UDO.FieldDictionary["U_ItemFormula"].Value = iFormulaStr;
                        UDO.FieldDictionary["U_ScrapFormula"].Value = sFormulaStr;
                        UDO.FieldDictionary["U_CoproductFormula"].Value = cFormulaStr;

                        if(UDO.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(formulaStr))
                            {
                                // The four results come back in the order of the pairs passed:
                                // actual, item, coproduct, then scrap yield. The other formulas
                                // are passed even when empty, as long as the main formula has
                                // text.
                                var results = UDO.CalculateExpression(formulaStr, "U_ActualYield", iFormulaStr, "U_ItemYield", cFormulaStr, "U_CoproductYield", sFormulaStr, "U_ScrapYield");

                                // Each result is checked just before its field is set. If the
                                // third result fails, U_ActualYield and U_ItemYield are already
                                // set in the UDO, but the exception stops the load into the parent
                                // form.
                                if (!results.Item1.IsNumberValue)
                                {
                                    // The main formula's error passes an empty label, while the
                                    // later checks pass a translated label naming the failing
                                    // part.
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", results.Item1.TextValue));
                                }
                                    
                                UDO.FieldDictionary["U_ActualYield"].Value = results.Item1.NumberValue;

                                if (!results.Item2.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), results.Item2.TextValue));
                                }
                                    
                                UDO.FieldDictionary["U_ItemYield"].Value = results.Item2.NumberValue;

                                if (!results.Item3.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), results.Item3.TextValue));
                                }
                                    
                                UDO.FieldDictionary["U_CoproductYield"].Value = results.Item3.NumberValue;

                                if (!results.Item4.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), results.Item4.TextValue));
                                }
                                    
                                UDO.FieldDictionary["U_ScrapYield"].Value = results.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main yield formula resets all four yields to zero, even
                                // if the item, coproduct or scrap formulas contain text.
                                UDO.FieldDictionary["U_ActualYield"].Value = 0d;
                                UDO.FieldDictionary["U_ItemYield"].Value = 0d;
                                UDO.FieldDictionary["U_CoproductYield"].Value = 0d;
                                UDO.FieldDictionary["U_ScrapYield"].Value = 0d;
                            }
                        }

                        string caller = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        SAPbouiCOM.Form callingForm = ConnectionHolder.Application.Forms.Item(caller);
                        UDO.LoadToForm(callingForm);

                        // Only OK mode is switched, so a parent in add mode keeps its mode while
                        // still marking loaded changes as unsaved.
                        if (callingForm.Mode == BoFormMode.fm_OK_MODE)
                            callingForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    
                }
                catch(Exception e)
                {
                    // Cancelling the event keeps the formula form open, so the user can correct
                    // the formula after seeing the message.
                    SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(e.Message, e, false);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This matches every item whose UID ends in "Formula", including IFormula, CFormula
            // and SFormula, and stops their default double-click handling.
            if(itemEvent.ItemUID.EndsWith("Formula"))
                SetBubbleEvent(false);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //Inform Parent Form About Closing
            string caller = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            SAPbouiCOM.Form callingForm = ConnectionHolder.Application.Forms.Item(caller);
            // Emptying ChildForm on the parent removes its reference to this form. This runs
            // before the close completes and is not guarded by the form mode.
            callingForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            // Only forms of type DORBEFEN_ACTYFrm are routed to this handler.
            result = ("DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx);
            return result;
        }

    }
}
