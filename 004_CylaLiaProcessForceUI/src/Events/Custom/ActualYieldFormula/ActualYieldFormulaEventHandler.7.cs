/*
 * Handles the UI events of the child form of type "DORBEFEN_ACTYFrm", which edits four formulas on
 * behalf of a parent form. When item "1" is pressed outside OK mode, it copies the trimmed formula
 * texts from the form's user data sources into the ExtendedUDO that FormDataHolder keeps for this
 * form under "UDO". For the "DORBEFEN_ManufacOrd" UDO it also evaluates the formulas into four
 * yields. It then loads the UDO into the parent form named by the "FatherUID" data source. Closing
 * the form clears the parent's "ChildForm" value, and double clicks on formula items are blocked.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing is copied back, so the press goes ahead without touching
                    // the UDO or the parent form.
                    if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        // If no ExtendedUDO is stored for this form, the cast yields null and the
                        // next field access throws; the catch below reports that error and cancels
                        // the press.
                        ExtendedUDO actualYieldUDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        string yieldFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string itemsFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        string coProductFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string scrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        // Formula texts are stored even when empty, so clearing a field on this
                        // form also clears it in the UDO.
                        actualYieldUDO.FieldDictionary["U_YieldFormula"].Value = yieldFormula;
                        actualYieldUDO.FieldDictionary["U_ItemFormula"].Value = itemsFormula;
                        actualYieldUDO.FieldDictionary["U_ScrapFormula"].Value = scrapFormula;
                        actualYieldUDO.FieldDictionary["U_CoproductFormula"].Value = coProductFormula;

                        // Only this UDO code gets computed yields; for any other UDO only the
                        // formula texts are written.
                        if (actualYieldUDO.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(yieldFormula))
                            {
                                // Each formula is passed with the field it targets, and the
                                // results come back in the order yield, item, coproduct, scrap.
                                var ValueTuple = actualYieldUDO.CalculateExpression(yieldFormula, "U_ActualYield", itemsFormula, "U_ItemYield", coProductFormula, "U_CoproductYield", scrapFormula, "U_ScrapYield");

                                // Results are checked one at a time, so a failure part way leaves
                                // earlier yields assigned. For example, if Item1 is numeric and
                                // Item2 is text, U_ActualYield is updated but U_ItemYield and the
                                // later fields keep their old values.
                                if (!ValueTuple.Item1.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", ValueTuple.Item1.TextValue));
                                actualYieldUDO.FieldDictionary["U_ActualYield"].Value = ValueTuple.Item1.NumberValue;

                                if (!ValueTuple.Item2.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), ValueTuple.Item2.TextValue));

                                actualYieldUDO.FieldDictionary["U_ItemYield"].Value = ValueTuple.Item2.NumberValue;

                                if (!ValueTuple.Item3.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), ValueTuple.Item3.TextValue));
                                actualYieldUDO.FieldDictionary["U_CoproductYield"].Value = ValueTuple.Item3.NumberValue;

                                if (!ValueTuple.Item4.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), ValueTuple.Item4.TextValue));
                                actualYieldUDO.FieldDictionary["U_ScrapYield"].Value = ValueTuple.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty yield formula zeroes all four yields, even when the
                                // item, coproduct or scrap formulas are filled in.
                                actualYieldUDO.FieldDictionary["U_ActualYield"].Value = 0.0;
                                actualYieldUDO.FieldDictionary["U_ItemYield"].Value = 0.0;
                                actualYieldUDO.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                actualYieldUDO.FieldDictionary["U_ScrapYield"].Value = 0.0;
                            }
                        }

                        // The parent's form UID is kept on this child form so that changes can be
                        // written back to the parent.
                        string FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();

                        SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(FatherUID);
                        actualYieldUDO.LoadToForm(parentForm);

                        // Only OK mode is switched to update mode so the parent shows unsaved
                        // changes; other modes, such as add, are left as they are.
                        if (parentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

                    }

                }
                catch (Exception ex)
                {
                    // Any failure turns off bubbling so the press does not proceed; the child form
                    // keeps the entered formulas and the message is shown.
                    this.SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This matches any item whose UID ends in "Formula".
            if (itemEvent.ItemUID.EndsWith("Formula"))
            {
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string ParentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            // Clearing the parent's "ChildForm" value removes the parent's link to this child form
            // as it closes.
            ConnectionHolder.Application.Forms.Item(ParentFormUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms of the same type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ACTYFrm";
        }
    }
}
