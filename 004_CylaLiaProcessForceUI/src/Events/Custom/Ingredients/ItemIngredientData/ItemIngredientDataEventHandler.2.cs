/*
 * Handles the item events of forms whose type is "DORBEFEN_ItmIgdData", the per-item ingredient
 * data record. Most handlers use the same round trip: create an IItemIngredientData document
 * through UdoFactoryClass, read the form into it with LoadFromForm, change header fields or lines,
 * and write it back with LoadToForm while the form is frozen. After such a change, a form that is
 * not in add mode is moved to update mode. Choose-from-list results fill ingredient, allergen,
 * nutrient, specification and classification lines, and link columns and link buttons open the
 * related master data forms. Revision picking goes out to the DataSelector form and comes back
 * through OnDataSelectionAfter, while ItemIngredientDataFormHelper handles the certificate grid
 * "dtCerts".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Gantt;
using CylaLia.Core.Misc;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.ImportExport;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using System.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.ProcessForce.API.Documents.Sales.Contracts;
using System.IO;
using System.Threading;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    /// <summary>
    /// The form type given here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal class ItemIngredientDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Claims an event only when the form type matches exactly; the == comparison is ordinal
        /// and case-sensitive, so any other form type is left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Fills the inherited validatingControls list, which OnValidateAfter checks to decide
        /// whether a changed control needs a full form refresh through the document.
        /// </summary>
        public ItemIngredientDataEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("tbxItmCde");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
            validatingControls.Add("mtxNut");
            validatingControls.Add("mtxNut");
            validatingControls.Add("tbxKCal");
        }

        /// <summary>
        /// Switches tabs to their pane level and runs the rollup calculation when "btnCalc" is
        /// pressed.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each tab has a fixed pane level: ingredients 1, nutrients 2, allergens 3,
                // certificates 4 and specifications 5. For example, pressing "tabAlg" shows pane
                // 3.
                if (itemEvent.ItemUID == "tabIgd")
                {
                    ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                }

                if (itemEvent.ItemUID == "tabNut")
                {
                    ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                }

                if (itemEvent.ItemUID == "tabAlg")
                {
                    ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
                }

                if (itemEvent.ItemUID == "tabCert")
                {
                    ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 4, true);
                }

                if (itemEvent.ItemUID == "tabSpec")
                {
                    ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 5, true);
                }

                // The form is rewritten only when Rollup returns true. When it returns false,
                // neither the form data nor the form mode changes.
                if (itemEvent.ItemUID == "btnCalc")
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    // The finally also unfreezes on paths where the form was never frozen, for
                    // example when Rollup returns false or LoadFromForm throws.
                    try
                    {
                        doc.LoadFromForm(itemEvent.CurrentForm, true);
                        if (doc.Rollup())
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            doc.LoadToForm(itemEvent.CurrentForm);
                            // A form in add mode stays in add mode; any other mode becomes update
                            // mode, which marks the record as changed.
                            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces the standard list for "CFL_REV" with the DataSelector form, which lists the
        /// revisions of the item in the header.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_REV")
                {
                    // The item code comes from row 0 of the header data source, so this uses the
                    // value currently on the form even if it has not been saved.
                    string itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").GetValue("U_ItemCode", 0);
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        // With no item code there is nothing to list revisions for, so only an
                        // error message is shown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemIgdData_ItemCode_Empty");
                    }
                    else
                    {
                        // FormUid and the prepared query are set before the DataSelector form is
                        // loaded, because that form is opened without any other arguments.
                        DataSelectorForm.FormUid = FormUID;
                        var query = new QueryManager
                        {
                            CommandText = QueryResourceManager.GetResurce("GetItemRevisions")
                        };
                        // The header item code is bound as the "ItemCode" parameter of the
                        // "GetItemRevisions" query resource.
                        query.AddParameter("ItemCode", itemCode);
                        DataSelectorForm.DataTable = query.GetPreparedSQL();
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }
                    // Cancelling here on both branches means the standard choose-from-list for
                    // revisions never opens, whether or not an item code was present.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies a choose-from-list selection to the form. The branch is chosen by
        /// ChooseFromListUID, and most branches read their codes from the selected objects table.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // In find mode the fields are search criteria, so selections are not pushed
                // through the document or the mode switch.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                var cfl_event = itemEvent.CFL_Event;
                var dt = cfl_event.SelectedObjects;
                // When no selected objects are returned, nothing on the form changes.
                if (dt != null)
                {

                    // Only the first selected item is used. It sets the header item code and
                    // default revision, then shows the item name and inventory unit read from
                    // OITM.
                    if (cfl_event.ChooseFromListUID == "CFL_ITM")
                    {
                        string itemCode = dt.GetValue("ItemCode", 0);
                        string itemName = dt.GetValue("ItemName", 0);
                        string revisionCode = string.Empty;
                        // The header revision is set to the value returned here for the chosen
                        // item code.
                        var revision = API.Tools.ItemUtils.ItemDetails.GetDefaultRevisionForItem("", itemCode, out revisionCode);
                        itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_ItemCode", 0, itemCode);
                        itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, revision);
                        // Name and unit go into user data sources, so they are displayed but not
                        // stored in the header table.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNme").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "ItemName", "ItemCode", itemCode);
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmUom").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "InvntryUom", "ItemCode", itemCode);
                        if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        // The form is rewritten through the document so that everything shown
                        // matches the new item.
                        RefreshForm(itemEvent.CurrentForm);
                    }

                    // Writes the selected ingredients into lines, starting at the matrix row the
                    // list was opened from. cfl_event.Row is 1-based, so Row - 1 is the line
                    // index.
                    if (cfl_event.ChooseFromListUID == "CFL_IGD")
                    {
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            doc.LoadFromForm(itemEvent.CurrentForm, true);
                            doc.Ingredients.SetCurrentLine(cfl_event.Row - 1);
                            // Each selected object writes its code to the current line and then
                            // calls Add. Picking three ingredients from row 2 therefore starts at
                            // line index 1 and calls Add three times.
                            for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                string igdCode = dt.GetValue("U_Code", i);
                                doc.Ingredients.U_IgdCode = igdCode;
                                doc.Ingredients.Add();
                            }
                            doc.LoadToForm(itemEvent.CurrentForm);
                            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, ex: ex);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                    // Follows the same pattern as the ingredient branch, this time for allergen
                    // lines and their "U_Code" values, starting at line index Row - 1.
                    if (cfl_event.ChooseFromListUID == "CFL_ALG")
                    {
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            doc.LoadFromForm(itemEvent.CurrentForm, true);
                            doc.Allergens.SetCurrentLine(cfl_event.Row - 1);
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string algCode = dt.GetValue("U_Code", i);
                                doc.Allergens.U_AlgCode = algCode;
                                doc.Allergens.Add();
                            }
                            doc.LoadToForm(itemEvent.CurrentForm);
                            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, ex: ex);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                    // Follows the same pattern for nutrient lines. Errors are shown and logged
                    // here too instead of propagating.
                    if (cfl_event.ChooseFromListUID == "CFL_NUT")
                    {
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            doc.LoadFromForm(itemEvent.CurrentForm, true);
                            doc.Nutrients.SetCurrentLine(cfl_event.Row - 1);
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string nutCode = dt.GetValue("U_Code", i);
                                doc.Nutrients.U_NutCode = nutCode;
                                doc.Nutrients.Add();
                            }
                            doc.LoadToForm(itemEvent.CurrentForm);
                            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, ex: ex);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                    // Fills specification lines with the selected business partner codes. This
                    // branch has no freeze and no local catch, so an exception goes to the
                    // method's outer catch.
                    if (cfl_event.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        var form = itemEvent.CurrentForm;
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                        doc.LoadFromForm(form, true);
                        doc.Specifications.SetCurrentLine(cfl_event.Row - 1);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // The value is read from CFL_Event.SelectedObjects, which is the same
                            // table held in dt, using the "CardCode" column.
                            string bpCode = itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", i).ToString();
                            doc.Specifications.U_BPCode = bpCode;
                            doc.Specifications.Add();
                        }
                        doc.LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                    }

                    // Writes selected classification codes into lines. Unlike the other line
                    // branches, it reuses an empty trailing line instead of always adding one.
                    if (cfl_event.ChooseFromListUID == "CFL_ClassCode")
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            var selectedRows = itemEvent.CFL_Event.SelectedObjects.Rows.Count;
                            form.Freeze(true);
                            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                            doc.LoadFromForm(form, true);
                            // The first selection overwrites the line the list was opened from.
                            // Each later selection moves to the last line and calls Add only when
                            // that line already has a code. For example, opening on row 2 and
                            // choosing A and B writes A to line index 1; B then checks the last
                            // line and adds a new line if that line is filled.
                            for (int i = 0; i < selectedRows; i++)
                            {
                                if (i == 0)
                                {
                                    doc.Classifications.SetCurrentLine(cfl_event.Row - 1);
                                }
                                else
                                {
                                    doc.Classifications.SetCurrentLine(doc.Classifications.Count - 1);
                                    if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                                        doc.Classifications.Add();
                                }

                                doc.Classifications.U_ClassCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_Code", i);
                            }

                            doc.LoadToForm(form);
                            // After the lines are written back, the certificates are loaded for
                            // the classification line the list was opened from.
                            ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(doc, itemEvent.CurrentForm, itemEvent.Row - 1);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                    // Writes only the first selected category straight into the header data
                    // source; an empty code leaves the form unchanged.
                    if (cfl_event.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        string igdCategoryCode = dt.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(igdCategoryCode))
                        {
                            var form = itemEvent.CurrentForm;
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Category", 0, igdCategoryCode);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    // Loads the chosen template by its code, then sets the template code on the
                    // document and writes the document back so the form is rebuilt from it.
                    if (cfl_event.ChooseFromListUID == "CFL_IgdTmpl")
                    {
                        string igdTemplateCode = dt.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(igdTemplateCode))
                        {
                            var form = itemEvent.CurrentForm;
                            var igdTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdTmpl) as IIngredientTemplate;
                            igdTemplate.GetByTmplCode(igdTemplateCode);
                            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                            doc.LoadFromForm(form, true);
                            doc.U_IgdTmpl = igdTemplateCode;
                            doc.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }


                    // Writes the selected partner code, and its name read from OCRD, into the
                    // certificate data table. The event row index is used as given, without the
                    // Row - 1 applied to matrix lines.
                    if (cfl_event.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        var form = itemEvent.CurrentForm;
                        string bpCode = dt.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            string bpName = MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", bpCode);
                            DataTable dtCerts = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            dtCerts.SetValue("colBpCode", itemEvent.Row, bpCode);
                            dtCerts.SetValue("colBpName", itemEvent.Row, bpName);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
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
        /// Every validate-after event on this form runs AddNewCertificateLine. A full refresh
        /// happens only when the value actually changed and the control is in validatingControls.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    RefreshForm(form);
                }

                ItemIngredientDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the form from itself by reading it into a fresh document and writing that
        /// document straight back. Errors are shown and logged instead of thrown, and the form is
        /// always unfrozen.
        /// </summary>
        private static void RefreshForm(Form form)
        {
            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
            try
            {
                form.Freeze(true);
                doc.LoadFromForm(form, true);
                doc.LoadToForm(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix load events to cancel. While
        /// the value is above zero, each event is cancelled and the value drops by one. For
        /// example, "2" cancels the next two loads and lets the third run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // If "Load" cannot be converted to a number, the exception is swallowed and
                    // the matrix load goes ahead as usual.
                    int lineNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (lineNumber > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (lineNumber - 1).ToString();
                    }
                }
                catch (Exception E)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Receives the revision chosen in the DataSelector form. The header is written only when a
        /// selector form UID is set, the target form has this form type, and exactly one row was
        /// selected.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (form.TypeEx == "DORBEFEN_ItmIgdData")
                    {
                        if (data.Count == 1)
                        {
                            // The single selected row is reached through its key, and its "U_Code"
                            // becomes the header revision.
                            var code = data[data.Keys[0]]["U_Code"].ToString();
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, code);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;

                            // The selector state is released only after a successful single
                            // selection. With zero or several rows selected, nothing is disposed.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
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
        /// Opens the master data record behind a link column of the ingredient, allergen, nutrient
        /// or classification matrix. The default link is cancelled only when the line has a code;
        /// otherwise the default link behaviour runs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "colIgdCode")
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(itemEvent.CurrentForm);
                    // The matrix row is 1-based, while document lines are indexed from 0.
                    doc.Ingredients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Ingredients.U_IgdCode))
                    {
                        // The line's code is looked up by "U_Code" in the ingredient master table,
                        // and the key found there opens the ingredient master data form.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OIMD", "U_Code", doc.Ingredients.U_IgdCode), ObjectTypes.IgdMstData);
                        SetBubbleEvent(false);
                    }
                }

                if (itemEvent.ColUID == "colAlgCde")
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(itemEvent.CurrentForm);
                    doc.Allergens.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Allergens.U_AlgCode))
                    {
                        // Does the same lookup for allergens, using the allergen table, form type
                        // and object type.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OALG", "U_Code", doc.Allergens.U_AlgCode), ObjectTypes.AlgCodes);
                        SetBubbleEvent(false);
                    }
                }

                if (itemEvent.ColUID == "colNutCde")
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(itemEvent.CurrentForm);
                    doc.Nutrients.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Nutrients.U_NutCode))
                    {
                        // Does the same lookup for nutrients.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_ONUT", "U_Code", doc.Nutrients.U_NutCode), ObjectTypes.NutCodes);
                        SetBubbleEvent(false);
                    }
                }

                if (itemEvent.ColUID == "colClsCde")
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(itemEvent.CurrentForm);
                    doc.Classifications.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                    {
                        // Does the same lookup for classifications.
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", doc.Classifications.U_ClassCode), ObjectTypes.ClassCodes);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// When "cmbDayInt" gets a non-empty selection, the form is rewritten through the document,
        /// as RefreshForm does but inline. Errors are shown and logged instead of thrown.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Selected.Value is read from the combo box itself, so it reflects the value just
                // chosen.
                if (itemEvent.ItemUID == "cmbDayInt" && !string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("cmbDayInt").Specific as ComboBox).Selected.Value))
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        doc.LoadFromForm(itemEvent.CurrentForm, true);

                        doc.LoadToForm(itemEvent.CurrentForm);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, ex: ex);
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Double-clicking the attachment column of the certificate grid either attaches a file or
        /// opens the file already attached. Both paths need the company attachment folder to be
        /// set.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "colCerAtt")
                {
                    var attachmentPath = ConnectionHolder.Company.AttachMentPath;
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }

                    var dtCerts = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                    string cerAtt = dtCerts.GetValue("colCerAtt", itemEvent.Row);
                    // An empty cell always starts the file picker. Holding the left Ctrl key
                    // starts it even when a file is already attached, which replaces that
                    // attachment.
                    if (string.IsNullOrEmpty(cerAtt) || Keyboard.isKeyPressed(System.Windows.Input.Key.LeftCtrl))
                    {
                        var fileName = FileDialog.ShowFileDialog();
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // Only the file name is kept, so the copy lands directly in the
                            // company attachment folder; a file with the same name there is
                            // kept and the copy gets a numbered name instead.
                            var destFileName = Path.Combine(attachmentPath, Path.GetFileName(fileName));
                            // When the name is taken, numbered names are tried in turn until a
                            // free one is found. For example, if "cert.pdf" exists, "cert_1.pdf"
                            // is tried, then "cert_2.pdf".
                            int copyIndex = 1;
                            while (File.Exists(destFileName))
                                destFileName = Path.Combine(attachmentPath, Path.GetFileNameWithoutExtension(fileName) + "_" + copyIndex++ + Path.GetExtension(fileName));
                            File.Copy(fileName, destFileName, true);
                            // The grid cell stores the full path inside the attachment folder, not
                            // the path the user picked.
                            ItemIngredientDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destFileName);
                            SetBubbleEvent(false);
                        }

                        // The mode switch runs even when the file dialog is cancelled, so a form
                        // not in add mode still moves to update mode.
                        var form = itemEvent.CurrentForm;
                        if (form.Mode == BoFormMode.fm_ADD_MODE)
                            return;

                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else
                    {
                        // The stored path is started as a process on a separate thread, so the
                        // event handler returns without waiting for the start. If the file is
                        // missing, nothing happens.
                        if (File.Exists(cerAtt))
                        {
                            var info = new ProcessStartInfo(cerAtt);
                            Process pr = new Process();
                            pr.StartInfo = info;
                            new Thread(() => { pr.Start(); }).Start();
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
        /// Handles classification row selection, the save button and the header link buttons before
        /// the system processes them.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The current grid content is saved into the document before certificates are
                // loaded for the clicked row, so the grid reaches the document before it is
                // replaced.
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                        doc.LoadFromForm(itemEvent.CurrentForm, true);
                        ItemIngredientDataFormHelper.SaveCertificates(doc, itemEvent.CurrentForm, false);
                        ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(doc, itemEvent.CurrentForm, itemEvent.Row - 1);
                        doc.LoadToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }

                // Item "1" is the standard OK/Add/Update button. In add or update mode, the
                // certificates are saved into the document with the true flag, and the form is
                // rewritten before the record is saved.
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        try
                        {
                            itemEvent.CurrentForm.Freeze(true);
                            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                            doc.LoadFromForm(itemEvent.CurrentForm, true);
                            ItemIngredientDataFormHelper.SaveCertificates(doc, itemEvent.CurrentForm, true);
                            doc.LoadToForm(itemEvent.CurrentForm);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }

                // Only the header is read. The bill of materials form opens when the item code is
                // set and a bill of materials exists for that item and revision; otherwise the
                // default link behaviour runs.
                if (itemEvent.ItemUID.Equals("lnkItmCde"))
                {
                    var form = itemEvent.CurrentForm;
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(form, new string[] { "header" });
                    var itemCode = doc.U_ItemCode;
                    var revision = doc.U_Revision;
                    // The negated OR means the same as: the item code is not empty and a bill of
                    // materials exists.
                    if (!(string.IsNullOrEmpty(itemCode) || !Technology.BillOfMaterialExists("", itemCode, revision)))
                    {
                        var bomCode = Technology.GetBomCode("", itemCode, revision);
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterial);
                        SetBubbleEvent(false);
                    }
                }

                // Opens the item details record found by the header item code. The event is
                // cancelled even when there is no item code, so the default link never runs.
                if (itemEvent.ItemUID.Equals("lnkRev"))
                {
                    var form = itemEvent.CurrentForm;
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(form, new string[] { "header" });
                    var itemCode = doc.U_ItemCode;
                    if (!(string.IsNullOrEmpty(itemCode)))
                    {
                        string docEntry = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OIDT", "U_ItemCode", itemCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", docEntry, ObjectTypes.ItemDetails);
                    }

                    SetBubbleEvent(false);
                }


                // Opens the template master data record for the header template code. As with the
                // revision link, the default action is always cancelled.
                if (itemEvent.ItemUID.Equals("lnkTmpl"))
                {
                    var form = itemEvent.CurrentForm;
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(form, new string[] { "header" });
                    var igdTemplateCode = doc.U_IgdTmpl;
                    if (!(string.IsNullOrEmpty(igdTemplateCode)))
                    {
                        var code = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OIGT", "U_Code", igdTemplateCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGT", code, ObjectTypes.IgdTmpl);
                    }

                    SetBubbleEvent(false);
                }

                // Opens the category master data record for the header category code, and always
                // cancels the default action.
                if (itemEvent.ItemUID.Equals("lnkCat"))
                {
                    var form = itemEvent.CurrentForm;
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IgdData) as IItemIngredientData;
                    doc.LoadFromForm(form, new string[] { "header" });
                    var igdCategoryCode = doc.U_Category;
                    if (!(string.IsNullOrEmpty(igdCategoryCode)))
                    {
                        var code = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OIGC", "U_Code", igdCategoryCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", code, ObjectTypes.IgdCtgy);
                    }

                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Each time a record is loaded, the certificate grid starts empty. It is filled again when
        /// a classification row is pressed or a classification is chosen.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ItemIngredientDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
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
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
