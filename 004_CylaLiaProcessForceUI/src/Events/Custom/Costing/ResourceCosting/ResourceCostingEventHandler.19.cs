/*
 * Handles form events for the resource costing form, which is the one form type that HandleEvent
 * accepts. Most handlers build a resource costing document from the form with LoadFromForm, change
 * it or read a value from it, and write it back with LoadToForm. In find mode, the header lookup
 * opens a data selector filled by GetSqlQuery. OnDataSelectionAfter then receives the chosen row,
 * opens that record and sets whether the cost matrix can be edited. A "Load" user data source acts
 * as a counter that makes matrix loads be skipped.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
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
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Sets up the resize layout and the list of controls whose changes make OnValidateAfter
        /// refresh the form.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            // Only changes to the resource code text box or the cost matrix lead to the
            // read-and-write-back refresh in OnValidateAfter.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Both link buttons read the current document from the form to find the linked table
            // code, then open that master data form.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var parentForm = itemEvent.CurrentForm;
                    IResourceCosting doc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.RT_RESOURCE_COSTING);
                    (doc as UIUDOBean).LoadFromForm(parentForm);
                    // The default link handling is cancelled before the code is checked, so when
                    // the code is empty nothing opens at all.
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(doc.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", doc.DS_ResourceTableCode, ObjectTypes.SRP_RESOURCES);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }

            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    var parentForm = itemEvent.CurrentForm;
                    // The cost category link works like the resource link but opens the cost
                    // category object from its own table code.
                    IResourceCosting doc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.RT_RESOURCE_COSTING);
                    (doc as UIUDOBean).LoadFromForm(parentForm);
                    SetBubbleEvent(false);

                    if (!String.IsNullOrEmpty(doc.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", doc.DS_CostCategoryTableCode, ObjectTypes.RT_COST_CATEGORY);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to skip. For example,
        /// with Load at 2 the next two loads are cancelled (2 to 1, then 1 to 0), and the third one
        /// runs.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // To prevent from loading more then ones - This fixes performance issues.
            try
            {
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // A value of zero or less leaves the event alone, so the matrix loads normally.
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    UserDataSource userDataSource = form.DataSources.UserDataSources.Item("Load");
                    // The counter is lowered only on a skipped load, so it reaches zero and stops
                    // skipping after that many loads.
                    userDataSource.Value = ((load - 1)).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// In find mode, replaces the standard header lookup with the data selector form. The
        /// result comes back through OnDataSelectionAfter.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                #region Choose From List
                var chooseFromListEvent = itemEvent.CFL_Event;

                // The "-1" identifier is treated the same as the header resource code list.
                if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || chooseFromListEvent.ChooseFromListUID == "-1")
                {
                    var form = itemEvent.CurrentForm;
                    // Only available in FIND MODE.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The selector settings are set as static values before the form is
                        // dispatched, so they have to be set before LoadForm is called.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        // The captions follow the order of the five columns that GetSqlQuery
                        // selects. The visibility array has a single false entry.
                        DataSelectorForm.GridVisibles = new[] { false };
                        DataSelectorForm.GridCaptions = new[]
                        {
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                        };

                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);

                        // Cancelling the event stops the standard choose-from-list window from
                        // opening as well as the data selector.
                        SetBubbleEvent(false);
                    }
                }


                #endregion
            }
            #region Statusbar handling
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
            #endregion
        }

        /// <summary>
        /// After a change to one of the validating controls, round-trips the document through the
        /// form so that values derived from the changed field are rewritten.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // The document is created before the try block, so an error from the factory is
                // not caught here.
                IResourceCosting utility = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_RESOURCE_COSTING) as IResourceCosting);

                try
                {
                    // Freezing stops the form from redrawing during the read and write. The
                    // finally block unfreezes it even when the refresh fails.
                    form.Freeze(true);
                    (utility as UIUDOBean).LoadFromForm(form);
                    (utility as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exp)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exp.Message);
                    ExceptionHandler.RegisterError(exp.Message, true, exp);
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
        /// Keeps the frame rectangle 12 units larger than the cost matrix in both directions. For
        /// example, a 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            SAPbouiCOM.Item recItem = items.Item("Rectangle");
            SAPbouiCOM.Item costMatrixItem = items.Item("RctCstMtx");

            try
            {
                recItem.Width = costMatrixItem.Width + 12;
                recItem.Height = costMatrixItem.Height + 12;
            }
            finally
            {
                // The COM wrappers for the items, the item collection and the form are released in
                // the finally block, even if resizing throws.
                Memory.ReleaseComObject(costMatrixItem);
                Memory.ReleaseComObject(recItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the value picked in a header choose-from-list into the document and writes it
        /// back to the form. Only the first selected row is used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;

                if (chooseFromListEvent.SelectedObjects != null &&
                    chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_RESOURCE_COSTING);
                        (doc as UIUDOBean).LoadFromForm(form);

                        var dt_Header = doc;
                        dt_Header.U_RscCode = (string)chooseFromListEvent.SelectedObjects.GetValue("U_RscCode", 0);
                        (doc as UIUDOBean).LoadToForm(form);

                        // Choosing a resource moves the form to update mode unless it is adding a
                        // record.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (chooseFromListEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_RESOURCE_COSTING);
                        (doc as UIUDOBean).LoadFromForm(form);

                        var dt_Header = doc;
                        dt_Header.U_CostCategoryCode = (string)chooseFromListEvent.SelectedObjects.GetValue("U_CostCode", 0);
                        (doc as UIUDOBean).LoadToForm(form);

                        // Choosing a cost category also leaves find mode unchanged, so a search is
                        // not turned into an update.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            #region Statusbar handling
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
            #endregion
        }

        /// <summary>
        /// Clears the resource name field whenever the form changes status. Any error, such as the
        /// data source being missing, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch { }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a selector is registered and the target form is a resource costing
            // form.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Uses the entry with the lowest key in the sorted list, which is the first
                    // selected row, and only if that row has values.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        var code = (String)data[data.Keys[0]]["Code"];
                        if (!String.IsNullOrEmpty(code))
                        {
                            // Loads the chosen record into the same form through its code.
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.RT_RESOURCE_COSTING);

                            var item = form.Items.Item("RctCstMtx");

                            // Cost category "000" makes the matrix read-only unless editing is
                            // enabled. Any other category makes it editable. The editable flag is
                            // set with the mode argument -1, and SetCostsMatrix is called with the
                            // same true or false value.
                            if ((String)data[data.Keys[0]]["U_CostCategoryCode"] == "000" &&
                                !ResourceCostingGuiTools.IsEditingEnabled(String.Empty))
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
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The selector state is disposed whether or not the record opened, so the next
                    // lookup starts with nothing left from this one.
                    form.Freeze(false);

                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Routes events to this handler only for the resource costing form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it depends on
            // where the application was started.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the query that fills the data selector. It lists resource costing records whose
        /// resource code starts with the text typed in the resource code box, joined to the
        /// resource name and the cost category name.
        /// </summary>
        private String GetSqlQuery(Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                // An empty string is returned when there is no form or the form is of another
                // type.
                return "";
            }

            // Gets the initial code.
            var code = (form.Items.Item("RscCodTbx").Specific as EditText).Value;

            // Get rid off any "*" signs, causes wildcard search (we're applying our own wildcards).
            if (!string.IsNullOrEmpty(code))
            {
                // Removes asterisks, because a trailing % is added below. Also doubles single
                // quotes so the value stays inside the string literal. For example, "RS*01" gives
                // LIKE 'RS01%', and an empty box gives LIKE '%', which matches every code.
                code = code.Replace("*", "").Replace("'", "''");
            }

            string query;

            // SQL Server uses bracket-quoted names. The other branch uses double-quoted names.
            // Both branches select the same columns in the same order.
            if (ConnectionHolder.DbType == DatabaseType.MS_SQL )
            {
                // The inner joins keep only records whose resource and cost category both exist in
                // their tables.
                query = String.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", code);
            }
            else
            {
                query = String.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", code);
            }

            return query;

        }
    }
}
