/*
 * Handles the formula child form. When item "1" is pressed and the form is not in OK mode, four
 * trimmed formula texts are copied into an ExtendedUDO that FormDataHolder keeps under this form's
 * UID. For one UDO code, the four yields are also calculated and stored. The UDO is then loaded
 * into the father form named in FatherUID. Any exception cancels the press and is shown to the
 * user. Closing the form clears the father's ChildForm value, and double-clicks on items ending in
 * "Formula" are cancelled.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode this whole block is skipped and the press goes on unchanged.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // The as cast gives null when the resource is missing or of another type.
                        // The next field access then throws, and the catch below cancels the
                        // press.
                        ExtendedUDO proUDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        // The values are trimmed, so a formula made only of whitespace counts as
                        // empty at the IsNullOrEmpty check.
                        string YieldFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string ItemFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        string CoProFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string ScrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        proUDO.FieldDictionary["U_YieldFormula"].Value = YieldFormula;
                        proUDO.FieldDictionary["U_ItemFormula"].Value= ItemFormula;
                        proUDO.FieldDictionary["U_ScrapFormula"].Value = ScrapFormula;
                        proUDO.FieldDictionary["U_CoproductFormula"].Value = CoProFormula;

                        // For any other UDO code, only the four formula strings are stored and the
                        // yield fields are left as they were.
                        if (proUDO.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(YieldFormula))
                            {
                                // The result is a tuple of four results, one per formula and
                                // target field pair, in this order: actual, item, co-product,
                                // scrap.
                                var calculateExpression = proUDO.CalculateExpression(YieldFormula, "U_ActualYield", ItemFormula, "U_ItemYield", CoProFormula,"U_CoproductYield", ScrapFormula, "U_ScrapYield");
                                // The results are checked in order. The first one that is not a
                                // number throws, so the yields before it are already written to
                                // the UDO and the ones after it are not.
                                if (!calculateExpression.Item1.IsNumberValue)
                                {
                                    // The actual yield passes an empty label, while the other
                                    // three pass a translated label for the formula that failed.
                                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", "",calculateExpression.Item1.TextValue));
                                }
                                else
                                {
                                    proUDO.FieldDictionary["U_ActualYield"].Value = calculateExpression.Item1.NumberValue;
                                }

                                if (!calculateExpression.Item2.IsNumberValue)
                                {
                                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"),calculateExpression.Item2.TextValue));
                                }
                                else
                                {
                                    proUDO.FieldDictionary["U_ItemYield"].Value = calculateExpression.Item2.NumberValue;
                                }


                                if (!calculateExpression.Item3.IsNumberValue)
                                {
                                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", CylaLia.Core.Translations.Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"),calculateExpression.Item3.TextValue));
                                }
                                else
                                {
                                    proUDO.FieldDictionary["U_CoproductYield"].Value = calculateExpression.Item3.NumberValue;
                                }
                                if (!calculateExpression.Item4.IsNumberValue)
                                {
                                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FormulaCalculationError", CylaLia.Core.Translations.Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"),calculateExpression.Item4.TextValue));
                                }
                                else
                                {
                                    proUDO.FieldDictionary["U_ScrapYield"].Value = calculateExpression.Item4.NumberValue;
                                }
                            }
                            else
                            {
                                // An empty yield formula zeroes all four yields, even when the
                                // item, co-product or scrap formulas are filled in.
                                proUDO.FieldDictionary["U_ActualYield"].Value = 0.0d;
                                proUDO.FieldDictionary["U_ItemYield"].Value = 0.0d;
                                proUDO.FieldDictionary["U_CoproductYield"].Value = 0.0d;
                                proUDO.FieldDictionary["U_ScrapYield"].Value = 0.0d;
                            }
                        }

                        // FatherUID holds the UID of the form that receives the values. Any
                        // failure to find it is caught below, like the other errors.
                        var FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var FatherForm = ConnectionHolder.Application.Forms.Item(FatherUID);
                        proUDO.LoadToForm(FatherForm);
                        // Only OK mode is switched to update mode. Any other mode the father is in
                        // is left as it is.
                        if (FatherForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            FatherForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // In a Before handler, this stops the press from going on after the error.
                    SetBubbleEvent(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           
        }

        /// <summary>
        /// Maps the four option items to pane levels 1 to 4. Any other UID leaves the pane level
        /// unchanged.
        /// </summary>
        private void SwitchPanel(PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "YF":
                    itemEvent.CurrentForm.PaneLevel = 1;
                    break;
                case "IYF":
                    itemEvent.CurrentForm.PaneLevel = 2;
                    break;
                case "CYF":
                    itemEvent.CurrentForm.PaneLevel = 3;
                    break;
                case "SYF":
                    itemEvent.CurrentForm.PaneLevel = 4;
                    break; 
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Cancels the double-click for every item whose UID ends in "Formula".
            if (itemEvent.ItemUID.EndsWith("Formula"))
            {
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Empties the father's ChildForm user data source when this form closes.
            var FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            var FatherForm = ConnectionHolder.Application.Forms.Item(FatherUID);
            FatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only events whose FormTypeEx equals the form type named in the class
            // attribute.
            return ("DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx);
        }
    }
}
