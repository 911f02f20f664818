/*
 * Handles UI events for the ingredient daily value form. It opens a linked nutrient's master data
 * from the ingredient matrix and skips matrix loads while a "Load" counter is positive. After the
 * code field is validated, it refreshes the form through a document object. It also builds a
 * resizer from the form's XML defaults and writes a chosen nutrient into the current matrix line.
 * Both refresh paths load the form into a document bean, change it, and load it back while the
 * form is frozen.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.IO;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueEventHandler : ApplicationItemEvent
    {
        public IngredientDailyValueEventHandler()
        {
            isInitResizing = true;
            // Only a changed value in tbxCode triggers the refresh in OnValidateAfter.
            validatingControls = new List<string>() { "tbxCode" };
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "mtxIdg" && itemEvent.ColUID == "colIgdCode")
                {
                    // Matrix rows are 1-based and data source offsets are 0-based, so clicking row
                    // 3 reads offset 2.
                    string nutritionCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_IDV1").GetValue("U_IdgCode", itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(nutritionCode))
                    {
                        INutrient nutrient = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ntObjTypeProcessForceNutrients) as INutrient;
                        // The nutrient is fetched by the row's code, and its Code is what gets
                        // passed to the form opener.
                        nutrient.GetByCode(nutritionCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutrient.Code, ObjectTypes.ntObjTypeProcessForceNutrients, false);
                    }
                }
            }
            catch (Exception exception) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form SAPForm = itemEvent.CurrentForm;
                try
                {
                    // Each positive counter value cancels one matrix load and lowers the counter
                    // by one, so a value of 2 cancels the next two loads. A missing or non-numeric
                    // value throws here and is swallowed below, so the load goes ahead.
                    int load = Convert.ToInt32(SAPForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        SAPForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form SAPForm = itemEvent.CurrentForm;
                // Checking ItemChanged skips the reload when the user leaves the field without
                // editing it.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientDailyValueMasterData ingredientDailyValueMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientDailyValueMasterData)
                                                                                                             as IIngredientDailyValueMasterData;
                    try
                    {
                        // Freezing keeps the form from redrawing between reading and rewriting it,
                        // and the finally block unfreezes it even when the refresh fails.
                        SAPForm.Freeze(true);
                        (ingredientDailyValueMasterData as UIUDOBean).LoadFromForm(SAPForm);
                        (ingredientDailyValueMasterData as UIUDOBean).LoadToForm(SAPForm);
                    }
                    catch (Exception exception)
                    {
                        // Refresh errors are shown on the status bar and registered instead of
                        // being rethrown, so the validate event itself does not fail.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exception.Message);
                        ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                    finally
                    {
                        SAPForm.Freeze(false);
                    }
                }
            }
            catch (Exception exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Defaults are read from the form's XML under the current working directory.
                    // If either value is 0, or reading throws, the resizer falls back to 500 and
                    // 700.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml"), "DORBEFEN_IdgDV_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        resizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        resizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                // Setting the flag again makes the next resize start from the newly built resizer.
                isInitResizing = true;
            }
            catch (Exception exception) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                DataTable dataTable = chooseFromListEvent.SelectedObjects;
                if (dataTable != null)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_Nutrient")
                    {
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            IIngredientDailyValueMasterData documentFromForm = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientDailyValueMasterData)
                                                                    as IIngredientDailyValueMasterData;
                            (documentFromForm as UIUDOBean).LoadFromForm(form);

                            // Row - 1 selects the line from which the chooser was opened, using
                            // the same 1-based to 0-based shift as the link handler.
                            documentFromForm.Ingredients.SetCurrentLine(chooseFromListEvent.Row - 1);
                            // Every selected row writes to the same current line. With several
                            // selections, only the last row's code and unit of measure remain.
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                string nutritionCode = dataTable.GetValue("U_Code", i).ToString();
                                string unitOfMeasure = dataTable.GetValue("U_UoM", i).ToString();
                                documentFromForm.Ingredients.U_IdgCode = nutritionCode;
                                documentFromForm.Ingredients.U_Uom = unitOfMeasure;
                            }
                            (documentFromForm as UIUDOBean).LoadToForm(form);
                            // A form in add mode stays in add mode. Any other mode is switched to
                            // update so the changed line can be saved.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception exception) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this form type, so events from other forms are not
                // processed here.
                return itemEvent.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch (Exception exception) { throw; }
        }
    }
}
