/*
 * Handles UI events for the "DORBEFEN_RscCost" resource costing form. Link buttons open the
 * resource or cost category master data named by the form's current values. Choose-from-list picks
 * and validations of chosen controls go through one round trip: a document object is filled from
 * the form, changed, then written back. In find mode the resource code list is replaced by a data
 * selector fed by GetSqlQuery, and its pick returns through OnDataSelectionAfter. A "Load" user
 * data source counts matrix loads still to be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Menus.XmlSerialization;
using CylaLia.Core.Language;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Model.Library.ResourceCosting;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using BoDataType = CylaLia.Core.DataObjects.BoDataType;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.UI.Forms;
using System.Collections;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using System.Collections.Concurrent;
using CylaLia.ProcessForce.UI.Events.StructuresRowTypeEvents;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourceCosting;
using CylaLia.Core.UI.Events.DataSources;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM.Framework;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent and OnDataSelectionAfter
    /// compare against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the resize layout, then lists the controls whose changed validation makes
        /// OnValidateAfter refresh the form.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            this.InitializeFormResizeInfo();
            this.validatingControls = new List<string>();
            this.validatingControls.Add("RscCodTbx");
            this.validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// The two link buttons read their codes from a document built from the form rather than
        /// from saved data, so values not yet saved are followed. Errors go to the exception
        /// handler instead of reaching the UI thread.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form CurrentResourceCostingForm = itemEvent.CurrentForm;

                    // An empty key gives a blank document that LoadFromForm then fills with
                    // whatever the form currently shows.
                    IResourceCosting CurrentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscResourcesCost);
                    (CurrentDoc as UIUDOBean).LoadFromForm(CurrentResourceCostingForm);
                    // The event is cancelled before the empty check, so an empty code opens
                    // nothing at all. If LoadFromForm throws first, the event still bubbles.
                    base.SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(CurrentDoc.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", CurrentDoc.DS_ResourceTableCode, ObjectTypes.RscResource, false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                return;
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    SAPbouiCOM.Form CurrentResourceCostingForm = itemEvent.CurrentForm;

                    IResourceCosting CurrentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscResourcesCost);
                    (CurrentDoc as UIUDOBean).LoadFromForm(CurrentResourceCostingForm);
                    // The same cancel-then-check order applies here, so an empty cost category
                    // code leaves the press with no effect.
                    base.SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(CurrentDoc.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", CurrentDoc.DS_CostCategoryTableCode, ObjectTypes.CostCategory, false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Cancels matrix loads while the "Load" counter is above zero and counts it down. For
        /// example, "2" cancels two loads, leaving "1" and then "0", and the third load runs.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            int loadCounter;
            try
            {
                // A missing data source or a non-numeric value throws into the empty catch, and
                // the load then goes ahead normally.
                loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }

            }
            catch (Exception)
            {

            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                if ((cfl.ChooseFromListUID == "CFL_Hdr_RscCode") || (cfl.ChooseFromListUID == "-1"))
                {
                    Form form = itemEvent.CurrentForm;
                    // Only find mode swaps in the data selector. In every other mode the standard
                    // list opens.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The selector gets a query string built from the resource code text box,
                        // not a filled table.
                        DataSelectorForm.DataTable = this.GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        // GridVisibles has one entry, while GridCaptions has five. The captions
                        // match the five columns of the query in GetSqlQuery, in the same order.
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        DataSelectorForm.GridCaptions = new string[] { 
            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), 
            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), 
            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
        };
                        FormDispatcher.Dispatch("DataSelector")
                                  .LoadForm(null);
                        // Cancelling stops the standard list from opening. The pick comes back
                        // through OnDataSelectionAfter.
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
        }
        
        /// <summary>
        /// Runs only for a changed value in one of the constructor's controls. Reading the form
        /// into a document and writing it straight back replaces the form's contents with whatever
        /// LoadToForm derives from that document.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                // The document is created outside the try, so a failure here is neither reported
                // nor wrapped in the freeze.
                var CurrentRscCostParams = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscResourcesCost) as IResourceCosting;
                try
                {
                    // Freezing hides the redraw while the form is rewritten. The finally unfreezes
                    // it even when the reload fails.
                    form.Freeze(true);
                    (CurrentRscCostParams as UIUDOBean).LoadFromForm(form);
                    (CurrentRscCostParams as UIUDOBean).LoadToForm(form);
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

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the rectangle 12 larger than the costs matrix in each dimension. For example, a
        /// 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            // These lookups sit outside the try, so a missing item throws before any COM object is
            // released.
            SAPbouiCOM.Item rectItem = items.Item("Rectangle");
            SAPbouiCOM.Item matrixItem = items.Item("RctCstMtx");

            try
            {
                rectItem.Width = matrixItem.Width + 12;
                rectItem.Height = matrixItem.Height + 12;
            }
            finally
            {
                // Every fetched COM object is released, the form included, so none of them may be
                // used after this block.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Acts only when at least one row was chosen, and reads only the first row. The value is
        /// set on a document loaded from the form and written back, so the other header values
        /// survive.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting CurrentRscCostParams = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscResourcesCost);
                        (CurrentRscCostParams as UIUDOBean).LoadFromForm(form);
                        // x is the same object, so the assignment changes what LoadToForm writes.
                        IResourceCosting x = CurrentRscCostParams;
                        x.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        (CurrentRscCostParams as UIUDOBean).LoadToForm(form);

                        // The resource code branch switches to update mode from any mode other
                        // than add, find mode included.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting CurrentRscCostParams = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscResourcesCost);
                        (CurrentRscCostParams as UIUDOBean).LoadFromForm(form);
                        IResourceCosting x = CurrentRscCostParams;
                        x.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                        (CurrentRscCostParams as UIUDOBean).LoadToForm(form);

                        // The cost category branch leaves both add and find mode unchanged.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
        }

        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            // When form mode is restored from 'add', field ORCTRscNm may contain incorrect value as it is not bound.
            try
            {
                // The empty catch ignores a form that lacks this data source.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch { }
        }

        /// <summary>
        /// Runs only while a selector session is recorded and the target form has this type. The
        /// form's lookup in Forms.Item is outside the try, so an unknown form UID throws out of the
        /// handler.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // SortedList orders entries by key, so Keys[0] is the lowest-keyed row. Only
                    // that row is used, and empty data does nothing.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        // The cast throws for a non-string value, which the catch reports.
                        string code = (string)data[data.Keys[0]]["Code"];
                        if (!String.IsNullOrEmpty(code))
                        {
                            // Opens the chosen record in this same form before the matrix
                            // editability is set, so the setting applies to the loaded record.
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.RscResourcesCost);
                            
                            Item item = form.Items.Item("RctCstMtx");

                            // Category "000" with IsEditingEnabled(string.Empty) false makes the
                            // matrix read-only in all modes (-1). Any other category, or editing
                            // enabled, makes it editable.
                            if (((string)data[data.Keys[0]]["U_CostCategoryCode"]) == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }

                        }
                    }

                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The selector and its holder are always disposed, so a later find starts a
                    // fresh selection even after an error.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Limits this handler to item events of the resource costing form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return
                    itemEvent.FormTypeEx == "DORBEFEN_RscCost"
                   ;
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it depends on
            // where the add-on is started.
            this.formresizer = new FormResizeInfo(
                Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Returns an empty string for a null form or another form type. Otherwise it builds the
        /// selector query from the resource code text box used as a prefix.
        /// </summary>
        private String GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (null == form || form.TypeEx != "DORBEFEN_RscCost")
                return "";
            else
            {
                string filter = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
                if (!String.IsNullOrEmpty(filter))
                    filter = filter.Replace("*", "").Replace("'", "''");

                // Both queries select the same five columns. MSSQL quotes names in brackets, and
                // any other database type uses double quotes. The inner joins drop costing rows
                // whose resource or cost category record is missing.
                if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                    return String.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", filter);
                else
                    return String.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", filter);
            }
        }
    }
}
