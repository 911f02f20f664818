/*
 * Handles the UI events of the form whose type is "DORBEFEN_RscCost". HandleEvent admits only
 * events from that form type, and each override reacts to one kind of event. Most handlers follow
 * one pattern: build an IResourceCosting document through UdoFactoryClass, fill it from the form
 * with LoadFromForm, read or change a field, then write it back with LoadToForm. In find mode, the
 * resource-code choose-from-list is replaced by the shared DataSelector form, whose rows come from
 * GetSqlQuery. When a row is picked, OnDataSelectionAfter opens that record, sets whether the
 * matrix can be edited, and disposes the selector state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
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
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        public ResourceCostingEventHandler()
        {
            // The resize layout is read once per handler instance, before any resize event can
            // arrive.
            InitializeFormResizeInfo();

            // Only items listed here trigger the round-trip refresh in OnValidateAfter; a change
            // to any other item is ignored there.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Handles the two link buttons. Each one reads the form into a document to get the linked
        /// code and opens that master-data form. If the code is empty, pressing the link does
        /// nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting ext = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cResourceCosting);
                        (ext as UIUDOBean).LoadFromForm(form);
                        // The bubble flag is cleared before the code is checked, so the platform's
                        // own link handling stays cancelled even when the code is empty and no
                        // form opens.
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(ext.DS_ResourceTableCode))
                        {
                            // Errors in either link branch are registered and swallowed, so a
                            // failed lookup never reaches the outer rethrow.
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", ext.DS_ResourceTableCode, ObjectTypes.cResource, false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
                }
                else if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting ext = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cResourceCosting);
                        (ext as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(ext.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", ext.DS_CostCategoryTableCode, ObjectTypes.cCostingCategory, false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to skip. With "2", the
        /// first load is cancelled and the value becomes "1", the second is cancelled and it
        /// becomes "0", and the third runs.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var loops = 0;
                try
                {
                    // If the data source is missing or its value doesn't parse as an integer, the
                    // exception is swallowed and the load goes ahead.
                    loops = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loops > 0)
                    {
                        SetBubbleEvent(false);
                        // do not allow next repeated load event
                        form.DataSources.UserDataSources.Item("Load").Value = (loops - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only in find mode, and only for the resource-code list or the list UID "-1", the
        /// standard list is replaced by the DataSelector form. In every other case the event passes
        /// through unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var cflEvent = itemEvent.CFL_Event;
                    if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode" ||
                        cflEvent.ChooseFromListUID == "-1")
                    {
                        var form = itemEvent.CurrentForm;
                        if (form.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            // open list of resourceCostings
                            DataSelectorForm.FormUid = FormUID;

                            // The query holds whatever resource code has been typed in find mode,
                            // so the selector lists only costings whose resource code starts with
                            // it.
                            DataSelectorForm.DataTable = GetSqlQuery(form);

                            DataSelectorForm.Title = Translation.GetTranslatedMessage(
                                                         "DORBEFEN_ResourceCosting_ListOfResourceCosting");

                            DataSelectorForm.GridVisibles = new[] { false };
                            // The five captions follow the SELECT column order in GetSqlQuery:
                            // code, resource code, resource name, cost category code and cost
                            // category name.
                            DataSelectorForm.GridCaptions = new[]
                                                                {
                                                                    Translation.GetTranslatedMessage(
                                                                        "DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                                                    Translation.GetTranslatedMessage(
                                                                        "DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                                                    Translation.GetTranslatedMessage(
                                                                        "DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                                                    Translation.GetTranslatedMessage(
                                                                        "DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                                                    Translation.GetTranslatedMessage(
                                                                        "DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                                                                };
                            // The static DataSelectorForm properties above are all assigned before
                            // LoadForm is called.
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            // Cancels the standard choose-from-list, so only the selector form
                            // appears.
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a listed item changes, the form is reloaded from a document built from its own
        /// values. Whatever the document produces in that round trip reaches the screen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCosting ext = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cResourceCosting) as IResourceCosting;
                    try
                    {
                        // Freezing keeps the form from redrawing during the round trip; the
                        // finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        (ext as UIUDOBean).LoadFromForm(form);
                        (ext as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A refresh error is shown in the status bar and registered, not rethrown,
                        // so validation itself is not blocked.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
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
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the frame item 12 units larger than the matrix in both directions; a 400 by 200
        /// matrix gives a 412 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item rectItem = items.Item("Rectangle");
                Item matrixItem = items.Item("RctCstMtx");
                try
                {
                    rectItem.Width = matrixItem.Width + 12;
                    rectItem.Height = matrixItem.Height + 12;
                }
                finally
                {
                    // The COM wrappers, the form among them, are released here, so none of these
                    // references may be used after this block.
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(rectItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Acts only when at least one row was chosen, and reads only the first row (index 0).
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var cfl = itemEvent.CFL_Event;
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                        {
                            var form = itemEvent.CurrentForm;
                            IResourceCosting igr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cResourceCosting);
                            (igr as UIUDOBean).LoadFromForm(form);
                            igr.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                            (igr as UIUDOBean).LoadToForm(form);

                            // For the resource code, every mode except add, find included, is
                            // switched to update.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                        {
                            var form = itemEvent.CurrentForm;
                            IResourceCosting igr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cResourceCosting);
                            (igr as UIUDOBean).LoadFromForm(form);
                            // The chosen object's U_CostCode column fills the document's
                            // U_CostCategoryCode.
                            igr.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                            (igr as UIUDOBean).LoadToForm(form);

                            // For the cost category, both add and find mode are left as they are;
                            // any other mode becomes update.
                            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the "ORCTRscNm" user data source whenever the form status changes. Any error,
        /// such as the source not existing on the form, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx
                        = String.Empty;
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs only while a selector request is pending and the target form is a resource-costing
        /// form. The row with the lowest key in the sorted list supplies the Code to open.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // if dataSelector comes from the resource costing form
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                    ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // If the selection is empty or its first row has no fields, nothing opens,
                        // but the finally block still cleans up.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // The cast throws if Code is not a string; the catch below registers
                            // the error and shows it in the status bar.
                            string code = (string)data[data.Keys[0]]["Code"];

                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm(form, code, ObjectTypes.cResourceCosting);

                                // The matrix is locked only when the cost category is "000" and
                                // IsEditingEnabled returns false. Any other category, or enabled
                                // editing, leaves it editable. The -1 mode argument applies the
                                // setting to all form modes.
                                Item matrixItem = form.Items.Item("RctCstMtx");

                                // matrix editability
                                if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" &&
                                    !ResourceCostingGuiTools.IsEditingEnabled(String.Empty))
                                {
                                    matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                }
                                else
                                {
                                    matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); StatusBarTools.DisplayErrorMessage(ex.Message); }
                    finally
                    {
                        form.Freeze(false);
                        // Selector state is disposed after every selection, even a failed or empty
                        // one, so the next find-mode search starts from fresh settings.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // True only for this form type; events from other forms are not passed to this
                // handler.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region non-generated methods

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, so the XML file
                // must sit under that directory.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetSqlQuery(Form form)
        {
            // Returns an empty query for a null form or a form of another type.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }

            String rscCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(rscCode))
            {
                // Asterisks typed as find-mode wildcards are removed, and single quotes are
                // doubled so the value stays inside the SQL literal. For example, "RS*01'A"
                // becomes "RS01''A" and ends up as LIKE 'RS01''A%'.
                rscCode = rscCode.Replace("*", "").Replace("'", "''");
            }

            // HANA needs double-quoted identifiers. The other branch uses SQL Server bracket
            // quoting for the same query.
            if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
            {
                return $@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" 
                        FROM ""@DORBEFEN_ORCT"" RscCost 
                        INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" 
                        INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" 
                        WHERE RscCost.""U_RscCode"" LIKE '{rscCode}%'";
            }

            // Both branches use inner joins, so a costing row whose resource or cost category has
            // no match is left out. An empty code gives LIKE '%', which lists every row with a
            // non-null resource code.
            return $@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName 
                    FROM [@DORBEFEN_ORCT] [RscCost] 
                    INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode 
                    INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode 
                    WHERE RscCost.U_RscCode LIKE '{rscCode}%'";
        }
        #endregion
    }
}
