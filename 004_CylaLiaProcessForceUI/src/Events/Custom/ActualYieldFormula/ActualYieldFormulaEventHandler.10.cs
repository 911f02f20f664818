/*
 * Handles item events for forms of type DORBEFEN_ACTYFrm, which edit four yield formulas for a UDO
 * held by a parent form. When item "1" is pressed outside OK mode, it copies the formula texts
 * from user data sources into the UDO stored in FormDataHolder under this form's UID. For the
 * DORBEFEN_ManufacOrd UDO it also evaluates the formulas into four yield numbers, or zeros when
 * the main formula is blank. It then loads the UDO into the parent form named by FatherUID and
 * marks that form as updated. Double-clicks on formula items are cancelled, and closing clears the
 * parent's ChildForm data source.
 */
using System;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.API.Reports;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using CylaLia.Core.Windows;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;

using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.Tools;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.ActualYieldFormula
{
    [EnableEvent("DORBEFEN_ACTYFrm")]
    public class ActualYieldFormulaEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only presses of item "1" are handled; other items pass through unchanged.
                if (itemEvent.ItemUID == "1")
                {
                    // In OK mode the press does nothing here, so the parent form is neither
                    // reloaded nor marked as changed.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                    {
                        // "as" yields null if the resource is missing or not an ExtendedUDO; the
                        // next field access then throws, and the catch cancels the press.
                        var aUDO = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                        string oFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("Formula").Value.Trim();
                        string iFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("IFormula").Value.Trim();
                        string cFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("CFormula").Value.Trim();
                        string sFormula = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SFormula").Value.Trim();

                        // The formulas are stored for any UDO type, even when no yields are
                        // calculated below.
                        aUDO.FieldDictionary["U_YieldFormula"].Value = oFormula;
                        aUDO.FieldDictionary["U_ItemFormula"].Value = iFormula;
                        aUDO.FieldDictionary["U_ScrapFormula"].Value = sFormula;
                        aUDO.FieldDictionary["U_CoproductFormula"].Value = cFormula;

                        if(aUDO.UDOCode=="DORBEFEN_ManufacOrd")
                        {
                            if (!string.IsNullOrEmpty(oFormula))
                            {
                                // The four results are read back as Item1 to Item4, each written
                                // to the yield field paired with its formula in this call.
                                var calculatedResult = aUDO.CalculateExpression(
                                                        oFormula, "U_ActualYield",
                                                        iFormula, "U_ItemYield",
                                                        cFormula, "U_CoproductYield",
                                                        sFormula, "U_ScrapYield");

                                // A non-numeric result throws with its text in the message. Yield
                                // fields set by earlier checks keep their new values, and the
                                // first message gets an empty label where the others get a
                                // translated one.
                                if (!calculatedResult.Item1.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", ""
                                        , calculatedResult.Item1.TextValue));
                                aUDO.FieldDictionary["U_ActualYield"].Value = calculatedResult.Item1.NumberValue;

                                if (!calculatedResult.Item2.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartItems")
                                        , calculatedResult.Item2.TextValue));
                                aUDO.FieldDictionary["U_ItemYield"].Value = calculatedResult.Item2.NumberValue;

                                if (!calculatedResult.Item3.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct")
                                        , calculatedResult.Item3.TextValue));
                                aUDO.FieldDictionary["U_CoproductYield"].Value = calculatedResult.Item3.NumberValue;

                                if (!calculatedResult.Item4.IsNumberValue)
                                    throw new Exception(Translation.GetTranslatedMessage("FormulaCalculationError", Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap")
                                        , calculatedResult.Item4.TextValue));
                                aUDO.FieldDictionary["U_ScrapYield"].Value = calculatedResult.Item4.NumberValue;
                            }
                            else
                            {
                                // A blank main formula sets all four yields to zero, even when the
                                // item, coproduct or scrap formulas are filled in.
                                aUDO.FieldDictionary["U_ActualYield"].Value = 0.0;
                                aUDO.FieldDictionary["U_ItemYield"].Value = 0.0;
                                aUDO.FieldDictionary["U_CoproductYield"].Value = 0.0;
                                aUDO.FieldDictionary["U_ScrapYield"].Value = 0.0;
                            }
                        }
                        // FatherUID holds the UID of the form that receives the UDO values.
                        var aFatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                        var aForm = ConnectionHolder.Application.Forms.Item(aFatherUID);

                        aUDO.LoadToForm(aForm);
                        // Only a parent in OK mode is switched to update mode, which marks it as
                        // having unsaved changes; a parent in any other mode keeps its mode.
                        if (aForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            aForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                
                }
            }
            catch (Exception e)
            {
                // Cancelling the bubble stops SAP from processing this press any further.
                SetBubbleEvent(false);
                ExceptionHandler.DisplayException(e.Message, e, false);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Blocks the default double-click action on every item whose UID ends in "Formula".
            if (itemEvent.ItemUID.EndsWith("Formula"))
                SetBubbleEvent(false);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var aFatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            // Empties the parent's ChildForm user data source when this form closes; no catch
            // surrounds this lookup.
            ConnectionHolder.Application.Forms.Item(aFatherUID).DataSources.UserDataSources.Item("ChildForm").ValueEx = String.Empty;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type matched here is the same string as the one in the EnableEvent
            // attribute.
            var ret = "DORBEFEN_ACTYFrm" == itemEvent.FormTypeEx;
            return ret;
        }
    }
}
