/*
 * Handles SAP Business One UI events for the ingredient template form. These cover switching tab
 * panes, opening master-data forms from matrix link columns, reloading the form after a watched
 * field changes, resizing, holding back matrix loads, and adding chosen ingredients or nutrients
 * as lines. Most handlers build a new ingredient template document through UdoFactoryClass, fill
 * it from the form with LoadFromForm, change it, and write it back with LoadToForm, so the form
 * itself is the state shared between events. OnFormResizeAfter uses the resizer that
 * OnFormLoadAfter assigns. HandleEvent accepts only forms of type "DORBEFEN_IgdTmpl".
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes.DBEvents;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            // OnValidateAfter reloads the form only for item UIDs in this list, and only "tbxCode"
            // is added.
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The two checks are independent: "tabIgd" shows pane level 1 and "tabNut" shows pane
            // level 2, and a press on any other item changes nothing.
            if (itemEvent.ItemUID == "tabIgd")
            {
                IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }

            if (itemEvent.ItemUID == "tabNut")
            {
                IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "mtxIgd")
            {
                // The document is rebuilt from the form's current data so the clicked row's values
                // can be read.
                IIngredientTemplate ingTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_IngredientTemplate) as IIngredientTemplate;
                (ingTemplate as API.Core.UIUDOBean).LoadFromForm(form);

                if (itemEvent.ColUID == "colIgdCode")
                {
                    ingTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    // An empty code opens nothing. Ingredient and category codes from this matrix
                    // are passed directly as the key of the form to open.
                    if (!string.IsNullOrEmpty(ingTemplate.Ingredients.IngredientCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", ingTemplate.Ingredients.IngredientCode, ProcessForce.API.Core.ObjectTypes.UDO_Ingredient, false);
                }

                if (itemEvent.ColUID == "colCat")
                {
                    ingTemplate.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ingTemplate.Ingredients.CategoryCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingTemplate.Ingredients.CategoryCode, ProcessForce.API.Core.ObjectTypes.UDO_IngredientCategory, false);
                }
            }

            if (itemEvent.ItemUID == "mtxNut")
            {
                IIngredientTemplate ingTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_IngredientTemplate) as IIngredientTemplate;
                (ingTemplate as API.Core.UIUDOBean).LoadFromForm(form);

                if (itemEvent.ColUID == "colNutCat")
                {
                    ingTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ingTemplate.Nutrients.Category))
                    {
                        // The nutrient line holds a category U_Code value rather than the record
                        // key. GetMasterDataCode therefore looks up the matching code in
                        // "@DORBEFEN_OIGC" before the category form is opened.
                        string xx = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(
                                string.Empty, "@DORBEFEN_OIGC", "U_Code", ingTemplate.Nutrients.Category);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", xx, ProcessForce.API.Core.ObjectTypes.UDO_IngredientCategory, false);
                    }
                }

                if (itemEvent.ColUID == "colNutCode")
                {
                    ingTemplate.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ingTemplate.Nutrients.U_NutCode))
                    {
                        // Same lookup for the nutrient code, against "@DORBEFEN_ONUT", before
                        // opening the nutrient form.
                        string yy = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(
                                string.Empty, "@DORBEFEN_ONUT", "U_Code", ingTemplate.Nutrients.U_NutCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", yy, ProcessForce.API.Core.ObjectTypes.UDO_Nutrient, false);
                    }
                }
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            int loadCol;
            try
            {
                // The "Load" user data source works as a countdown. While it is above zero, each
                // matrix load is cancelled and the counter is lowered by one, so a value of 2
                // blocks the next two loads and lets the third through.
                loadCol = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCol > 0)
                {
                    // SetBubbleEvent(false) cancels this load event. A value that cannot be
                    // converted to an integer throws, the exception is swallowed, and the load
                    // goes ahead.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCol - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Runs only when the item's value actually changed and the item is a watched control.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientTemplate ingTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_IngredientTemplate) as IIngredientTemplate;

                try
                {
                    // Freezing hides the redraws during the round trip, in which LoadToForm
                    // rewrites the form from the document that was just read from it. The finally
                    // block unfreezes the form even if the reload fails.
                    form.Freeze(true);
                    (ingTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                    (ingTemplate as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // A failure is shown in the status bar and also registered with the exception
                    // handler, so the user sees it and it is recorded.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)

        {
            try
            {
                // The default size comes from the form's XML definition, located under the current
                // working directory.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                // If either dimension is 0, or reading the XML throws, the resizer falls back to
                // 500 by 700, passed in the same height-then-width order.
                if (defaultHeight == 0 || defaultWidth == 0)
                    resizer = new RectangleResizer(500, 700);
                else
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(500, 700);
            }
            isInitResizing = true;
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizes only visible forms. "rctIgd" is the item list handed to the resizer.
            if (form.Visible)
            {
                resizer.Resize(form, new string[] { "rctIgd" });
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oCFLE = itemEvent.CFL_Event;
            var oDataTable =
                oCFLE.SelectedObjects;
            // Nothing happens when no selection table is returned.
            if (oDataTable != null)
            {
                if (oCFLE.ChooseFromListUID == "CFL_Ingredients")
                {
                    Form uform = itemEvent.CurrentForm;
                    try
                    {
                        uform.Freeze(true);
                        IIngredientTemplate ingTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_IngredientTemplate) as IIngredientTemplate;
                        (ingTemplate as API.Core.UIUDOBean).LoadFromForm(uform);
                        // Writing starts at the row the list was opened from, converted to a
                        // zero-based line. For each selected row, its U_Code is set on the current
                        // line and Add is called, so three chosen ingredients give three Add
                        // calls.
                        ingTemplate.Ingredients.SetCurrentLine(oCFLE.Row - 1);
                        for (int iCount = 0; iCount < oDataTable.Rows.Count; iCount++)
                        {
                            string IgdCode = oDataTable.GetValue("U_Code", iCount)
                                .ToString();
                            ingTemplate.Ingredients.U_IgdCode = IgdCode;
                            ingTemplate.Ingredients.Add();
                        };
                        (ingTemplate as API.Core.UIUDOBean).LoadToForm(uform);
                        // After the write-back, a form that is not in add mode is put into update
                        // mode so the added lines count as a change to the record.
                        if (uform.Mode != BoFormMode.fm_ADD_MODE)
                            uform.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally { uform.Freeze(false); }
                }
                if (oCFLE.ChooseFromListUID == "CFL_Nutrients")
                {
                    Form uform = itemEvent.CurrentForm;
                    try
                    {
                        uform.Freeze(true);
                        IIngredientTemplate ingTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_IngredientTemplate) as IIngredientTemplate;
                        (ingTemplate as API.Core.UIUDOBean).LoadFromForm(uform);
                        // Same flow for nutrients, with each selected U_Code written to U_NutCode.
                        // The local name IgdCode is reused from the ingredient branch.
                        ingTemplate.Nutrients.SetCurrentLine(oCFLE.Row - 1);
                        for (int iCount = 0; iCount < oDataTable.Rows.Count; iCount++)
                        {
                            string IgdCode = oDataTable.GetValue("U_Code", iCount)
                                .ToString();
                            ingTemplate.Nutrients.U_NutCode = IgdCode;
                            ingTemplate.Nutrients.Add();
                        };
                        (ingTemplate as API.Core.UIUDOBean).LoadToForm(uform);
                        if (uform.Mode != BoFormMode.fm_ADD_MODE)
                            uform.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally { uform.Freeze(false); }
                }
            }
        }

        [Log]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_FORM_LOAD)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_FORM_RESIZE)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_CHOOSE_FROM_LIST)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_VALIDATE)]
        [SwitchEvent(SAPbouiCOM.BoEventTypes.et_MATRIX_LOAD)]

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this form type, so the handler ignores events from every other
            // form.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
