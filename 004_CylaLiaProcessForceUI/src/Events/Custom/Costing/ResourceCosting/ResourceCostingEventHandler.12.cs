/*
 * Handles item and menu events for the DORBEFEN_RscCost form, which holds one resource-costing
 * record. Most handlers take an IResourceCosting bean from UdoFactoryClass, fill it from the form
 * with LoadFromForm, change a field and write it back with LoadToForm, so the form is the shared
 * state and the class itself holds none. In find mode, the resource-code choose-from-list is
 * replaced by a data selector window fed by GetSqlQuery. The row picked there comes back through
 * OnDataSelectionAfter, which opens that record and sets whether the costs matrix can be edited. A
 * "Load" counter on the form skips matrix loads, and a resize keeps a rectangle framing the costs
 * matrix.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Handles events for forms of type DORBEFEN_RscCost: link buttons, choose-from-list, find-mode
    /// search, validation refresh and resize.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout first, then lists the item UIDs whose validate events make
        /// OnValidateAfter reload the whole form.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            // An exception here is rethrown, so the handler is not built when the layout XML
            // cannot be read.
            InitializeFormResizeInfo();
            // Only edits to "RscCodTbx" and "RctCstMtx" cause a refresh, and a UID must be added
            // here before its edits do the same.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region FormLnks
                // The link arrow beside the resource code opens the resource master data for the
                // code now on the form.
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // The bean is created with an empty key and serves only as a holder, and
                        // LoadFromForm copies the current form values into it so the table code
                        // can be read.
                        IResourceCosting udo = UdoFactoryClass.CreateDocument(
                            string.Empty, ObjectTypes.uotResourceCostUDO);
                        (udo as UIUDOBean).LoadFromForm(form);

                        // Bubbling is stopped before the code is checked, so the default link
                        // action never runs, and nothing opens at all when the code is empty.
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, ObjectTypes.otResource);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // The error is registered and not rethrown, so a failed link only reports
                        // and leaves the form as it was.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
                else if (itemEvent.ItemUID == "CstCatLnk")
                {
                    // Same pattern as the resource link, but it reads the cost category table code
                    // and opens the cost category form.
                    try
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IResourceCosting udo = UdoFactoryClass.CreateDocument(
                            string.Empty, ObjectTypes.uotResourceCostUDO);
                        (udo as UIUDOBean).LoadFromForm(form);

                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(udo.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", udo.DS_CostCategoryTableCode, ObjectTypes.uotCostCategories);
                        }
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
                #endregion
            }
            catch (System.Exception)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The "Load" user data source acts as a countdown that suppresses matrix loads.
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // A failure to read or convert the counter, such as a missing source or
                // non-numeric text, is swallowed, and the load then goes ahead.
                try
                {
                    // While the value is positive, each matrix load is cancelled and the value
                    // drops by one, so a value of 2 skips the next two loads and lets the third
                    // run.
                    int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;

                #region Resource Code

                // The UID "-1" is handled the same way as the resource-code list.
                if (cfl_Event.ChooseFromListUID == "CFL_Hdr_RscCode" || cfl_Event.ChooseFromListUID == "-1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // Only find mode is intercepted, and in other modes the event bubbles so the
                    // standard choose-from-list opens.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // These static properties carry the target form, query, title and grid
                        // set-up to the selector, and they must be set before LoadForm runs.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        // This is a one-element array whose value is false by default.
                        DataSelectorForm.GridVisibles = new bool[1];
                        // The five captions follow the order of the five columns that GetSqlQuery
                        // selects.
                        DataSelectorForm.GridCaptions = new string[] {
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn"),
                        };

                        FormDispatcher.Dispatch("DataSelector").LoadForm();

                        // Cancels the standard list so only the data selector appears.
                        SetBubbleEvent(false);
                    }
                }

                #endregion
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Refreshes only on a real change to one of the UIDs listed in the constructor.
                if (itemEvent.ItemChanged == true && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // Reading the form into the bean and writing it straight back redraws the form
                    // from the bean's state after the edit.
                    IResourceCosting udo = UdoFactoryClass.CreateDocument(
                        string.Empty, ObjectTypes.uotResourceCostUDO) as IResourceCosting;   
                    try
                    {
                        // Freeze sits inside the try, so the finally block always unfreezes the
                        // form even when the reload fails.
                        form.Freeze(true);
                        (udo as UIUDOBean).LoadFromForm(form);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // The user sees a status-bar message, and the error is also registered.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                // Both items must exist on the form.
                SAPbouiCOM.Item rectangle = items.Item("Rectangle");
                SAPbouiCOM.Item matrix = items.Item("RctCstMtx");
                try
                {
                    // Keeps a 12-pixel margin: a 500x200 matrix gives a 512x212 rectangle, and
                    // only the size changes, never the position.
                    rectangle.Width = matrix.Width + 12;
                    rectangle.Height = matrix.Height + 12;
                }
                finally
                {
                    // The COM references are released in reverse order of acquisition, and the
                    // form reference is released too.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectangle);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;

                // Nothing happens when the user cancels or selects no rows.
                if (cfl_Event.SelectedObjects != null && cfl_Event.SelectedObjects.Rows.Count > 0)
                {
                    #region Choose From List

                    if (cfl_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        try
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            IResourceCosting udo = UdoFactoryClass.CreateDocument(
                                               string.Empty, ObjectTypes.uotResourceCostUDO);
                            (udo as UIUDOBean).LoadFromForm(form);

                            IResourceCosting form_udo = udo;
                            // Only the first selected row (index 0) is used, and its U_RscCode
                            // value goes into the bean before it is written back to the form.
                            form_udo.U_RscCode = cfl_Event.SelectedObjects.GetValue("U_RscCode", 0);

                            (udo as UIUDOBean).LoadToForm(form);

                            // After the header changes, any mode other than add is switched to
                            // update so the change can be saved.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.RegisterError(e.Message, true, e);
                        }                        
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        try
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            IResourceCosting udo = UdoFactoryClass.CreateDocument(
                                               string.Empty, ObjectTypes.uotResourceCostUDO);
                            (udo as UIUDOBean).LoadFromForm(form);

                            IResourceCosting form_udo = udo;
                            // The list object's column is U_CostCode, while the bean field is
                            // U_CostCategoryCode.
                            form_udo.U_CostCategoryCode = cfl_Event.SelectedObjects.GetValue("U_CostCode", 0);

                            (udo as UIUDOBean).LoadToForm(form);

                            // Unlike the resource branch, this one leaves both add mode and find
                            // mode unchanged.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.RegisterError(e.Message, true, e);
                        }
                    }

                    #endregion
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the "ORCTRscNm" user data source on each status change, and any error,
                // such as the source not existing on the form, is ignored.
                try
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;

                    form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Proceeds only when DataSelectorHolder holds a form UID and the form named by
                // FormUid has this form type.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        form.Freeze(true);

                        #region ObjectSelection

                        // The rows are keyed by int in a SortedList, and only the first key, the
                        // lowest, is read, with its "Code" entry taken as the record key.
                        if (data.Count > 0)
                        {
                            if (data[data.Keys[0]].Count > 0)
                            {
                                string code = (string)data[data.Keys[0]]["Code"];
                                if (!string.IsNullOrEmpty(code))
                                {
                                    // Opens the chosen record on this same form instead of a new
                                    // one.
                                    FormOpener.OpenMasterDataForm(form, code, ObjectTypes.uotResourceCostUDO);

                                    #region Set editing enabled matrix

                                    SAPbouiCOM.Item item = form.Items.Item("RctCstMtx");
                                    // When the cost category is "000" and IsEditingEnabled returns
                                    // false, the matrix is made read-only, and in every other case
                                    // it is made editable.
                                    if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && 
                                        ResourceCostingGuiTools.IsEditingEnabled(string.Empty) == false)
                                    {
                                        // A value of -1 sets every bit of the mode mask, so the
                                        // attribute applies in all form modes.
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

                                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                    }
                                    else
                                    {
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                    }

                                    #endregion
                                }
                            }
                        }

                        #endregion
                    }

                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                    finally
                    {
                        // Runs on success and on failure alike: it unfreezes the form and disposes
                        // both selector statics, so no stale selection stays behind.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #region event handling
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This handler accepts only events whose form type is DORBEFEN_RscCost.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_RscCost";
            return result;
        }
        #endregion

        #region FormResize
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from Environment.CurrentDirectory with backslash separators,
                // so the XML must sit under the process's working directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion

        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // An empty string comes back when the form is null or of another type.
            if (form != null && form.TypeEx == "DORBEFEN_RscCost")
            {
                string rscCode = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
                // Removes '*' characters and doubles single quotes so the text stays inside the
                // SQL literal, so "AB*'C" becomes AB''C and the filter LIKE 'AB''C%' matches codes
                // starting with AB'C.
                if (!string.IsNullOrEmpty(rscCode)) rscCode = rscCode.Replace("*", "").Replace("'", "''");

                // SQL Server uses bracket-quoted identifiers and the other database type uses
                // double quotes, and both queries return the same five columns.
                if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                {
                    // The inner joins leave out costing rows with no matching resource or cost
                    // category, and empty input gives LIKE '%', which lists every joined row.
                    return string.Format(
                        "SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'",
                        rscCode);
                }
                else
                {
                    return string.Format(
                        "SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'",
                        rscCode);
                }
            }
            else
            {
                return "";
            }
        }
    }
}
