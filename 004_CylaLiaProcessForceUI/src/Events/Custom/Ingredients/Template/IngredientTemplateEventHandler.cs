/*
 * Handles SAP Business One item events for the ingredient template form: tab switching, opening
 * linked master data from matrix link arrows, skipping matrix loads by a counter, refreshing after
 * a code change, resizing, and adding rows picked in choose-from-list dialogs. Most handlers
 * create an empty ingredient template bean, fill it from the form with LoadFromForm, change it,
 * and write it back with LoadToForm, so the form itself is the shared state. OnFormLoadAfter
 * builds the resizer that OnFormResizeAfter later uses, so the load event must come first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// The base class supplies the isInitResizing, validatingControls and resizer fields and
    /// SetBubbleEvent; this class overrides only the callbacks the form needs.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        public IngredientTemplateEventHandler()
        {
            // OnFormLoadAfter sets the same flag again after it builds the resizer.
            isInitResizing = true; 
            // Use only for validate those controls when they changes 
            	validatingControls =  new System.Collections.Generic.List<string> {
            		"tbxCode",
            	};
        }

        /// <summary>
        /// Clicking tabIgd selects folder and pane level 1 and tabNut selects level 2; clicks on
        /// any other item do nothing.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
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
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "mtxIgd")
            {
                // The whole form is reloaded into a new bean on each link click, so the value read
                // is the one currently shown, including unsaved edits.
                var bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;
                (bean as API.Core.UIUDOBean).LoadFromForm(form);
                // Ingredient and category codes are passed to the opened form exactly as they are
                // stored on the line.
                if (itemEvent.ColUID == "colIgdCode")
                {
                    (bean.Ingredients as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(bean.Ingredients.IngredientCode))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", bean.Ingredients.IngredientCode, API.Core.ObjectTypes.Ingredient, false);
                }
                if (itemEvent.ColUID == "colCat")
                {
                    (bean.Ingredients as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(bean.Ingredients.CategoryCode))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", bean.Ingredients.CategoryCode, API.Core.ObjectTypes.Category, false);
                }
            }
            if (itemEvent.ItemUID == "mtxNut")
            {
                var bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;
                (bean as API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == "colNutCat")
                {
                    (bean.Nutrients as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(bean.Nutrients.Category))
                    { 
                        // A nutrient row's category is not opened directly: the matching U_Code is
                        // first looked up in @DORBEFEN_OIGC, and the result is what the category
                        // form receives.
                        string code = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", bean.Nutrients.Category);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", code, API.Core.ObjectTypes.Category, false);
                    }
                }
                if (itemEvent.ColUID == "colNutCode")
                {
                    (bean.Nutrients as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(bean.Nutrients.U_NutCode))
                    { 
                        // This is mapped the same way. The nutrient form is opened by the code
                        // found in @DORBEFEN_ONUT for the stored U_NutCode, not by that value
                        // directly.
                        string code = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", bean.Nutrients.U_NutCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", code, API.Core.ObjectTypes.Nutrient, false);
                    }
                }
            }
        }
        /// <summary>
        /// The "Load" user data source acts as a countdown of matrix loads to skip. With a value of
        /// "2", this load is cancelled and the value becomes "1". The next load is cancelled and
        /// the value becomes "0". The third load goes ahead. If the data source is missing or not
        /// numeric, the exception is swallowed and the load is not cancelled.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {   
                int loadCounts = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounts > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCounts - 1).ToString();
                }
            }
            catch (Exception)
            { 
            }
        }
        /// <summary>
        /// Runs only when the item really changed and is listed in validatingControls. The form is
        /// sent through a bean and back, so values derived from the new code are shown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;
                try
                {
                    // The form is frozen so the reload does not redraw control by control. The
                    // finally block always unfreezes it, even after an error.
                    form.Freeze(true);
                    (bean as API.Core.UIUDOBean).LoadFromForm(form);
                    (bean as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar and registered, but not rethrown, so a
                    // failed refresh leaves the form as it was.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage($"DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
             
           
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size is read from the form's XML file under the current working
                // directory, using the "DORBEFEN_IgdTmpl_" prefix.
                int defHeight = 0, defWidth = 0;
                try
                {
                    defHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(
                        System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    defWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(
                        System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    // If either dimension comes back as 0, or reading throws, the resizer falls
                    // back to 500 by 700.
                    if (defHeight == 0 || defWidth == 0)
                        resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 700);
                    else
                        resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defHeight, defWidth);
                }
                catch (Exception)
                {
                    resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 700);
                }
                isInitResizing = true;
            }
            catch (Exception)
            {
                // The outer catch only rethrows; the inner catch already handles errors from
                // reading the size.
                throw;
            }
        }
     
        /// <summary>
        /// This relies on resizer having been set by OnFormLoadAfter. Hidden forms are skipped, and
        /// only the "rctIgd" item is passed for resizing.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (form.Visible)
                    resizer.Resize(form, new[] { "rctIgd" });
                    
            }
            catch (Exception)
            {
                throw;
            }
        }

       
        /// <summary>
        /// Nothing happens when SelectedObjects is null. Otherwise the dialog's UID decides whether
        /// the ingredient or the nutrient child list receives the picked codes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            var choosenTable = cflEvent.SelectedObjects;
            if (choosenTable != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_Ingredients")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;
                        (bean as API.Core.UIUDOBean).LoadFromForm(form);
                        (bean.Ingredients as API.Core.IUDOChildBean).SetCurrentLine(cflEvent.Row - 1);
                        // Each picked row writes its U_Code to the current line and then calls
                        // Add. With two picks, the first code is set and Add is called, then the
                        // second code is set and Add is called again.
                        for (int i = 0; i < choosenTable.Rows.Count; i++)
                        {
                            string igd = choosenTable.GetValue("U_Code", i).ToString();
                            bean.Ingredients.U_IgdCode = igd;
                            (bean.Ingredients as API.Core.IUDOChildBean).Add();
                        }
                        (bean as API.Core.UIUDOBean).LoadToForm(form);
                        // Once the bean is written back, a form that is not in add mode is
                        // switched to update mode, so the change counts as an edit to the existing
                        // record.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    catch (Exception)
                    {

                        throw;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // The same flow as the ingredient branch, writing U_NutCode on the nutrient child
                // list.
                if (cflEvent.ChooseFromListUID == "CFL_Nutrients")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;
                        (bean as API.Core.UIUDOBean).LoadFromForm(form);
                        (bean.Nutrients as API.Core.IUDOChildBean).SetCurrentLine(cflEvent.Row - 1);
                        for (int i = 0; i < choosenTable.Rows.Count; i++)
                        {
                            string nut = choosenTable.GetValue("U_Code", i).ToString();
                            bean.Nutrients.U_NutCode = nut;
                            (bean.Nutrients as API.Core.IUDOChildBean).Add();
                        }
                        (bean as API.Core.UIUDOBean).LoadToForm(form);
                        // The same mode rule as the ingredient branch: add mode is kept, and any
                        // other mode becomes update mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    catch (Exception)
                    {

                        throw;
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form drawable when the nutrient update
                        // throws, while the throw above still passes the error on.
                        form.Freeze(false);
                    }
                }

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_IgdTmpl are sent to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
