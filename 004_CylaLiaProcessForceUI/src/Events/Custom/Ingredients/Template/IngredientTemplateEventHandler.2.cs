/*
 * Handles SAP Business One UI events for the DORBEFEN_IgdTmpl form, which shows an ingredients
 * matrix and a nutrients matrix on two tabs. Most handlers follow one pattern: they create an
 * empty IIngredientTemplate through UdoFactoryClass, call LoadFromForm on it, work on one matrix
 * line, and, after changes, call LoadToForm while the form is frozen. OnFormLoadAfter builds the
 * resizer that OnFormResizeAfter later relies on. A "Load" user data source acts as a counter that
 * lets OnMatrixLoadBefore cancel a set number of matrix loads.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        [Log]
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            // Only the tbxCode control triggers the reload in OnValidateAfter; other validated
            // items are ignored there.
            validatingControls = new System.Collections.Generic.List<string>() { "tbxCode" };
        }
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each tab maps to a fixed pane level: the ingredients tab to 1 and the nutrients
                // tab to 2. Any other pressed item leaves the panes unchanged.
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

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Each matrix branch builds its own template from the current form contents, so
                // the link follows the values on screen, including unsaved edits.
                if (itemEvent.ItemUID == "mtxIgd")
                {
                    IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (ingredientTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colIgdCode")
                    {
                        ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        // Ingredient lines hold the codes that the target forms open with
                        // directly, so no table lookup is needed. An empty code opens nothing.
                        if (!string.IsNullOrEmpty(ingredientTemplate.Ingredients.IngredientCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", ingredientTemplate.Ingredients.IngredientCode, API.Core.ObjectTypes.Ingredient, false);
                    }
                    if (itemEvent.ColUID == "colCat")
                    {
                        ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(ingredientTemplate.Ingredients.CategoryCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientTemplate.Ingredients.CategoryCode, API.Core.ObjectTypes.IngredientCategory, false);
                    }
                }
                if (itemEvent.ItemUID == "mtxNut")
                {
                    IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (ingredientTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "colNutCat")
                    {
                        ingredientTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(ingredientTemplate.Nutrients.Category))
                        {
                            // Nutrient lines store the category's U_Code value, so the record key
                            // has to be looked up in @DORBEFEN_OIGC before the category form can be
                            // opened.
                            var category = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", ingredientTemplate.Nutrients.Category);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", category, API.Core.ObjectTypes.IngredientCategory, false);
                        }
                    }
                    if (itemEvent.ColUID == "colNutCode")
                    {
                        ingredientTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(ingredientTemplate.Nutrients.U_NutCode))
                        {
                            // Same lookup for nutrients: the line holds U_NutCode, which is
                            // matched against U_Code in @DORBEFEN_ONUT to get the key the nutrient
                            // form opens with.
                            var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", ingredientTemplate.Nutrients.U_NutCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", code, API.Core.ObjectTypes.Nutrient, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The value is a countdown of matrix loads still to be suppressed. For
                    // example, with "2" the first load is cancelled and the value becomes "1", the
                    // second is cancelled and it becomes "0", and the third goes through. If the
                    // data source is missing or its value is not a number, the exception is
                    // swallowed and the load proceeds.
                    int remainig = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (remainig > 0)
                    {
                        // Clearing the bubble flag cancels this matrix load. The counter is
                        // decremented only when a load is actually cancelled.
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--remainig).ToString();
                    }
                }
                catch (Exception ex) { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The refresh runs only when the validated value really changed and the item is in
                // validatingControls, so leaving tbxCode without editing it does nothing.
                if (itemEvent.ItemChanged)
                {
                    if (validatingControls.Contains(itemEvent.ItemUID))
                    {
                        IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        try
                        {
                            // The form is frozen so the read-and-rewrite cycle does not redraw it
                            // step by step. The finally block unfreezes it even when loading
                            // fails. Failures are shown in the status bar and registered rather
                            // than rethrown, so the event itself completes.
                            form.Freeze(true);
                            (ingredientTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                            (ingredientTemplate as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception exc)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                        finally { form.Freeze(false); }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML definition under the current
                    // working directory. The same file and prefix are used for height and width.
                    int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    // A zero in either dimension falls back to 500 by 700, the same size used when
                    // reading the XML throws. The constructor takes height first, then width.
                    if (height == 0 || width == 0)
                        this.resizer = new RectangleResizer(500, 700);
                    else
                        this.resizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    this.resizer = new RectangleResizer(500, 700);
                }
                // isInitResizing is set again on every form load, not only in the constructor.
                isInitResizing = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // The resizer created in OnFormLoadAfter must already exist here. Hidden forms are
                // skipped, and only the rctIgd rectangle is resized.
                if (form.Visible)
                    resizer.Resize(form, "rctIgd");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dt = cflEvent.SelectedObjects;
                // A null SelectedObjects, for example when the list is closed without a choice,
                // leaves the form untouched.
                if (dt != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Ingredients")
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                            (ingredientTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                            // Selection starts on the matrix row the list was opened from,
                            // converted to a zero-based index the same way as for link presses.
                            ingredientTemplate.Ingredients.SetCurrentLine(cflEvent.Row - 1);
                            // Every selected row writes its U_Code into the current ingredient
                            // line, and Add is then called. Choosing three ingredients therefore
                            // runs three assign-and-Add steps before one LoadToForm pushes the
                            // result back to the form.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string code = dt.GetValue("U_Code", i).ToString();
                                ingredientTemplate.Ingredients.U_IgdCode = code;
                                ingredientTemplate.Ingredients.Add();
                            }
                            (ingredientTemplate as API.Core.UIUDOBean).LoadToForm(form);
                            // A record that already exists is switched to update mode so the added
                            // lines count as a change, while a new record stays in add mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally { form.Freeze(false); }
                    }
                    if (cflEvent.ChooseFromListUID == "CFL_Nutrients")
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            IIngredientTemplate ingredientTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                            (ingredientTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                            ingredientTemplate.Nutrients.SetCurrentLine(cflEvent.Row - 1);
                            // The nutrients list uses the same flow: each selected U_Code goes
                            // into U_NutCode, followed by Add, starting from the row the list was
                            // opened on.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string code = dt.GetValue("U_Code", i).ToString();
                                ingredientTemplate.Nutrients.U_NutCode = code;
                                ingredientTemplate.Nutrients.Add();
                            }
                            (ingredientTemplate as API.Core.UIUDOBean).LoadToForm(form);
                            // As with ingredients, only forms outside add mode are moved to update
                            // mode after the nutrient lines change.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally { form.Freeze(false); }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The form type compared here is the same string given to the EnableEvent attribute on the
        /// class.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler only takes events for forms of type DORBEFEN_IgdTmpl.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
