/*
 * Handles events for forms of type DORBEFEN_ACTYFrm, which edit formulas for a parent form. When
 * item "1" is pressed outside OK mode, it reads four formula texts from this form's user data
 * sources and writes them into the UDO object that FormDataHolder holds under this form's UID. If
 * that UDO's code is DORBEFEN_ManufacOrd, it also computes four yield values. It then loads the
 * UDO into the parent form named by FatherUID and moves that form from OK mode to update mode.
 * Closing the form clears the parent's ChildForm value, and double clicks on items whose UID ends
 * in Formula are stopped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        [ExtendedLog]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing is copied back, so the parent form is left untouched.
                    if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        // If the resource is not an ExtendedUDO, ud is null and the first field
                        // access throws, which the catch below reports.
                        var ud = FormDataHolder.GetResource(FormUID, "UDO") as API.Core.ExtendedUDO;
                        var formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        var itemF = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        var coprodF = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        var scrapF = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        // The formula texts are stored for every UDO code, even when no yields are
                        // computed.
                        ud.FieldDictionary["U_YieldFormula"].Value = formula;
                        ud.FieldDictionary["U_ItemFormula"].Value = itemF;
                        ud.FieldDictionary["U_ScrapFormula"].Value = scrapF;
                        ud.FieldDictionary["U_CoproductFormula"].Value = coprodF;

                        // Yields are computed only for this UDO code, and other codes keep their
                        // existing yield fields.
                        if (ud.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(formula))
                            {
                                // The call returns one result per formula, paired with its target
                                // field. Results are checked in order, so the first non-numeric
                                // one aborts with its text. For example, if Item2 is text,
                                // U_ActualYield has already been set but U_ItemYield and the later
                                // yield fields keep their old values.
                                var result = ud.CalculateExpression(formula, "U_ActualYield", itemF, "U_ItemYield", coprodF, "U_CoproductYield", scrapF, "U_ScrapYield");

                                if (!result.Item1.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", result.Item1.TextValue));
                                ud.FieldDictionary["U_ActualYield"].Value = result.Item1.NumberValue;

                                if (!result.Item2.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), result.Item2.TextValue));
                                ud.FieldDictionary["U_ItemYield"].Value = result.Item2.NumberValue;

                                if (!result.Item3.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), result.Item3.TextValue));
                                ud.FieldDictionary["U_CoproductYield"].Value = result.Item3.NumberValue;

                                if (!result.Item4.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), result.Item4.TextValue));
                                ud.FieldDictionary["U_ScrapYield"].Value = result.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main formula resets all four yields to 0, even if the
                                // item, coproduct or scrap formulas are filled.
                                ud.FieldDictionary["U_ActualYield"].Value = 0d;
                                ud.FieldDictionary["U_ItemYield"].Value = 0d;
                                ud.FieldDictionary["U_CoproductYield"].Value = 0d;
                                ud.FieldDictionary["U_ScrapYield"].Value = 0d;
                            }
                        }


                        // FatherUID holds the UID of the parent form, which receives the updated
                        // UDO values.
                        var formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var f = ConnectionHolder.Application.Forms.Item(formUID);
                        ud.LoadToForm(f);

                        // Only a parent in OK mode is switched; a parent already in add or update
                        // mode keeps its mode.
                        if (f.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            f.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cancelling the bubble stops the default handling of the press after any
                    // failure, including a formula error.
                    SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
            }
        }

        [ExtendedLog]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtendedLog]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Matches on any item UID ending with Formula.
            if (itemEvent.ItemUID.EndsWith("Formula"))
                SetBubbleEvent(false);
        }

        [ExtendedLog]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Remove reference from father form
            var formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            // Empties the parent's ChildForm data source so it no longer refers to this form.
            ConnectionHolder.Application.Forms.Item(formUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        [ExtendedLog]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This type check decides whether the handler takes the event, and it matches the type
            // named in the attribute.
            var ret = itemEvent.FormTypeEx == "DORBEFEN_ACTYFrm";
            return ret;
        }

    }
}
