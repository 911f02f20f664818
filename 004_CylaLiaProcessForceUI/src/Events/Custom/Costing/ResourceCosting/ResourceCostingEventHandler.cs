/*
 * Handles SAP Business One UI events for the "DORBEFEN_RscCost" form by reading the form into a
 * resource costing document and writing it back after a watched field changes or a
 * choose-from-list returns a value. The two link buttons open the related resource or cost
 * category master data form, using codes taken from the loaded document. In find mode the resource
 * code choose-from-list is replaced by a data selector form that lists costing records from a
 * database query. The selection comes back through OnDataSelectionAfter, which opens the chosen
 * record and sets whether the costs matrix can be edited. A "Load" counter in a user data source
 * cancels pending matrix load events, and resizing keeps the rectangle sized to the matrix.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// ResourceCostingEventHandler
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// ResourceCostingEventHandler
        /// </summary>
        public ResourceCostingEventHandler()
            : base()
        {
            // Builds the resize info from the form's XML definition, read from a path under the
            // current working directory.
            InitializeFormResizeInfo();
            // Only items named in this list trigger the form refresh in OnValidateAfter, and
            // validation on any other item is ignored.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Item Pressed Before Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons follow the same path: build a costing document, fill it from the
            // form, cancel the default link handling, and open the master data form only when the
            // linked code is not empty.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    // The document is created and then filled from the current form, so the code
                    // it supplies is the value shown on screen.
                    IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource_Costing);
                    (costing as UIUDOBean).LoadFromForm(form);
                    // If loading from the form throws, this line is not reached and the default
                    // link handling is not cancelled.
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(costing.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", costing.DS_ResourceTableCode, ObjectTypes.Resource, false);
                }
                catch (Exception ex)
                {
                    // The error goes to the shared exception handler instead of propagating out of
                    // the event.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource_Costing);
                    (costing as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    // The cost category link only opens a form when the document holds a cost
                    // category code.
                    if (!string.IsNullOrEmpty(costing.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", costing.DS_CostCategoryTableCode, ObjectTypes.CostCategory, false);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Matrix Load Before Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix load events still to be cancelled; a value of "2" cancels
                // the next two loads, then stores "1" and "0", after which loads proceed. A
                // non-numeric value makes the conversion throw, and the empty catch lets the event
                // proceed unchanged.
                int actCnt = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (actCnt > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (actCnt - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Choose From List Before Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // Reacts to the header resource code list and to the UID "-1"; other lists keep
                // their standard behaviour.
                if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || cflEvent.ChooseFromListUID == "-1")
                {
                    Form form = itemEvent.CurrentForm;
                    // The data selector replaces the list only in find mode, and in every other
                    // mode the standard list opens.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The selector's static settings are filled in before the form is
                        // dispatched and loaded.
                        Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                        // The data table is given the SQL text from GetSqlQuery, which filters on
                        // the resource code typed into the form.
                        Forms.Custom.DataSelector.DataSelectorForm.DataTable = GetSqlQuery(form);
                        Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { false };
                        // The five captions line up with the five columns the query selects, in
                        // the same order.
                        Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                        // Bubbling is cancelled only after the selector form has loaded, so if
                        // loading throws, the standard list still opens.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Validate After Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The refresh runs only when the item's value actually changed and the item is in
            // validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource_Costing) as IResourceCosting;
                try
                {
                    // Freezing stops redraws during the round trip, and the finally block
                    // unfreezes the form even when loading fails. Reading the form into the
                    // document and writing it straight back replaces the form's values with the
                    // document's values.
                    form.Freeze(true);
                    (costing as UIUDOBean).LoadFromForm(form);
                    (costing as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // The error is shown on the status bar and also registered with the exception
                    // handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Form Load After Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Form Resize After Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item rectangleItem = items.Item("Rectangle");
            Item matrixItem = items.Item("RctCstMtx");
            try
            {
                // The rectangle stays 12 units wider and taller than the matrix, so a 600 by 200
                // matrix gives a 612 by 212 rectangle.
                rectangleItem.Width = (matrixItem.Width) + 12;
                rectangleItem.Height = (matrixItem.Height) + 12;
            }
            finally
            {
                // The COM references are released in finally even if sizing throws, and the form
                // reference is released too.
                Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                Core.DI.Tools.Memory.ReleaseComObject(rectangleItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Choose From List After Event
        /// </summary>
        /// <param name="FormUID">SAP Document UID</param>
        /// <param name="itemEvent">Control which generated event</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // Nothing happens when no row was selected, and only the first selected row (index
                // 0) is read.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource_Costing);
                        (costing as UIUDOBean).LoadFromForm(form);
                        // The resource code comes from the selected row's U_RscCode column, and
                        // the document then rewrites the whole form.
                        costing.U_RscCode = cflEvent.SelectedObjects.GetValue("U_RscCode", 0);
                        (costing as UIUDOBean).LoadToForm(form);
                        // Every mode except add mode switches to update mode, find mode included.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource_Costing);
                        (costing as UIUDOBean).LoadFromForm(form);
                        // The cost category list returns its code in the U_CostCode column, which
                        // goes into U_CostCategoryCode.
                        costing.U_CostCategoryCode = cflEvent.SelectedObjects.GetValue("U_CostCode", 0);
                        (costing as UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, this one leaves both add mode and find mode
                        // unchanged.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Form Status Changed
        /// </summary>
        /// <param name="menuEvent"></param>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Any status change clears the resource name data source, and any error, such as a
                // missing data source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Data Selection After
        /// </summary>
        /// <param name="FormUid">Form UID</param>
        /// <param name="data">Selected data</param>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only when the data selector holder carries a form UID and the target form is a
            // resource costing form.
            if (!string.IsNullOrEmpty(Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // The SortedList's first key is the lowest one, and its row must hold at least
                    // one field before anything is read.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        // The "Code" column selected by GetSqlQuery identifies the costing record
                        // to open.
                        string settingsCode = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(settingsCode))
                        {
                            FormOpener.OpenMasterDataForm(form, settingsCode, ObjectTypes.Resource_Costing);
                            Item costItem = form.Items.Item("RctCstMtx");
                            // When the selected row's cost category code is "000" and
                            // IsEditingEnabled returns false for an empty argument, the matrix is
                            // made non-editable (mode mask -1) and SetCostsMatrix receives false;
                            // otherwise both are set to editable.
                            if (((string)data[data.Keys[0]]["U_CostCategoryCode"]) == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                costItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                costItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Whether or not opening succeeded, the form is unfrozen and both the selector
                    // form and the holder are disposed.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Handle Event
        /// </summary>
        /// <param name="itemEvent">Event Object</param>
        /// <returns>True if the event comes from the resource costing form</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Routes to this handler only the item events whose form type is the resource costing
            // form.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        /// <summary>
        /// Initialize Resize Info
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The path is built by joining the current directory with a backslash-separated
            // relative path.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        #region Private Methods

        private string GetSqlQuery(Form form)
        {
            // Returns an empty string for a null form or a form of any other type.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";

            // Asterisks are removed and single quotes doubled before the text goes into the LIKE
            // pattern. For example, "R*1'" becomes "R1''", giving LIKE 'R1''%'. An empty filter
            // gives LIKE '%'.
            String filter_RscCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(filter_RscCode))
                filter_RscCode = filter_RscCode.Replace("*", "").Replace("'", "''");

            // MSSQL uses bracketed identifiers, and every other database type falls through to
            // double-quoted identifiers. Inner joins drop costing rows that have no matching
            // resource or cost category.
            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL)
            {
                return string.Format(@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName 
                                       FROM [@DORBEFEN_ORCT] [RscCost]
                                       INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode
                                       INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode
                                       WHERE RscCost.U_RscCode LIKE '{0}%' ", filter_RscCode);
            }

            // The same five columns and prefix match as the MSSQL query, written with quoted
            // identifiers.
            return string.Format(@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" 
                                    FROM ""@DORBEFEN_ORCT"" RscCost
                                    INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode""
                                    INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode""
                                    WHERE RscCost.""U_RscCode"" LIKE '{0}%'"
                                , filter_RscCode);
        }
        #endregion
    }
}
