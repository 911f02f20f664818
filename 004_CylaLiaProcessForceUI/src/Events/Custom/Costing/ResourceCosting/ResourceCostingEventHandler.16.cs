/*
 * Drives the resource costing form's item, menu and data-selector events. Most handlers make an
 * empty resource costing document, fill it from the form with LoadFromForm, read or change one
 * field, and then open another form or write the document back with LoadToForm. In find mode, the
 * resource code search is redirected to a shared data selector fed by a SQL query built here. The
 * chosen row comes back through OnDataSelectionAfter, which opens that record and sets whether the
 * costs matrix can be edited.
 */
#pragma warning disable CS0109

using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Factory;
using CylaLia.ProcessForce.API.UI.Gui.UserForms;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        public ResourceCostingEventHandler()
            : base()
        {
            // The resize info is created before anything else so that base-class resizing has its
            // layout as soon as the handler exists.
            InitializeFormResizeInfo();
            // OnValidateAfter refreshes the form only for items listed here, so a control left out
            // of this list is not recalculated after its value changes.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        #region Events
        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Link buttons are handled here because the key code is read from the form's
                // current values at the moment of the click, not from saved data.
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.dsResourcesCosting);

                        (resourceCosting as UIUDOBean).LoadFromForm(form);

                        // The default link action is cancelled before the code is checked, so an
                        // empty resource code means the click does nothing at all.
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, ObjectTypes.dsResources);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }

                if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;

                        IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.dsResourcesCosting);

                        (resourceCosting as UIUDOBean).LoadFromForm(form);

                        // Same pattern as the resource link, but this one opens the cost category
                        // master data form.
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(resourceCosting.DS_CostCategoryTableCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting.DS_CostCategoryTableCode, ObjectTypes.dsCostCategory);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source is a countdown of matrix loads to skip. For
                    // example, with a value of 2, the next two loads are cancelled and the value
                    // drops to 1 and then 0. After that, loads go through.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent cflarg = itemEvent.CFL_Event;

                    if (cflarg.ChooseFromListUID == "CFL_Hdr_RscCode" || cflarg.ChooseFromListUID == "-1") //-1 added for search button
                    {
                        Form formObject = itemEvent.CurrentForm;

                        // The data selector replaces the default list only in find mode; in other
                        // modes the normal choose-from-list opens.
                        if (formObject.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            // The selector is set up through static properties, so they must all
                            // be assigned before Dispatch loads the form that reads them.
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = GetSqlQuery(formObject);
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                            // Only the first column gets a visibility entry, so the Code column of
                            // the query is hidden and its value is still returned to
                            // OnDataSelectionAfter.
                            DataSelectorForm.GridVisibles = new[] { false };
                            // The five captions follow the five columns selected in GetSqlQuery in
                            // the same order, so changing the query means changing this array too.
                            DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                            FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            // Cancelling the event stops the standard choose-from-list from
                            // opening on top of the data selector.
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // ItemChanged stops a refresh when validation fires without an edit, such as
                // tabbing through a field.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCosting resourceCosting = (UdoFactoryClass.CreateDocument("", ObjectTypes.dsResourcesCosting) as IResourceCosting);
                    try
                    {
                        // Freezing hides the redraw during the round trip. LoadFromForm then
                        // LoadToForm lets the document rebuild values that depend on the edited
                        // field, and the finally block unfreezes even if that fails.
                        form.Freeze(true);
                        (resourceCosting as UIUDOBean).LoadFromForm(form);
                        (resourceCosting as UIUDOBean).LoadToForm(form);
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
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item formItemBox = items.Item("Rectangle");   // Border for mapping table
                Item itemMatrix = items.Item("RctCstMtx");    // Grid object

                try
                {
                    //mapping table border size change
                    formItemBox.Width = itemMatrix.Width + 12;
                    // The rectangle is kept 12 larger than the matrix in each direction; for
                    // example, a 400 by 200 matrix gives a 412 by 212 border.
                    formItemBox.Height = itemMatrix.Height + 12;
                }
                finally
                {
                    // The COM wrappers are released in the reverse order of how they were
                    // obtained, including the form taken from the event.
                    Memory.ReleaseComObject(itemMatrix);
                    Memory.ReleaseComObject(formItemBox);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent cflarg = itemEvent.CFL_Event;

                    // A list closed without a choice has no rows, and then nothing on the form
                    // changes.
                    if ((cflarg.SelectedObjects != null) && (cflarg.SelectedObjects.Rows.Count > 0))
                    {
                        if (cflarg.ChooseFromListUID == "CFL_Hdr_RscCode")
                        {
                            Form form = itemEvent.CurrentForm;

                            IResourceCosting doc = UdoFactoryClass.CreateDocument("", ObjectTypes.dsResourcesCosting);

                            (doc as UIUDOBean).LoadFromForm(form);

                            IResourceCosting selectedDoc = doc;
                            // Only the first selected row is used; the column is U_RscCode in the
                            // list's object and is written to the document's U_RscCode.
                            selectedDoc.U_RscCode = cflarg.SelectedObjects.GetValue("U_RscCode", 0);

                            (doc as UIUDOBean).LoadToForm(form);
                            // Writing back changes the record, so any mode except add is switched
                            // to update mode to show unsaved changes. That includes find mode in
                            // this branch.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cflarg.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                        {
                            Form form = itemEvent.CurrentForm;

                            IResourceCosting doc = UdoFactoryClass.CreateDocument("", ObjectTypes.dsResourcesCosting);

                            (doc as UIUDOBean).LoadFromForm(form);

                            IResourceCosting selectedDoc = doc;
                            // The cost category list returns U_CostCode, which is stored in the
                            // document's U_CostCategoryCode.
                            selectedDoc.U_CostCategoryCode = cflarg.SelectedObjects.GetValue("U_CostCode", 0);

                            (doc as UIUDOBean).LoadToForm(form);
                            // Unlike the resource branch, find mode is also left as it is here, so
                            // picking a category while searching does not change the mode.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // The resource name user data source is cleared whenever the form status
                    // changes; a form without it throws, and that is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch { }
            }
            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // The data selector is shared, so the handler acts only while a selection is
                // pending and the target form is the resource costing form.
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);

                        // SortedList keys are ordered, so data.Keys[0] is the lowest-numbered
                        // returned row; only that row is used.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            string code = (string)data[data.Keys[0]]["Code"];

                            if (!String.IsNullOrEmpty(code))
                            {
                                // The chosen row's Code opens that record in the same form, so the
                                // matrix attributes set below apply to the loaded record.
                                FormOpener.OpenMasterDataForm(form, code, ObjectTypes.dsResourcesCosting);
                                
                                var costsMatrix = form.Items.Item("RctCstMtx");

                                // A cost category code of "000" makes every matrix row read-only,
                                // unless ResourceCostingGuiTools says editing is enabled. Any
                                // other code makes the matrix editable. The row index -1 applies
                                // the setting to all rows.
                                if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(String.Empty))
                                {
                                    costsMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                }
                                else
                                {
                                    costsMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                    finally
                    {
                        // Unfreezing and disposing of both the selector form and its holder run
                        // even after an error or an empty result, which clears the pending state
                        // checked above.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }

            finally
            {
            }
        }

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only item events whose form type is the resource costing form reach the handlers
                // in this class.
                return ((itemEvent.FormTypeEx == "DORBEFEN_RscCost"));
            }
            finally
            {
            }
        }

        #endregion //Events

        #region Methods

        [LogException(ExceptionReThrowStrategy.ReThrowOriginal)]
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, so the form XML
                // must sit under UI\Forms\Custom\Costing\ResourceCosting relative to where the
                // add-on runs.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
            }
            finally
            {
            }
        }

        [LogDoNotAutoInjectSourceCode]
        private string GetSqlQuery(Form form)
        {
            // The query is built for the resource costing form only; any other form, or null,
            // gives an empty string as the selector's data table.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";
            
            var value = ((EditText) form.Items.Item("RscCodTbx").Specific).Value;
            
            if (!string.IsNullOrEmpty(value))
            {
                // Asterisks typed as wildcards are removed and single quotes are doubled before
                // the value goes into the literal. For example, AB* becomes LIKE 'AB%' and O'X
                // becomes 'O''X%'. An empty box gives LIKE '%', which lists every record.
                value = value.Replace("*", "");
                value = value.Replace("'", "''");
            }

            // SQL Server gets bracket-quoted identifiers; any other database type gets
            // double-quoted identifiers for the same joins and columns.
            if (ConnectionHolder.DbType == DatabaseType.dst_MSSQL)
            {
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", value);
            }

            return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", value);
        }
        #endregion
    }
}
