/*
 * Handles the UI events of the form whose type is "DORBEFEN_IgdTmpl": tab switching, opening
 * linked master data from matrix link columns, refreshing after the code field changes, resizing,
 * and adding matrix rows from choose-from-list picks. Most handlers follow the same round trip.
 * They build an empty ingredient template document from UdoFactoryClass, copy the form's current
 * values into it with LoadFromForm, work on one line, then write it back with LoadToForm.
 * OnFormResizeAfter uses the resizer that OnFormLoadAfter assigns. HandleEvent limits all of this
 * to the one form type.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Helpers;
using System.IO;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database.FilteredSelect;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// validatingControls names the items whose changed value makes OnValidateAfter rebuild the
        /// form from the document; only "tbxCode" is registered here.
        /// </summary>
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
        }

        /// <summary>
        /// Each tab maps to its own pane level, with "tabIgd" to 1 and "tabNut" to 2, so each tab
        /// shows only its own matrix.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tabIgd")
            {
                CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }
             
            if (itemEvent.ItemUID == "tabNut")
            {
                CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }
            
        }

        /// <summary>
        /// Matrix rows are 1-based while document lines are 0-based, so every branch calls
        /// SetCurrentLine(Row - 1); clicking row 3 selects line index 2. A link with an empty value
        /// opens nothing.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "mtxIgd")
            {
                IIngredientTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (document as UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == "colIgdCode")
                {
                    document.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(document.Ingredients.IngredientCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", document.Ingredients.IngredientCode, ObjectTypes.IngredientMasterData, false);
                    }
                }

                if(itemEvent.ColUID == "colCat")
                {
                    document.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(document.Ingredients.CategoryCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", document.Ingredients.CategoryCode, ObjectTypes.IngredientCategory, false);
                    }
                }
            }

            // Unlike the ingredient columns, the nutrient columns do not open the form with the
            // row's value directly. The value first goes through GetMasterDataCode with the table
            // and U_Code field named here, and the returned code is used as the key.
            if (itemEvent.ItemUID == "mtxNut")
            {
                IIngredientTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (document as UIUDOBean).LoadFromForm(form);
                if (itemEvent.ColUID == "colNutCat")
                {
                    document.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(document.Nutrients.Category))
                    {
                        string catCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", document.Nutrients.Category);

                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", catCode, ObjectTypes.IngredientCategory, false);
                    }
                }

                if (itemEvent.ColUID == "colNutCode")
                {
                    document.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(document.Nutrients.U_NutCode))
                    {
                        string nutCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", document.Nutrients.U_NutCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutCode, API.Core.ObjectTypes.Nutrient, false);
                    }
                }

            }
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown. While it is above zero, each matrix
        /// load is cancelled and the counter drops by one, so a value of 2 suppresses the next two
        /// loads. Any failure, such as a missing data source or a non-numeric value, is swallowed
        /// and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only a changed value in a registered control triggers the refresh. Copying the form into
        /// the document and straight back lets the document's own logic recompute the form's
        /// contents.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;

                // The form is frozen during the round trip and always unfrozen in finally. A
                // failure is shown on the status bar and registered, but it is not rethrown.
                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                } 
            }
        }

        /// <summary>
        /// Reads the default height and width from the form's XML definition under the current
        /// directory, using the "DORBEFEN_IgdTmpl_" prefix. If either value is 0 or reading throws,
        /// it falls back to height 500 and width 700.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    this.resizer = new RectangleResizer(500, 700);
                }
                else
                {
                    this.resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception) { this.resizer = new RectangleResizer(500, 700); }
            // Set after every load so the next resize is treated as an initial one, matching the
            // constructor's setting.
            this.isInitResizing = true;
        }
        /// <summary>
        /// Resizing is skipped while the form is hidden; only the "rctIgd" item is passed to the
        /// resizer.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (form.Visible)
            {
                this.resizer.Resize(form, new string[]
                {
                    "rctIgd"
                });
            }
        }

        /// <summary>
        /// SelectedObjects is null when the list closes without a choice, and then nothing changes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            ChooseFromListEvent pCFL = itemEvent.CFL_Event;
            DataTable selectedData = pCFL.SelectedObjects;
            if (selectedData != null)
            {
                if (pCFL.ChooseFromListUID == "CFL_Ingredients")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        (document as UIUDOBean).LoadFromForm(form);

                        // Editing starts at the line of the row the list was opened from (Row -
                        // 1). For each selected record, its U_Code goes into the current line and
                        // Add is called, so picking three ingredients makes three assignments and
                        // three Add calls.
                        document.Ingredients.SetCurrentLine(pCFL.Row - 1);
                        for (int ii = 0; ii < selectedData.Rows.Count; ii++)
                        {
                            string igdCode = selectedData.GetValue("U_Code", ii).ToString();
                            document.Ingredients.U_IgdCode = igdCode;
                            document.Ingredients.Add();
                        }
                        (document as UIUDOBean).LoadToForm(form);
                        // Any mode other than add is switched to update so that the edited record
                        // counts as changed; in add mode the new record keeps its mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }


                if (pCFL.ChooseFromListUID == "CFL_Nutrients")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IIngredientTemplate document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        (document as UIUDOBean).LoadFromForm(form);

                        // Same flow as the ingredient branch, but it writes the picked U_Code
                        // values into the nutrient lines.
                        document.Nutrients.SetCurrentLine(pCFL.Row - 1);
                        for (int ii = 0; ii < selectedData.Rows.Count; ii++)
                        {
                            string nutCode = selectedData.GetValue("U_Code", ii).ToString();
                            document.Nutrients.U_NutCode = nutCode;
                            document.Nutrients.Add();
                        }
                        (document as UIUDOBean).LoadToForm(form);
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
        /// <summary>
        /// Returning true only for FormTypeEx "DORBEFEN_IgdTmpl" keeps every handler above from
        /// running on other forms.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
