/*
 * Handles item events of the form type "DORBEFEN_ACTYFrm", which edits four formulas for a parent
 * form. When item "1" is pressed outside OK mode, the formulas are read from this form's user data
 * sources and copied into the UDO stored in FormDataHolder under this form's UID. For a
 * manufacturing order UDO, the formulas are also evaluated into four yield fields. The UDO is then
 * loaded into the parent form named by the "FatherUID" data source, and closing this form clears
 * the parent's "ChildForm" data source.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Forms.EventArgs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UDO.UDOs;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.UI.Forms.ManufacturingOrder;
using DataTable = System.Data.DataTable;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent 
    {
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // In OK mode nothing has been edited, so the press passes through without
                    // touching the UDO or the parent form.
                    if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        // The "as" cast gives null when no resource is stored or it has another
                        // type; the dereference below then throws, and the catch reports it.
                        var UDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        string Formula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string Formula2 = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        // Formula3 holds the coproduct formula and Formula4 the scrap formula, so
                        // the field assignments below are deliberately not in variable order.
                        string Formula3 = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string Formula4 = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        UDO.FieldDictionary["U_YieldFormula"].Value = Formula;
                        UDO.FieldDictionary["U_ItemFormula"].Value = Formula2;
                        UDO.FieldDictionary["U_ScrapFormula"].Value = Formula4;
                        UDO.FieldDictionary["U_CoproductFormula"].Value = Formula3;

                        // Only manufacturing order UDOs get yields computed; other UDOs just
                        // receive the formula texts.
                        if (UDO.UDOCode == "DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(Formula))
                            {
                                // The formulas are passed as formula and target field pairs, and
                                // Item1 to Item4 come back in the same order: actual, item,
                                // coproduct, scrap.
                                var Results = UDO.CalculateExpression(Formula, "U_ActualYield", Formula2, "U_ItemYield", Formula3, "U_CoproductYield",
                                                                      Formula4, "U_ScrapYield");
                                // Each result is checked right before its field is set, so a
                                // failure in a later formula leaves the earlier yields already
                                // written to the UDO while skipping the load into the parent.
                                if (!Results.Item1.IsNumberValue)
                                {
                                    // The main yield message passes an empty label; the others
                                    // name the failing formula with a translated label.
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", "", Results.Item1.TextValue));
                                }
                                UDO.FieldDictionary["U_ActualYield"].Value = Results.Item1.NumberValue;
                                if (!Results.Item2.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems"), Results.Item2.TextValue));
                                }
                                UDO.FieldDictionary["U_ItemYield"].Value = Results.Item2.NumberValue;
                                if (!Results.Item3.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct"), Results.Item3.TextValue));
                                }
                                UDO.FieldDictionary["U_CoproductYield"].Value = Results.Item3.NumberValue;
                                if (!Results.Item4.IsNumberValue)
                                {
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap"), Results.Item4.TextValue));
                                }
                                UDO.FieldDictionary["U_ScrapYield"].Value = Results.Item4.NumberValue;
                            }
                            else
                            {
                                // An empty main formula zeroes all four yields, even when the
                                // item, coproduct or scrap formulas are filled in.
                                UDO.FieldDictionary["U_ActualYield"].Value = 0.0;
                                UDO.FieldDictionary["U_ItemYield"].Value = 0.0;
                                UDO.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                UDO.FieldDictionary["U_ScrapYield"].Value = 0.0;
                            }
                        }
                        var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var father = ConnectionHolder.Application.Forms.Item(fatherUID);

                        // Pushes the updated UDO values, including the formulas and yields, into
                        // the parent form's data.
                        UDO.LoadToForm(father);

                        // Only OK mode is switched, so the parent's save persists the change while
                        // a parent in Add mode keeps its mode.
                        if (father.Mode == BoFormMode.fm_OK_MODE)
                        {
                            father.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cancelling the press stops the default handling of item "1", so the user
                    // stays on the form with the entered formulas.
                    SetBubbleEvent(false);
                    ExceptionHandler.DisplayException(ex.Message, ex);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Double-clicks on items whose UID ends in "Formula" are cancelled before their
            // default handling.
            if (itemEvent.ItemUID.EndsWith("Formula"))
            {
                SetBubbleEvent(false);
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing "ChildForm" on the parent drops its link to this form; the parent must
            // still be open, or the lookup fails.
            var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            ConnectionHolder.Application.Forms.Item(fatherUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
        }

        [LogSource(ExcludeFromActivity = true)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Routes only events raised by this form type to this handler.
            return "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
        }
    }
}
