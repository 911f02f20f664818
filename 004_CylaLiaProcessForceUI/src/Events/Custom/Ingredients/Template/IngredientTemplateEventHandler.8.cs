/*
 * Handles SAP Business One item events for the ingredient template form, and HandleEvent accepts
 * only events from that form type. Most handlers follow one pattern: they create an empty
 * ingredient template document with UdoFactoryClass, fill it from the form with LoadFromForm, then
 * read or change its ingredient or nutrient lines. Where lines change, they write the document
 * back with LoadToForm while the form is frozen. Matrix link clicks open the linked ingredient,
 * category or nutrient master data form. OnFormResizeAfter uses the resizer that OnFormLoadAfter
 * builds, and a "Load" user data source counts matrix load events to cancel.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using System;
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.IO;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent(Enumerators.UserFormID.DORBEFEN_IgdTmpl)]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers tbxCode as the only control whose changed value triggers the reload in
        /// OnValidateAfter.
        /// </summary>
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add(Enumerators.ItemsUIDS.tbxCode);
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Each tab sets the form's folder and pane level: 1 for the ingredient tab and 2 for
            // the nutrient tab.
            if (itemEvent.ItemUID == "tabIgd")
            {
                Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }
            if (itemEvent.ItemUID == Enumerators.ItemsUIDS.tabNut)
            {
                Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == Enumerators.ItemsUIDS.mtxIgd)
            {
                // The document is filled from the form so that the matrix rows can be read through
                // its line collections.
                IIngredientTemplate header = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == Enumerators.ItemsUIDS.colIgdCode)
                {
                    header.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    // An empty code on the clicked row opens no form.
                    if (!string.IsNullOrEmpty(header.Ingredients.IngredientCode))
                    {
                        FormOpener.OpenMasterDataForm(Enumerators.UserFormID.DORBEFEN_IDTIMD, header.Ingredients.IngredientCode, ObjectTypes.IngredientMasterData, false);
                    }
                }
                if (itemEvent.ColUID == Enumerators.ItemsUIDS.colCat)
                {
                    header.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(header.Ingredients.CategoryCode))
                    {
                        // The ingredient line's category code is passed straight to the form,
                        // unlike the nutrient category, which needs a lookup first.
                        FormOpener.OpenMasterDataForm(Enumerators.UserFormID.DORBEFEN_IDTIGC, header.Ingredients.CategoryCode, ObjectTypes.IngredientCategory, false);
                    }
                }
            }

            if (itemEvent.ItemUID == Enumerators.ItemsUIDS.mtxNut)
            {
                IIngredientTemplate header = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == Enumerators.ItemsUIDS.colNutCat)
                {
                    header.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(header.Nutrients.Category))
                    {
                        // The nutrient row stores a category value, not the record key. It is
                        // looked up by U_Code in @DORBEFEN_OIGC before the category form can be
                        // opened.
                        string categoryCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", header.Nutrients.Category);
                        FormOpener.OpenMasterDataForm(Enumerators.UserFormID.DORBEFEN_IDTIGC, categoryCode, ObjectTypes.IngredientCategory, false);
                    }
                }
                if (itemEvent.ColUID == Enumerators.ItemsUIDS.colNutCode)
                {
                    header.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(header.Nutrients.U_NutCode))
                    {
                        // The same lookup applies to nutrients: U_NutCode is resolved against
                        // U_Code in @DORBEFEN_ONUT to get the master data code.
                        string nutrientCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", header.Nutrients.U_NutCode);
                        FormOpener.OpenMasterDataForm(Enumerators.UserFormID.DORBEFEN_IDTNUT, nutrientCode, ObjectTypes.Nutrient, false);
                    }
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The "Load" user data source holds how many matrix load events to cancel. A value of
            // "2" cancels the next two, because each cancelled event lowers it by one.
            int count;
            try
            {
                // A missing or non-numeric value throws, and the empty catch lets the load event
                // go through unchanged.
                count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    // Passing false to SetBubbleEvent cancels this matrix load event.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The reload runs only when the item's value actually changed and the item is one of
            // the registered validating controls.
            if (itemEvent.ItemChanged)
            {
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientTemplate header = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    try
                    {
                        // The form is frozen during the reload so it does not redraw, and the
                        // finally block unfreezes it even if loading fails.
                        form.Freeze(true);
                        (header as UIUDOBean).LoadFromForm(form);
                        (header as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed reload is shown on the status bar and registered with the
                        // exception handler instead of being rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default height and width are read from the form's XML definition under the
                // current directory, using the item prefix given here.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                // If either dimension comes back as 0, the resizer falls back to 500 by 700, the
                // same size used when reading the XML throws.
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
            isInitResizing = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizing only happens while the form is visible, and "rctIgd" is the item passed to
            // the resizer.
            if (form.Visible)
                resizer.Resize(form, new[] { "rctIgd" });
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SelectedObjects is null when nothing was chosen, and in that case neither branch
            // changes the form.
            ChooseFromListEvent e = (ChooseFromListEvent)itemEvent.CFL_Event;
            DataTable selectedObjects = e.SelectedObjects;
            string value;
            if (selectedObjects != null)
            {
                if (e.ChooseFromListUID == "CFL_Ingredients")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate header = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Lines are filled starting from the row the list was opened from, which
                        // is converted to an index that starts at 0.
                        header.Ingredients.SetCurrentLine(e.Row - 1);
                        // For each selected row, its U_Code goes into the current ingredient line
                        // and Add is then called. Choosing three ingredients therefore sets the
                        // code and calls Add three times.
                        for (int i = 0; i < selectedObjects.Rows.Count; i++)
                        {
                            value = selectedObjects.GetValue("U_Code", i).ToString();
                            header.Ingredients.U_IgdCode = value;
                            header.Ingredients.Add();
                        }
                        (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Outside add mode, the form is switched to update mode so the new lines
                        // count as changes to save.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                if (e.ChooseFromListUID == "CFL_Nutrients")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate header = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // This uses the same row handling as the ingredient list, applied to the
                        // nutrient lines and their U_NutCode field.
                        header.Nutrients.SetCurrentLine(e.Row - 1);
                        for (int i = 0; i < selectedObjects.Rows.Count; i++)
                        {
                            value = selectedObjects.GetValue("U_Code", i).ToString();
                            header.Nutrients.U_NutCode = value;
                            header.Nutrients.Add();
                        }
                        (header as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // As with ingredients, any mode except add is switched to update mode
                        // after the nutrient lines are written back.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are declined, so none of the handlers above run for
            // them.
            return itemEvent.FormTypeEx == Enumerators.UserFormID.DORBEFEN_IgdTmpl;
        }
    }
}
