/*
 * Handles SAP Business One UI item events for the ingredient template form. These cover tab
 * switching between the ingredient and nutrient panes, opening master-data forms from matrix
 * links, refreshing the form after the code field changes, adding lines picked in choose-from-list
 * dialogs, and resizing. Most handlers build an IIngredientTemplate document from the UDO factory,
 * fill it from the form with LoadFromForm, change or read it, and write it back with LoadToForm
 * while the form is frozen. OnFormLoadAfter must run before OnFormResizeAfter, because the resize
 * handler uses the resizer that the load handler creates.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.TypedCommands;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Forms;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Forms.Custom;
using SAPbouiCOM;
using System;

using System.IO;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

//Disable warning of variable naming cause PF is using own naming convention
#pragma warning disable S116 // Field names should not contain underscores
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Created in OnFormLoadAfter and used by OnFormResizeAfter to lay out the rctIgd
        /// rectangle.
        /// </summary>
        protected RectangleResizer resizer;
        /// <summary>
        /// Set to true by the constructor and again on each form load.
        /// </summary>
        protected bool isInitResizing;
        public IngredientTemplateEventHandler()
        {
            isInitResizing = true;
            // Only tbxCode is listed, so OnValidateAfter reloads the form only when that field
            // changes.
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("tbxCode");
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each tab button maps to a fixed pane level: tabIgd shows level 1 and tabNut
                // shows level 2.
                if (itemEvent.ItemUID == "tabIgd")
                {
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                }
                if (itemEvent.ItemUID == "tabNut")
                {
                    IngredientTemplateForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "mtxIgd")
                {
                    // A fresh document is loaded from the form so the selected line holds what the
                    // form currently shows.
                    IIngredientTemplate doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    doc.LoadFromForm(Form);

                    if (itemEvent.ColUID == "colIgdCode")
                    {
                        doc.Ingredients.SetCurrentLine(itemEvent.Row - 1);

                        // An empty ingredient code opens no form.
                        if (!string.IsNullOrEmpty(doc.Ingredients.IngredientCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", doc.Ingredients.IngredientCode, API.Core.ObjectTypes.Ingredient, false);
                    }

                    // Category links on the ingredient matrix pass the stored CategoryCode
                    // directly, with no lookup.
                    if (itemEvent.ColUID == "colCat")
                    {
                        doc.Ingredients.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(doc.Ingredients.CategoryCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", doc.Ingredients.CategoryCode, API.Core.ObjectTypes.IngredientCategory, false);
                    }

                }

                // The nutrient matrix follows the same pattern, but its codes need a lookup before
                // the form is opened.
                if (itemEvent.ItemUID == "mtxNut")
                {
                    IIngredientTemplate doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    doc.LoadFromForm(Form);

                    if (itemEvent.ColUID == "colNutCat")
                    {
                        doc.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(doc.Nutrients.Category))
                        {
                            // Nutrient lines hold the category's U_Code rather than the key the
                            // form opener expects, so the key is looked up in @DORBEFEN_OIGC first.
                            string catDocNum = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OIGC", "U_Code", doc.Nutrients.Category);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", catDocNum, API.Core.ObjectTypes.IngredientCategory, false);
                        }
                    }

                    if (itemEvent.ColUID == "colNutCode")
                    {
                        doc.Nutrients.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(doc.Nutrients.U_NutCode))
                        {
                            // The same lookup maps the nutrient's U_Code to its key in @DORBEFEN_ONUT
                            // before the form is opened.
                            string nutDocNum = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ONUT", "U_Code", doc.Nutrients.U_NutCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", nutDocNum, API.Core.ObjectTypes.Nutrient, false);
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// A "Load" counter in the form's user data sources suppresses matrix loads. While the
        /// counter is above zero, each load is cancelled and the counter drops by one. For example,
        /// a value of 2 cancels the next two loads, and the third load runs.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;

                try
                {
                    // If the data source is missing or its value is not a number, the exception is
                    // caught and the load proceeds without being cancelled.
                    int Load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        // Turning off the bubble event stops the default matrix load for this
                        // event only.
                        this.SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;

                // Only a changed value in a listed control triggers the reload, so tabbing through
                // an unchanged field does nothing.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientTemplate IgdTemplateItem = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;



                    try
                    {
                        // Freezing keeps the form from redrawing while every field is rewritten.
                        Form.Freeze(true);

                        IgdTemplateItem.LoadFromForm(Form, true);
                        // Writing the document back refreshes the whole form from the data read
                        // just before.
                        IgdTemplateItem.LoadToForm(Form);

                    }
                    catch (Exception exc)
                    {
                        // Refresh errors go to the status bar and the error register instead of
                        // being rethrown, so validation continues.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        // The finally block unfreezes the form even after a failed refresh.
                        Form.Freeze(false);
                    }

                }
            }
            catch (Exception ex)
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
                    // Default dimensions come from the form's XML definition under the current
                    // working directory, matched by the given prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml"), "DORBEFEN_IgdTmpl_");
                    // If either dimension comes back as 0, a fixed 500 by 700 size is used instead
                    // of the XML values.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.resizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        this.resizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    // A missing or unreadable XML file also falls back to 500 by 700.
                    this.resizer = new RectangleResizer(500, 700);
                }

                this.isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so resizes that happen while the form is not visible
                // do not move rctIgd.
                if (Form.Visible)
                    resizer.Resize(Form, "rctIgd");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = null;
            oDataTable = oCFLEvento.SelectedObjects;
            // A null selection leaves the form untouched.
            if (oDataTable != null)
            {
                // Ingredients and nutrients each have their own list dialog, and each is handled
                // separately below.
                if (oCFLEvento.ChooseFromListUID == "CFL_Ingredients")
                {
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;

                    try
                    {
                        Form.Freeze(true);
                        IIngredientTemplate Doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        Doc.LoadFromForm(Form, true);
                        // Editing starts at the row the dialog was opened from, converted to a
                        // zero-based line.
                        Doc.Ingredients.SetCurrentLine(oCFLEvento.Row - 1);
                        // Each selected row's U_Code is written to the current line and then Add
                        // is called. For example, choosing three ingredients calls Add three
                        // times.
                        for (int i = 0; i < oDataTable.Rows.Count; i++)
                        {
                            string IgdCode = oDataTable.GetValue("U_Code", i).ToString();
                            Doc.Ingredients.U_IgdCode = IgdCode;
                            Doc.Ingredients.Add();
                        }
                        Doc.LoadToForm(Form);
                        // Forms outside add mode are switched to update mode so the new lines
                        // count as unsaved changes.
                        if (Form.Mode != BoFormMode.fm_ADD_MODE)
                            Form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
                // Mirrors the ingredient branch for the nutrient matrix, using the nutrient code
                // field.
                if (oCFLEvento.ChooseFromListUID == "CFL_Nutrients")
                {
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;

                    try
                    {
                        Form.Freeze(true);
                        IIngredientTemplate Doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                        Doc.LoadFromForm(Form, true);
                        // The dialog's row is one-based, like the matrix rows above.
                        Doc.Nutrients.SetCurrentLine(oCFLEvento.Row - 1);
                        for (int i = 0; i < oDataTable.Rows.Count; i++)
                        {
                            string NutCode = oDataTable.GetValue("U_Code", i).ToString();
                            Doc.Nutrients.U_NutCode = NutCode;
                            Doc.Nutrients.Add();
                        }
                        Doc.LoadToForm(Form);
                        // The same mode rule applies here: forms in add mode stay in add mode.
                        if (Form.Mode != BoFormMode.fm_ADD_MODE)
                            Form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
            }
        }
        /// <summary>
        /// The base class calls this to decide whether the handler applies to an event.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only events from forms whose FormTypeEx is DORBEFEN_IgdTmpl are handled, so other
            // forms never reach the overrides above.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdTmpl";

        }
    }
}
#pragma warning restore S116 // Field names should not contain underscores
