/*
 * Handles SAP Business One UI item events for forms of type DORBEFEN_IgdTmpl, which show an
 * ingredient matrix and a nutrient matrix on two folders. Most handlers build a fresh
 * IIngredientTemplate through UdoFactoryClass and fill it from the on-screen form with
 * LoadFromForm. They then either read one matrix line from it or change its lines and write it
 * back with LoadToForm. These changes run between form.Freeze(true) and a Freeze(false) in a
 * finally block. OnFormLoadAfter builds the resizer that OnFormResizeAfter later uses, and the
 * validatingControls list set in the constructor decides when OnValidateAfter refreshes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only tbxCode is registered as a validating control, so a change to any other item never
        /// triggers the refresh in OnValidateAfter.
        /// </summary>
        public IngredientTemplateEventHandler()
        {
            this.isInitResizing = true;
            this.validatingControls = new List<string>();
            this.validatingControls.Add("tbxCode");
        }

        /// <summary>
        /// Each tab maps to a fixed folder and pane level: tabIgd to 1 and tabNut to 2; other items
        /// pressed on the form are ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tabIgd")
                {
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                }
                if (itemEvent.ItemUID == "tabNut")
                {
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "mtxIgd")
                {
                    // The template is read from the form rather than from the database, so the
                    // link follows the value currently shown, including unsaved edits.
                    IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (ingredientTemplate as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colIgdCode")
                    {
                        ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        // An empty cell opens nothing, so pressing the link on a blank line does
                        // nothing.
                        if (!String.IsNullOrEmpty(ingredientTemplate.Ingredients.IngredientCode))
                        {
                            // Ingredient and category lines hold the record code directly, so it
                            // is passed on without a lookup.
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", ingredientTemplate.Ingredients.IngredientCode, ObjectTypes.Ingredient, false);
                        }
                    }
                    if (itemEvent.ColUID == "colCat")
                    {
                        ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        if (!String.IsNullOrEmpty(ingredientTemplate.Ingredients.CategoryCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientTemplate.Ingredients.CategoryCode, ObjectTypes.IngredientCategory, false);
                        }
                    }
                }
                if (itemEvent.ItemUID == "mtxNut")
                {
                    IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (ingredientTemplate as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colNutCat")
                    {
                        ingredientTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!String.IsNullOrEmpty(ingredientTemplate.Nutrients.Category))
                        {
                            // The nutrient line holds a category value, not a record code, so the
                            // code is first looked up through the U_Code column of @DORBEFEN_OIGC.
                            string catCode = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OIGC", "U_Code", ingredientTemplate.Nutrients.Category);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", catCode, ObjectTypes.IngredientCategory, false);
                        }
                    }
                    if (itemEvent.ColUID == "colNutCode")
                    {
                        ingredientTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!String.IsNullOrEmpty(ingredientTemplate.Nutrients.U_NutCode))
                        {
                            // The nutrient code is resolved the same way, through the U_Code
                            // column of @DORBEFEN_ONUT.
                            string nutCode = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_ONUT", "U_Code", ingredientTemplate.Nutrients.U_NutCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutCode, ObjectTypes.Nutrient, false);
                        }
                    }
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// The "Load" user data source works as a countdown. While it is above zero, each matrix
        /// load event is cancelled and the counter drops by one. For example, Load = 2 suppresses
        /// the next two loads, and the third goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // If "Load" is missing or not a number, the exception is swallowed by the
                    // inner catch and the event is not cancelled.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception ex) { }
                
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Runs only when the item's value actually changed and the item is in validatingControls.
        /// The template is read from the form and written straight back, so anything LoadFromForm
        /// and LoadToForm derive from the new value is redisplayed.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    try
                    {
                        // Freezing stops the form redrawing during the round trip. The finally
                        // block unfreezes it even when loading fails.
                        form.Freeze(true);
                        (ingredientTemplate as UIUDOBean).LoadFromForm(form);
                        (ingredientTemplate as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        // Refresh errors are shown in the status bar and registered, not rethrown,
                        // so a failed refresh leaves the form usable.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { exc.Message });
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Sets up the resizer from the default size stored in the form's XML definition. The file
        /// is found under the current working directory and read with the DORBEFEN_IgdTmpl_ prefix.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    int defaultHeight = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    // If either default read back as 0, the fixed size of 500 high by 700 wide is
                    // used instead. For example, height 0 and width 900 still give 500 × 700.
                    if (defaultHeight != 0 && defaultWidth != 0)
                    {
                        resizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                    else
                    {
                        resizer = new RectangleResizer(500, 700);
                    }
                }
                catch (Exception defaultEx)
                {
                    // The same 500 × 700 fallback applies when reading the XML throws, so the load
                    // event is never aborted by a missing or unreadable file.
                    resizer = new RectangleResizer(500, 700);
                }
                this.isInitResizing = true;
                
            }
            catch (Exception ex) { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Hidden forms are skipped; only the rctIgd rectangle is resized through the
                // resizer created on form load.
                if (form.Visible)
                {
                    resizer.Resize(form, "rctIgd");
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Writes the codes picked in a Choose From List dialog into the ingredient or nutrient
        /// collection. The dialog and target collection are chosen by ChooseFromListUID, and each
        /// selected row's U_Code value is used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent choseFromListEvent = itemEvent.CFL_Event;
                DataTable dataTable = choseFromListEvent.SelectedObjects;
                // A null SelectedObjects table means nothing was picked, so the form is left
                // untouched.
                if (dataTable != null)
                {
                    if (choseFromListEvent.ChooseFromListUID == "CFL_Ingredients")
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                            (ingredientTemplate as UIUDOBean).LoadFromForm(form);
                            ingredientTemplate.Ingredients.SetCurrentLine(choseFromListEvent.Row - 1);
                            // For each selected row in order, the code is assigned to the
                            // collection's current line and Add is called. A multi-selection
                            // therefore produces one Add per chosen code.
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                string ingCode = dataTable.GetValue("U_Code", i).ToString();
                                ingredientTemplate.Ingredients.U_IgdCode = ingCode;
                                ingredientTemplate.Ingredients.Add();

                            }
                            (ingredientTemplate as UIUDOBean).LoadToForm(form);
                            // In add mode the form stays in add mode. In any other mode it is
                            // switched to update mode so the change is treated as unsaved and can
                            // be saved.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    // Same flow as the ingredient branch, applied to the nutrient collection and
                    // its U_NutCode field.
                    if (choseFromListEvent.ChooseFromListUID == "CFL_Nutrients")
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                            (ingredientTemplate as UIUDOBean).LoadFromForm(form);
                            ingredientTemplate.Nutrients.SetCurrentLine(choseFromListEvent.Row - 1);
                            for (int i = 0; i < dataTable.Rows.Count; i++)
                            {
                                string nutCode = dataTable.GetValue("U_Code", i).ToString();
                                ingredientTemplate.Nutrients.U_NutCode = nutCode;
                                ingredientTemplate.Nutrients.Add();

                            }
                            (ingredientTemplate as UIUDOBean).LoadToForm(form);
                            // Same mode rule as for ingredients, so a new template being created
                            // is not turned into an update.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// The comparison is an ordinal, case-sensitive match on FormTypeEx, so only that exact
        /// form type string is handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_IgdTmpl are handled here.
                return string.Equals(itemEvent.FormTypeEx, "DORBEFEN_IgdTmpl");
            }
            catch (Exception ex) { throw; }
        }
    }
}
