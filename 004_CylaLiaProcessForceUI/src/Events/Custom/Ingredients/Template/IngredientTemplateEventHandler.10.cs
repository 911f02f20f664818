/*
 * Handles item events on the ingredient template form. Most handlers read the form into an
 * ingredient template document from UdoFactoryClass and inspect or change one of its ingredient or
 * nutrient lines. Where something changed, they write it back with LoadToForm inside
 * Freeze(true)/Freeze(false). Matrix links open the master data form of the clicked code,
 * choose-from-list picks append lines, tab presses switch pane levels, and a resizer built at form
 * load from the form's XML sizes is used on every visible resize. A counter in the Load user data
 * source lets OnMatrixLoadBefore cancel matrix loads while it is above zero.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.UI.Forms.Custom.ProcessForms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.ProcessForceForms;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// Handles item events only for forms whose FormTypeEx is "DORBEFEN_IgdTmpl"; HandleEvent at the
    /// end of the class applies the same filter.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only tbxCode is in validatingControls, so OnValidateAfter refreshes the form only for
        /// that item.
        /// </summary>
        public IngredientTemplateEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>() { "tbxCode"};
        }

      

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // tabIgd shows pane level 1 and tabNut shows pane level 2.
            if (itemEvent.ItemUID == "tabIgd")
            {
                Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }
            if (itemEvent.ItemUID == "tabNut")
            {
                Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "mtxIgd")
            {
                API.Documents.Ingredients.IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Templates) as API.Documents.Ingredients.IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == "colIgdCode")
                {
                    udo.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(udo.Ingredients.IngredientCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", udo.Ingredients.IngredientCode, ObjectTypes.IngredientMasterData, false);
                    }

                }
                if (itemEvent.ColUID == "colCat")
                {
                    udo.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(udo.Ingredients.CategoryCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", udo.Ingredients.CategoryCode, ObjectTypes.IngredientCategory, false);
                    }
                }
            }

            if (itemEvent.ItemUID == "mtxNut")
            {
                API.Documents.Ingredients.IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Templates) as API.Documents.Ingredients.IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == "colNutCat")
                {
                    udo.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(udo.Nutrients.Category))
                    {
                        // The nutrient line holds the category value, not a master data key, so
                        // the key is looked up through U_Code in @DORBEFEN_OIGC before the form
                        // opens.
                        string ingredientCategorymdCode = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", udo.Nutrients.Category);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientCategorymdCode, ObjectTypes.IngredientCategory, false);
                    }
                }
                if (itemEvent.ColUID == "colNutCode")
                {
                    udo.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(udo.Nutrients.U_NutCode))
                    {
                        // The nutrient code is likewise mapped to its master data key through
                        // U_Code in @DORBEFEN_ONUT.
                        string nutrientmdCode = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", udo.Nutrients.U_NutCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutrientmdCode, ObjectTypes.Nutrients, false);
                    }
                }
            }
            
        }

      

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // While Load holds a positive count, each matrix load is cancelled and the count
                // drops by one. A value of 4 cancels this load and stores 3, and after four loads
                // the count is 0 and loads run again. A missing source or a non-numeric value
                // throws and is ignored, so the load goes on.
                int loadCharCode = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCharCode > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (--loadCharCode).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Runs only when the item's value changed; reading the form into the document and
            // writing it back refreshes the form from the document.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                API.Documents.Ingredients.IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Templates) as API.Documents.Ingredients.IIngredientTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // Default height and width come from the template form's XML under the working
                // directory; if either is 0 or reading fails, the resizer falls back to 500 by
                // 700.
                int defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                int defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new Helpers.RectangleResizer(500, 700);
                }
                else
                {
                    resizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                resizer = new Helpers.RectangleResizer(500, 700);
            }

            isInitResizing = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Hidden forms are not resized, and rctIgd is the only rectangle passed to the
            // resizer.
            if (form.Visible)
            {
                resizer.Resize(form, new string[] { "rctIgd" });
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvenrt = itemEvent.CFL_Event;
            DataTable dtSelectedObjects = cflEvenrt.SelectedObjects;
            // A list closed with no selection returns here without touching the form.
            if (dtSelectedObjects == null)return;
                      
             if (cflEvenrt.ChooseFromListUID == "CFL_Ingredients")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Templates) as API.Documents.Ingredients.IIngredientTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                   
                    // The current line is set to the list's row minus one, and each selected row's
                    // U_Code is then written and added, so picking three ingredients adds three
                    // lines. No exception is caught here, so one still reaches the caller after
                    // the finally unfreezes the form.
                    udo.Ingredients.SetCurrentLine(cflEvenrt.Row - 1);

                    for (int i = 0; i < dtSelectedObjects.Rows.Count; i++)
                    {
                        string code = dtSelectedObjects.GetValue("U_Code", i).ToString();
                        
                        udo.Ingredients.U_IgdCode = code;
                        udo.Ingredients.Add();
                        
                    }
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // Forms not in add mode go to update mode so the new lines can be saved.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            
            if (cflEvenrt.ChooseFromListUID == "CFL_Nutrients")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Templates) as API.Documents.Ingredients.IIngredientTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                
                    // Nutrient picks follow the same steps as ingredient picks but write U_NutCode
                    // instead.
                    udo.Nutrients.SetCurrentLine(cflEvenrt.Row - 1);

                    for (int i = 0; i < dtSelectedObjects.Rows.Count; i++)
                    {
                        string code = dtSelectedObjects.GetValue("U_Code", i).ToString();
                        udo.Nutrients.U_NutCode = code;
                        udo.Nutrients.Add();
                    }
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
          

           
        }



        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
