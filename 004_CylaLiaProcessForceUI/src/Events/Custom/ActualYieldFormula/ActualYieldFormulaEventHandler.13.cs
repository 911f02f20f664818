/*
 * Handles item events for forms of type "DORBEFEN_ACTYFrm", a child form that edits four formulas
 * (yield, item, coproduct, scrap) for a UDO object stored in FormDataHolder under the form's UID.
 * When item "1" is pressed outside OK mode, the trimmed formulas are copied into the object's
 * fields, yields are computed for manufacturing orders, and the object is loaded back onto the
 * parent form named in "FatherUID". Closing the form clears the parent's "ChildForm" data source.
 * Any exception during the press cancels it and is shown to the user.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    /// <summary>
    /// This form type string also appears in HandleEvent, so the two must be changed together.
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
                    // In OK mode the press passes through with no write-back to the parent.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // If the resource is missing or of another type, obj is null, and the
                        // first field access throws into the catch below.
                        var obj = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                        var Formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        var IFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        var CFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        var SFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                        // The formula texts are stored for every UDO type, not just manufacturing
                        // orders.
                        obj.FieldDictionary["U_YieldFormula"].Value = Formula;
                        obj.FieldDictionary["U_ItemFormula"].Value = IFormula;
                        obj.FieldDictionary["U_ScrapFormula"].Value = SFormula;
                        obj.FieldDictionary["U_CoproductFormula"].Value = CFormula;
                        // Only the UDO "DORBEFEN_ManufacOrd" gets computed yields; this brace-less
                        // if owns the whole if/else below.
                        if (obj.UDOCode == "DORBEFEN_ManufacOrd")
                            if (!string.IsNullOrEmpty(Formula))
                            {
                                // The returned tuple follows the order of the formula and field
                                // pairs passed: Item1 is the actual yield, Item2 the item, Item3
                                // the coproduct and Item4 the scrap yield.
                                var yield = obj.CalculateExpression(Formula, "U_ActualYield", IFormula, "U_ItemYield", CFormula, "U_CoproductYield", SFormula, "U_ScrapYield");

                                // Checks run in order, so a non-numeric Item3 leaves Item1 and
                                // Item2 already written to obj, and the parent form is not loaded
                                // because the throw skips the code after the calculation.
                                if (!yield.Item1.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", yield.Item1.TextValue));
                                else
                                    obj.FieldDictionary["U_ActualYield"].Value = yield.Item1.NumberValue;

                                // Unlike the first check, this message names which formula failed
                                // through a translated label.
                                if (!yield.Item2.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), yield.Item2.TextValue));
                                else
                                    obj.FieldDictionary["U_ItemYield"].Value = yield.Item2.NumberValue;

                                if (!yield.Item3.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), yield.Item3.TextValue));
                                else
                                    obj.FieldDictionary["U_CoproductYield"].Value = yield.Item3.NumberValue;

                                if (!yield.Item4.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), yield.Item4.TextValue));
                                else
                                    obj.FieldDictionary["U_ScrapYield"].Value = yield.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main formula zeroes all four yields, even if the other
                                // formulas have text.
                                obj.FieldDictionary["U_ActualYield"].Value = (double)0;
                                obj.FieldDictionary["U_ItemYield"].Value = (double)0;
                                obj.FieldDictionary["U_CoproductYield"].Value = (double)0;
                                obj.FieldDictionary["U_ScrapYield"].Value = (double)0;
                            }

                        var FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var f = ConnectionHolder.Application.Forms.Item(FatherUID);
                        obj.LoadToForm(f);
                        // Switching an OK-mode parent to Update mode makes it treat the loaded
                        // values as changes; other modes are left as they are.
                        if (f.Mode == BoFormMode.fm_OK_MODE)
                            f.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancels the default handling of the press, so a failed calculation does not go
                // on as a normal confirm.
                SetBubbleEvent(false);
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Maps tab items to pane levels 1 to 4; any other UID leaves the pane unchanged.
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
            // A double-click on any item whose UID ends in "Formula" is cancelled.
            if (itemEvent.ItemUID.EndsWith("Formula"))
            {
                SetBubbleEvent(false);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var FatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            // Clearing "ChildForm" on the parent removes its record of this child.
            ConnectionHolder.Application.Forms.Item(FatherUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the form type by exact, case-sensitive comparison.
            return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
        }
    }
}
