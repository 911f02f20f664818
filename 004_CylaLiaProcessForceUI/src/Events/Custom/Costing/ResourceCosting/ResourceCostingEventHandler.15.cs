/*
 * Handles SAP Business One UI item and menu events for resource costing forms of type
 * DORBEFEN_RscCost, which HandleEvent filters on. Most handlers build a fresh IResourceCosting
 * document from the form with LoadFromForm. They then read or change it and, where needed, write
 * it back with LoadToForm, so the form itself holds the state between events. In find mode the
 * header choose-from-list is replaced by the data selector form, filled from GetSqlQuery.
 * OnDataSelectionAfter later opens the chosen record and disposes the selector. A numeric "Load"
 * user data source acts as a counter that suppresses matrix load events.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Constructor
        /// <summary>
        /// Builds the resize info and the list of items whose changes make OnValidateAfter refresh
        /// the form; only RscCodTbx and RctCstMtx trigger that refresh.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Invoked for the Item Pressed event before it is passed on.
        /// Opens the linked resource or cost category master data.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both link branches follow the same steps: rebuild the document from the form to
                // read the stored code, stop the event, then open the master data form only when
                // that code is non-empty.
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Bubbling is cancelled before the empty-code check, so a click with no
                        // code stored does nothing at all.
                        base.SetBubbleEvent(false);
                        if (string.IsNullOrEmpty(document.DS_ResourceTableCode) == false)
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", document.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource, false);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and shown rather than rethrown, so a failed open does
                        // not reach the event caller.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
                else if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        // Same pattern as the resource link, but keyed on the cost category code
                        // and opening the cost category form type.
                        if (string.IsNullOrEmpty(document.DS_CostCategoryTableCode) == false)
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", document.DS_CostCategoryTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.CostCategory, false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
            }
            catch( System.Exception e)
            {
                // Exceptions outside the inner handlers propagate unchanged.
                throw;
            }
        }
        /// <summary>
        /// Invoked for the Matrix Load event before it is passed on.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                #region update the user data source, that prevents the back for loop.
                try
                {
                    // The "Load" value counts matrix loads still to be skipped; each skipped load
                    // cancels the event and lowers the count by one. For example "2" suppresses
                    // the next two loads and lets the third through.
                    int loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loads > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
                    }
                }
                catch (Exception exc) { }
                #endregion
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked for the ChooseFromList (CFL) event before it is passed on.
        /// In find mode shows the data selector instead.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                    // Only the header resource code list is intercepted; the cost category list
                    // always opens normally.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || chooseFromListEvent.ChooseFromListUID == "-1") //"-1" is for main form
                    {
                        Form form = itemEvent.CurrentForm;
                        // Outside find mode the standard choose-from-list opens as usual.
                        if (form.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            // The selector is configured through static properties, all set before
                            // LoadForm is dispatched.
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = GetSqlQuery(form);
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                            // GridVisibles holds a single false entry. The five captions follow
                            // the five columns of GetSqlQuery in the same order.
                            DataSelectorForm.GridVisibles = new bool[1] { false };
                            DataSelectorForm.GridCaptions = new string[] { 
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                            };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            // Cancelling the event keeps the standard choose-from-list from
                            // opening on top of the data selector.
                            base.SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked for the Validate event after it was passed on.
        /// Refreshes the form when a validated control changed.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Refreshes only when the item really changed and is one of the items listed in
                // the constructor.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The round trip reads the form into a fresh document and writes it straight
                    // back, so anything the document sets from the changed value appears on the
                    // form.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as IResourceCosting;
                    try
                    {
                        // Freezing hides the intermediate redraws. The finally block unfreezes
                        // even when loading fails.
                        form.Freeze(true);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The error goes to the status bar and the log; it is not rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked for the Form Load event after it was passed on.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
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
        /// <summary>
        /// Invoked for the Form Resize event after it was passed on.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                Item figure = items.Item("Rectangle");
                Item formPanel = items.Item("RctCstMtx");
                try
                {
                    // Keeps the Rectangle item 12 units larger than the costs matrix in both
                    // directions, e.g. a 400 by 200 matrix gives a 412 by 212 rectangle.
                    figure.Width = formPanel.Width + 12;
                    figure.Height = formPanel.Height + 12;
                }
                finally
                {
                    // Every COM reference taken here, the form included, is released in the
                    // finally, whether or not the sizing succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formPanel);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(figure);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked for the ChooseFromList (CFL) event after it was passed on.
        /// Puts the chosen resource or cost category into the document.
        /// </summary>
        /// <param name="FormUID">Source Form UID</param>
        /// <param name="itemEvent">Event Parameter</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                    // Nothing happens when the list was closed without a choice. Only the first
                    // selected row is used.
                    if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                    {
                        if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost);
                            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // Only the resource code is set from the chosen row; the reloaded form
                            // shows whatever the document holds for the other fields.
                            document.U_RscCode = chooseFromListEvent.SelectedObjects.GetValue("U_RscCode", 0);
                            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            // Any mode other than add, find included, is switched to update so the
                            // change can be saved.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost);
                            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            document.U_CostCategoryCode = chooseFromListEvent.SelectedObjects.GetValue("U_CostCode", 0);
                            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            // Unlike the resource branch, this branch also leaves find mode
                            // untouched.
                            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked after the form status changed.
        /// </summary>
        /// <param name="menuEvent">Event Parameter</param>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Clears the ORCTRscNm user data source on every form status change. Any error
                    // from this, including a missing source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Invoked after a row was chosen in the data selector.
        /// Opens the chosen record and sets whether its costs can be edited.
        /// </summary>
        /// <param name="FormUid">Source Form UID</param>
        /// <param name="data">Selected rows</param>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only when a selector holder form id is set and the target form has the
                // resource costing type; other selections are ignored and nothing is disposed.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Only the first entry of the sorted list, the lowest key, is used. Its
                        // dictionary maps column names to that row's values.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            string Code = ((string)data[data.Keys[0]]["Code"]);
                            if(!string.IsNullOrEmpty(Code))
                            { 
                                // Loads the chosen record into the existing form rather than
                                // opening a new one.
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(form, Code, ObjectTypes.RscCost);
                                var costsMatrixReference = form.Items.Item("RctCstMtx");
                                // The costs matrix is locked only when the cost category code is
                                // "000" and IsEditingEnabled returns false. Any other code, or
                                // editing enabled, leaves it editable.
                                if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" 
                                    && (ResourceCostingGuiTools.IsEditingEnabled(string.Empty) == false)
                                )
                                { 
                                    costsMatrixReference.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                } else
                                {
                                    costsMatrixReference.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // A cast or open failure is logged and shown in the status bar, and the
                        // cleanup below still runs.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                        StatusBarTools.DisplayErrorMessage(e.Message);
                    }
                    finally
                    {
                        // The form is unfrozen and both selector holders are disposed whether or
                        // not a row was chosen or the open failed.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for item events from the resource costing form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
           
                // The XML path is built from the process's current directory, so the resize layout
                // depends on where the process was started.
                formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml"));
            
        }

        #endregion

        #region Private Divisible
        /// <summary>
        /// Builds the data selector query from the resource code typed in RscCodTbx. It returns an
        /// empty string for a null form or a form of another type.
        /// </summary>
        private string GetSqlQuery(Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }
            // Asterisks are removed and single quotes doubled before the text is used as a LIKE
            // prefix. For example "R*'1" becomes "R''1", giving LIKE 'R''1%', which matches codes
            // starting with R'1.
            string resourceCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(resourceCode))
            {
                resourceCode = resourceCode.Replace("*", "");
                resourceCode = resourceCode.Replace("'", "''");
            }
            // SQL Server gets bracketed identifiers; every other database type gets the
            // double-quoted form below. Both return the same five columns.
            if (ConnectionHolder.DbType == DatabaseType.MsSql)
            {
                // The inner joins list only costing records whose resource and cost category both
                // exist. An empty code gives LIKE '%', which lists all of them.
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName " +
                    "FROM [@DORBEFEN_ORCT] [RscCost] " +
                    "INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode " +
                    "INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode " +
                    "WHERE RscCost.U_RscCode LIKE '{0}%'", resourceCode);
            }
            return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" " +
                "FROM \"@DORBEFEN_ORCT\" RscCost " +
                "INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" " +
                "INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" " +
                "WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", resourceCode);

        }
        #endregion
    }
}
