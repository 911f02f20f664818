/*
 * Handles events for forms of type "DORBEFEN_IgdTmpl", an ingredient template with an ingredients
 * matrix and a nutrients matrix on two folders. Most handlers create a blank ingredient-template
 * document from the factory, fill it from the form, read or change it, and may write it back with
 * LoadToForm. Link arrows open the matching master data form, and choose-from-list picks become
 * new lines. The handlers share the validatingControls list, the isInitResizing flag and the
 * resizer. The resizer is only assigned in OnFormLoadAfter, and OnFormResizeAfter relies on it. A
 * "Load" user data source acts as a counter that cancels matrix load events.
 */
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using System;
using System.IO;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the control ids added to validatingControls make OnValidateAfter refresh the form,
        /// and here that is only "tbxCode".
        /// </summary>
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The ingredients tab selects pane level 1 and the nutrients tab selects pane
                // level 2.
                if (itemEvent.ItemUID == "tabIgd")
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                if (itemEvent.ItemUID == "tabNut")
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Link arrows in both matrices open a master data form for the clicked cell. Nothing opens
        /// when the cell's value is empty.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "mtxIgd")
                {
                    // A fresh document is filled from the form so the clicked row can be read
                    // through its line accessors.
                    var igdT = UdoFactoryClass.CreateDocument("", ObjectTypes.udgIngredientsTemplate) as IIngredientTemplate;
                    (igdT as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colIgdCode")
                    {
                        igdT.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(igdT.Ingredients.IngredientCode))
                        {
                            // Ingredient codes are passed to the form as they are. The nutrient
                            // columns below look their key up first.
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", igdT.Ingredients.IngredientCode, ObjectTypes.udoIngredientMasterData, false);
                        }
                    }
                    if (itemEvent.ColUID == "colCat")
                    {
                        igdT.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(igdT.Ingredients.CategoryCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", igdT.Ingredients.CategoryCode, ObjectTypes.udoIngredientCategory, false);
                        }
                    }
                }
                if (itemEvent.ItemUID == "mtxNut")
                {
                    // The nutrients matrix uses the same template document type, and rows are read
                    // through its Nutrients lines.
                    var nutT = UdoFactoryClass.CreateDocument("", ObjectTypes.udgIngredientsTemplate) as IIngredientTemplate;
                    (nutT as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colNutCat")
                    {
                        nutT.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(nutT.Nutrients.Category))
                        {
                            // The nutrient row holds a category value rather than the record key.
                            // That value is matched against U_Code in @DORBEFEN_OIGC to get the code
                            // the master data form opens with.
                            var catCode = MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIGC", "U_Code", nutT.Nutrients.Category);

                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", catCode, ObjectTypes.udoIngredientCategory, false);
                        }
                    }
                    if (itemEvent.ColUID == "colNutCode")
                    {
                        nutT.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(nutT.Nutrients.U_NutCode))
                        {
                            // The nutrient code is resolved to the record key the same way,
                            // through U_Code in @DORBEFEN_ONUT.
                            var nutColde = MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_ONUT", "U_Code", nutT.Nutrients.U_NutCode);

                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutColde, ObjectTypes.udoNutrient, false);
                        }

                    }

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" value is a countdown. While it is above zero, each matrix load event is
        /// cancelled and the count drops by one. For example, "2" cancels the next two loads
        /// (2→1→0) and lets the third one through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or its value is not a number, the exception is
                    // caught below and the event goes ahead unchanged.
                    int i = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // The form is refreshed only when the value actually changed and the item is
                // listed in validatingControls.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var igdT = UdoFactoryClass.CreateDocument("", ObjectTypes.udgIngredientsTemplate) as IIngredientTemplate;
                    try
                    {
                        // The form is frozen during the round trip so it repaints once. Any
                        // failure is shown on the status bar and registered, not rethrown. The
                        // finally block unfreezes the form in every case.
                        form.Freeze(true);
                        (igdT as UIUDOBean).LoadFromForm(form);
                        (igdT as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML file, found relative to the
                    // process's current directory.
                    const string XML_PATH = "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml";
                    const string ITEM_PREFIX = "DORBEFEN_IgdTmpl_";

                    var xmlFormPath = Path.Combine(Environment.CurrentDirectory, XML_PATH);
                    var defaultHeight = RectangleResizer.GetDefaultHeight(xmlFormPath, ITEM_PREFIX);
                    var defaultWidth = RectangleResizer.GetDefaultWidth(xmlFormPath, ITEM_PREFIX);
                    // A zero height or width, or any exception while reading, falls back to a
                    // resizer of 500 by 700, passed in the same order as height and width.
                    if ((defaultHeight == 0) || (defaultWidth == 0))
                        resizer = new RectangleResizer(500, 700);
                    else
                        resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                // The flag is set again each time a new resizer is created on form load.
                isInitResizing = true;
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // A hidden form is skipped. Visible forms are resized around the "rctIgd" item
                // using the resizer created on load.
                if (form.Visible)
                    resizer.Resize(form, "rctIgd");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Choose-from-list picks are turned into new matrix lines: the form is loaded into a
        /// document, codes are added, and the result is written back.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFL_Event = itemEvent.CFL_Event;
                var selectedObject = CFL_Event.SelectedObjects;
                // SelectedObjects is null when nothing was chosen, and then nothing changes.
                if (selectedObject != null)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_Ingredients")
                    {
                        var currentForm = itemEvent.CurrentForm;
                        try
                        {
                            currentForm.Freeze(true);

                            var igdT = UdoFactoryClass.CreateDocument("", ObjectTypes.udgIngredientsTemplate) as IIngredientTemplate;

                            (igdT as UIUDOBean).LoadFromForm(currentForm);

                            // The current line is set to the row the list was opened from, and
                            // each pick is written there and added. For example, choosing three
                            // ingredients runs the set-and-Add pair three times, once for each
                            // U_Code.
                            igdT.Ingredients.SetCurrentLine(CFL_Event.Row - 1);

                            for (int i = 0; i < selectedObject.Rows.Count; i++)
                            {
                                string code = selectedObject.GetValue("U_Code", i).ToString();
                                igdT.Ingredients.U_IgdCode = code;
                                igdT.Ingredients.Add();
                            }
                            (igdT as UIUDOBean).LoadToForm(currentForm);

                            // Outside add mode, an existing record that gained lines is switched
                            // to update mode so the change can be saved.
                            if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                    }
                    if (CFL_Event.ChooseFromListUID == "CFL_Nutrients")
                    {
                        var currentForm = itemEvent.CurrentForm;
                        try
                        {
                            currentForm.Freeze(true);

                            var igdT = UdoFactoryClass.CreateDocument("", ObjectTypes.udgIngredientsTemplate) as IIngredientTemplate;

                            (igdT as UIUDOBean).LoadFromForm(currentForm);

                            // The nutrients branch mirrors the ingredients one, but writes
                            // U_NutCode into the Nutrients lines.
                            igdT.Nutrients.SetCurrentLine(CFL_Event.Row - 1);

                            for (int i = 0; i < selectedObject.Rows.Count; i++)
                            {
                                string code = selectedObject.GetValue("U_Code", i).ToString();
                                igdT.Nutrients.U_NutCode = code;
                                igdT.Nutrients.Add();
                            }
                            (igdT as UIUDOBean).LoadToForm(currentForm);

                            // Update mode is set here for the same reason as in the ingredients
                            // branch.
                            if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler responds only to forms whose FormTypeEx matches the template form type.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
