/*
 * Handles item events for the "DORBEFEN_ACTYFrm" dialog, where four formulas are edited and
 * written back to its parent form. When item "1" is pressed outside OK mode, the formula texts are
 * copied into the ExtendedUDO held by FormDataHolder under this form's UID. For the
 * "DORBEFEN_ManufacOrd" UDO, the four yields are also calculated. The UDO is then loaded into the
 * parent form named by the "FatherUID" data source. Closing the dialog clears the parent's
 * "ChildForm" value, and HandleEvent limits all of this to the one form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    [Log]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing was edited, so the press goes ahead without touching the
                    // UDO or the parent.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // A missing resource or one of another type gives null here, so the next
                        // field write throws and the catch cancels the press.
                        ExtendedUDO udo = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                        string YieldFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string ItemYieldFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        string CoproductFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string ScrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                        udo.FieldDictionary["U_YieldFormula"].Value = YieldFormula;
                        udo.FieldDictionary["U_ItemFormula"].Value = ItemYieldFormula;
                        udo.FieldDictionary["U_ScrapFormula"].Value = ScrapFormula;
                        udo.FieldDictionary["U_CoproductFormula"].Value = CoproductFormula;
                        // Only this UDO gets calculated yields; any other UDO receives just the
                        // four formula texts.
                        if (udo.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!String.IsNullOrEmpty(YieldFormula))
                            {
                                // Formulas and target fields are passed in pairs, and the four
                                // result parts come back in the same order: actual, item,
                                // coproduct, scrap.
                                var result = udo.CalculateExpression(YieldFormula, "U_ActualYield", ItemYieldFormula, "U_ItemYield", CoproductFormula, "U_CoproductYield", ScrapFormula, "U_ScrapYield");
                                // The parts are checked in order. The first non-numeric one throws
                                // with its TextValue, and later yields keep their old values.
                                if (!result.Item1.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", result.Item1.TextValue));
                                }
                                udo.FieldDictionary["U_ActualYield"].Value = result.Item1.NumberValue;
                                if (!result.Item2.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), result.Item2.TextValue));
                                }
                                udo.FieldDictionary["U_ItemYield"].Value = result.Item2.NumberValue;
                                if (!result.Item3.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), result.Item3.TextValue));
                                }
                                udo.FieldDictionary["U_CoproductYield"].Value = result.Item3.NumberValue;
                                if (!result.Item4.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), result.Item4.TextValue));
                                }
                                udo.FieldDictionary["U_ScrapYield"].Value = result.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main formula zeroes all four yields, even when the
                                // item, coproduct or scrap formulas are filled.
                                udo.FieldDictionary["U_ActualYield"].Value = 0d;
                                udo.FieldDictionary["U_ItemYield"].Value = 0d;
                                udo.FieldDictionary["U_CoproductYield"].Value = 0d;
                                udo.FieldDictionary["U_ScrapYield"].Value = 0d;
                            }
                        }
                        // The parent is found through the UID stored in this dialog's own data
                        // source, not through the UDO.
                        string FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        Form MainForm = ConnectionHolder.Application.Forms.Item(FatherUID);
                        udo.LoadToForm(MainForm);
                        // The parent is flagged as changed only from OK mode, so a parent in add
                        // mode stays in add mode.
                        if (MainForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            MainForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Cancelling the bubble keeps the dialog open with its edits after the error
                    // is shown.
                    this.SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(e.Message, e, false);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Double clicks are swallowed on every item whose UID ends in "Formula".
            if (itemEvent.ItemUID.EndsWith("Formula"))
                this.SetBubbleEvent(false);
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            Form FatherForm = ConnectionHolder.Application.Forms.Item(FatherUID);
            // Clearing this value on the parent when the dialog closes marks that no child form is
            // open any more.
            FatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The dispatcher routes events here only for this exact form type, compared with
            // ordinal string equality.
            return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
        }
    }
}
