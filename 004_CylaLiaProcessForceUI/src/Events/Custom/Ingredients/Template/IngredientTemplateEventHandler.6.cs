/*
 * Handles the item events of the ingredient template form: switching between the ingredient and
 * nutrient tabs, opening master data from linked matrix cells, holding back matrix loads through a
 * "Load" counter, refreshing the form after the code field changes, resizing, and adding rows
 * picked from choose-from-lists. Most handlers create a fresh ingredient template document from
 * the UDO factory, fill it from the form with LoadFromForm, read or change its lines, and write it
 * back with LoadToForm. Because of this, the form holds the document's data between events.
 * OnFormLoadAfter creates the resizer that OnFormResizeAfter uses, so a form load must come before
 * any resize. HandleEvent limits the handler to forms whose FormTypeEx is "DORBEFEN_IgdTmpl".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;



using CylaLia.ProcessForce.API.Documents.BillOfMaterial;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.ChoseList;
using CylaLia.ProcessForce.UI.Helpers.DocumentSeries;
using CylaLia.ProcessForce.UI.Forms.Validation.Document.Order;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Helpers.Warehouse;
using CylaLia.ProcessForce.UI.Forms.MasterData.WorkCenter;

using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// validatingControls lists the item UIDs whose change triggers the refresh in
        /// OnValidateAfter. Only "tbxCode" is registered.
        /// </summary>
        public IngredientTemplateEventHandler()
        {
            this.isInitResizing = true;
            this.validatingControls = new List<string>();
            this.validatingControls.Add("tbxCode");
            
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Each tab click sets its own folder and pane level: 1 for the ingredients tab and 2
            // for the nutrients tab.
            if (itemEvent.ItemUID == "tabIgd")
            {
                IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }
            if (itemEvent.ItemUID == "tabNut")
            {
                IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
        }



        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            IIngredientTemplate ingredientTemplate;
            IIngredientTemplate ingredientTemplate1;
            if (itemEvent.ItemUID == "mtxIgd")
            {

                // A new document is loaded from the form on every click, so values typed in but
                // not yet saved are used.
                ingredientTemplate = API.Core.Factory.UdoFactoryClass.CreateDocument("", (API.Core.ObjectTypes)API.Core.ObjectTypes.DORBEFEN_OIGT) as API.Documents.Ingredients.IIngredientTemplate;
                (ingredientTemplate as UIUDOBean).LoadFromForm(form);


               
                if (itemEvent.ColUID == "colIgdCode")
                {
                   
                    ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row-1);
                    if (string.IsNullOrEmpty(ingredientTemplate.Ingredients.IngredientCode) == false)
                    {
                        // The ingredient code is passed directly as the key of the ingredient
                        // master data form.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", ingredientTemplate.Ingredients.IngredientCode, ObjectTypes.DORBEFEN_OIMD, false);
                    }

                }
                else if (itemEvent.ColUID == "colCat")
                {
                    ingredientTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (string.IsNullOrEmpty(ingredientTemplate.Ingredients.CategoryCode) == false)
                    {
                        // CategoryCode is passed as the key unchanged, unlike the nutrient
                        // category column below, which is looked up first.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientTemplate.Ingredients.CategoryCode, (ObjectTypes.DORBEFEN_OIGC), false);
                    }
                }
            }
            if (itemEvent.ItemUID == "mtxNut")
            {
                ingredientTemplate1 = API.Core.Factory.UdoFactoryClass.CreateDocument("", (API.Core.ObjectTypes)API.Core.ObjectTypes.DORBEFEN_OIGT) as API.Documents.Ingredients.IIngredientTemplate;
                (ingredientTemplate1 as UIUDOBean).LoadFromForm(form);



                if (itemEvent.ColUID == "colNutCat")
                {

                    ingredientTemplate1.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (string.IsNullOrEmpty(ingredientTemplate1.Nutrients.Category) == false)
                    {
                        // The nutrient line stores a category value rather than the record key.
                        // The value is matched against U_Code in @DORBEFEN_OIGC, and the resulting
                        // code is what the form opener receives.
                        string code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", ingredientTemplate1.Nutrients.Category);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", code, ObjectTypes.DORBEFEN_OIGC, false);
                    }


                }
                else if (itemEvent.ColUID == "colNutCode")
                {
                    ingredientTemplate1.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (string.IsNullOrEmpty(ingredientTemplate1.Nutrients.U_NutCode) == false)
                    {

                        // The same lookup as for categories: the nutrient code is mapped through
                        // U_Code in @DORBEFEN_ONUT to the record key the form opener needs.
                        string code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", ingredientTemplate1.Nutrients.U_NutCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", code, ObjectTypes.DORBEFEN_ONUT, false);
                    }

                }
            }
        }

    

      /// <summary>
      /// The "Load" user data source works as a countdown. While it is positive, the matrix load is
      /// cancelled and the count drops by one. For example, "2" cancels the next two loads, and at
      /// "0" loads go through.
      /// </summary>
      public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
      {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // A missing data source or a value that is not a number throws here. The empty
                // catch swallows it and the load is not cancelled.
                int numlinesToAdd = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (numlinesToAdd > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (numlinesToAdd - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
      }
        
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The refresh runs only when the item's value actually changed and its UID is in
            // validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientTemplate document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (API.Core.ObjectTypes)API.Core.ObjectTypes.DORBEFEN_OIGT) as API.Documents.Ingredients.IIngredientTemplate;
                try
                {
                    // Freezing stops the form from repainting during the round trip. The finally
                    // block unfreezes it even when loading fails.
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures are reported on the status bar and registered with the exception
                    // handler instead of being rethrown, so the event finishes normally.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message,true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read from the form's XML definition, located under the
                // current directory, using the item prefix "DORBEFEN_IgdTmpl_".
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                // If either size is 0 or reading throws, the resizer falls back to 500 by 700,
                // given in the same height-then-width order.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    this.resizer = new RectangleResizer(500, 700);
                }
                else
                {
                    this.resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }

            }
            catch(Exception)
            {
                this.resizer = new RectangleResizer(500, 700);
            }
            // isInitResizing is set back to true, the value the constructor also gives it.
            this.isInitResizing = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Hidden forms are skipped. Only the "rctIgd" rectangle is handed to the resizer
            // created in OnFormLoadAfter.
            if (form.Visible)
            {
                this.resizer.Resize(form,
                    "rctIgd");
            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dataTable = cfl_event.SelectedObjects;

            // If SelectedObjects is null, nothing is added.
            if (dataTable != null)
            {
                if (cfl_event.ChooseFromListUID == "CFL_Ingredients")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate webInterface = API.Core.Factory.UdoFactoryClass.CreateDocument("", (API.Core.ObjectTypes)API.Core.ObjectTypes.DORBEFEN_OIGT) as API.Documents.Ingredients.IIngredientTemplate;
                        (webInterface as UIUDOBean).LoadFromForm(form);
                        // Adding starts at the line of the row where the list was opened, which is
                        // 0-based, hence Row - 1.
                        webInterface.Ingredients.SetCurrentLine(cfl_event.Row - 1);
                        // Each selected row's U_Code is written to the current ingredient line,
                        // followed by Add. Choosing three ingredients therefore sets the code and
                        // calls Add three times.
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            string ing = dataTable.GetValue("U_Code", i).ToString();
                            webInterface.Ingredients.U_IgdCode = ing;
                            webInterface.Ingredients.Add();
                        }
                        (webInterface as UIUDOBean).LoadToForm(form);
                        // Outside add mode, the form is switched to update mode so the added lines
                        // can be saved. A form in add mode keeps that mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }if(cfl_event.ChooseFromListUID == "CFL_Nutrients")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate webInterface = API.Core.Factory.UdoFactoryClass.CreateDocument("", (API.Core.ObjectTypes)API.Core.ObjectTypes.DORBEFEN_OIGT) as API.Documents.Ingredients.IIngredientTemplate;
                        (webInterface as UIUDOBean).LoadFromForm(form);
                        // The nutrient list follows the same steps as the ingredient list, writing
                        // U_NutCode on nutrient lines instead.
                        webInterface.Nutrients.SetCurrentLine(cfl_event.Row - 1);
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            string ing = dataTable.GetValue("U_Code", i).ToString();
                            webInterface.Nutrients.U_NutCode = ing;
                            webInterface.Nutrients.Add();
                        }
                        (webInterface as UIUDOBean).LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }
        }

        /// <summary>
        /// Returns true only for the ingredient template form type, so events from other forms are
        /// not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool FormIDVerification = itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";


            return FormIDVerification;
        }

    }
}
