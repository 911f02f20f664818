/*
 * Runs the events of form type "DORBEFEN_ACTYFrm", a child form whose parent form UID sits in its
 * "FatherUID" user data source. When the item "1" is pressed outside OK mode, the four formula
 * texts are copied into the ExtendedUDO stored in FormDataHolder under this form's UID and the key
 * "UDO". For a "DORBEFEN_ManufacOrd" UDO the formulas are also evaluated into four yield fields.
 * The UDO is then loaded into the parent form, which is moved to update mode. Clicks switch panes,
 * double-clicks on formula items are blocked, and closing clears the parent's "ChildForm" data
 * source.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Before item "1" (the standard OK/Update button in SAP Business One) acts, pushes the
        /// edited formulas back to the parent's UDO. Any failure cancels the press so the child
        /// form stays open with the user's input.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        // In OK mode nothing was edited, so the press passes through without
                        // touching the UDO or the parent form.
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                        {
                            // The `as` cast yields null if no ExtendedUDO is stored under "UDO".
                            // The field writes below then throw, and the inner catch reports the
                            // error and cancels the press.
                            var extistingUdo = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;
                            var valueFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                            var valueItemFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                            var valueCoproductFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                            var valueScrapFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();
                            // The formula texts are written for every UDO type. Only a
                            // manufacturing order UDO also gets its yield values computed.
                            extistingUdo.FieldDictionary["U_YieldFormula"].Value = valueFormula;
                            extistingUdo.FieldDictionary["U_ItemFormula"].Value = valueItemFormula;
                            extistingUdo.FieldDictionary["U_ScrapFormula"].Value = valueScrapFormula;
                            extistingUdo.FieldDictionary["U_CoproductFormula"].Value = valueCoproductFormula;
                            if (extistingUdo.UDOCode == "DORBEFEN_ManufacOrd")
                            {
                                // Only the main formula decides whether evaluation runs. With an
                                // empty main formula and a non-empty item formula, all four yields
                                // are still set to 0.
                                if (valueFormula != "")
                                {
                                    // Evaluates all four formulas in one call and returns a
                                    // four-item result in the same order as the arguments. Each
                                    // result is checked and stored in turn. A failure at Item3
                                    // throws after U_ActualYield and U_ItemYield have already been
                                    // updated on the UDO, and U_CoproductYield and U_ScrapYield
                                    // keep their old values.
                                    var calculationResult = extistingUdo.CalculateExpression(valueFormula, "U_ActualYield", valueItemFormula, "U_ItemYield", valueCoproductFormula, "U_CoproductYield", valueScrapFormula, "U_ScrapYield");
                                    if (!calculationResult.Item1.IsNumberValue)
                                    {
                                        // The main-formula message passes an empty context label,
                                        // while the other three pass a translated label naming the
                                        // formula that failed.
                                        throw new Exception(
                                            Core.Translations.Translation.GetTranslatedMessage(
                                                "FormulaCalculationError", string.Empty,
                                                calculationResult.Item1.TextValue));
                                    }
                                    extistingUdo.FieldDictionary["U_ActualYield"].Value = calculationResult.Item1.NumberValue;

                                    if (!calculationResult.Item2.IsNumberValue)
                                    {
                                        throw new Exception(
                                            Core.Translations.Translation.GetTranslatedMessage(
                                                "FormulaCalculationError",
                                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"),
                                                calculationResult.Item2.TextValue));
                                    }
                                    extistingUdo.FieldDictionary["U_ItemYield"].Value = calculationResult.Item2.NumberValue;

                                    if (!calculationResult.Item3.IsNumberValue)
                                    {
                                        throw new Exception(
                                            Core.Translations.Translation.GetTranslatedMessage(
                                                "FormulaCalculationError",
                                                Core.Translations.Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"),
                                                calculationResult.Item3.TextValue));
                                    }
                                    extistingUdo.FieldDictionary["U_CoproductYield"].Value = calculationResult.Item3.NumberValue;

                                    if (!calculationResult.Item4.IsNumberValue)
                                    {
                                        throw new Exception(
                                            Core.Translations.Translation.GetTranslatedMessage(
                                                "FormulaCalculationError",
                                                Core.Translations.Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"),
                                                calculationResult.Item4.TextValue));
                                    }
                                    extistingUdo.FieldDictionary["U_ScrapYield"].Value = calculationResult.Item4.NumberValue;
                                }
                                else
                                {
                                    extistingUdo.FieldDictionary["U_ActualYield"].Value = 0d;
                                    extistingUdo.FieldDictionary["U_ItemYield"].Value = 0d;
                                    extistingUdo.FieldDictionary["U_CoproductYield"].Value = 0d;
                                    extistingUdo.FieldDictionary["U_ScrapYield"].Value = 0d;
                                }
                            }
                            // The parent form is found through the UID saved in this child form.
                            // LoadToForm then writes the updated UDO fields into that form.
                            var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                            var form = ConnectionHolder.Application.Forms.Item(fatherUid);
                            extistingUdo.LoadToForm(form);
                            // Setting the parent to update mode marks it as changed, so the new
                            // formula and yield values can be saved there. A parent already in add
                            // or update mode is left as it is.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Cancelling the bubble stops the press from closing or finishing the
                        // child form. The message is shown through the shared exception handler.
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

        /// <summary>
        /// After any click, lets SwitchPanel decide whether the clicked item selects a pane.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the four tab items to pane levels 1 to 4. Any other item UID leaves the pane level
        /// unchanged.
        /// </summary>
        private void SwitchPanel(PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case ("YF"):
                    itemEvent.CurrentForm.PaneLevel = 1;
                    return;
                case ("IYF"):
                    itemEvent.CurrentForm.PaneLevel = 2;
                    return;
                case ("CYF"):
                    itemEvent.CurrentForm.PaneLevel = 3;
                    return;
                case ("SYF"):
                    itemEvent.CurrentForm.PaneLevel = 4;
                    return;
            }
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any item whose UID ends in "Formula" has its double-click cancelled before the
                // default handling runs.
                if(itemEvent.ItemUID.EndsWith("Formula"))
                    SetBubbleEvent(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Before the child closes, clears "ChildForm" on the parent so that the parent's stored
        /// reference no longer points to this form.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var fatherUid = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                var form = ConnectionHolder.Application.Forms.Item(fatherUid);
                form.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;                
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Restricts this handler to events from forms of type "DORBEFEN_ACTYFrm". Events from any
        /// other form type return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
        }

   
    }
}
