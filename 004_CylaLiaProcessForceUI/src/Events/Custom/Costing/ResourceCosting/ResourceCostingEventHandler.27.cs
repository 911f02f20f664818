/*
 * Handles events of the resource-costing form. Link buttons open the referenced resource or
 * cost-category master data, choose-from-list picks write the chosen code into the document, and
 * changes to the resource code or cost matrix reload the form. Most handlers share one round trip:
 * create an empty IResourceCosting through UdoFactoryClass, fill it with LoadFromForm, change it,
 * then write it back with LoadToForm. In find mode the resource-code list is replaced by a
 * DataSelector fed by GetSqlQuery. The selection returns through OnDataSelectionAfter, which opens
 * the chosen record and sets whether the cost matrix can be edited.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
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

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Handles item, matrix, choose-from-list and data-selection events for forms of type
    /// DORBEFEN_RscCost only, as HandleEvent also checks.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            // Only changes to these two items trigger the reload in OnValidateAfter.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    // A fresh document is filled from the form so the code to open comes from its
                    // DS_ResourceTableCode property.
                    IResourceCosting RctCost = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORCT);
                    (RctCost as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the code check, so the default link action is
                    // suppressed even when the code is empty and nothing opens.
                    base.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(RctCost.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", RctCost.DS_ResourceTableCode, API.Core.ObjectTypes.DORBEFEN_ORSC, false);
                    }
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {

                #region MyRegion

                try
                {
                    var form = itemEvent.CurrentForm;

                    IResourceCosting RctCost = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORCT);
                    (RctCost as UIUDOBean).LoadFromForm(form);
                    // As with the resource link, the default action is suppressed whether or not a
                    // category code is present.
                    base.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(RctCost.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", RctCost.DS_CostCategoryTableCode, API.Core.ObjectTypes.DORBEFEN_OCCT, false);
                    }
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                #endregion MyRegion
            }
        }

        /// <summary>
        /// The user data source Load counts matrix loads to suppress: while it is positive each
        /// load is cancelled and the count drops by one, e.g. 2 cancels, 1 cancels, 0 lets the load
        /// through. A missing data source or non-numeric value throws, is ignored, and the load
        /// proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                int loadN = Convert.ToInt32((form.DataSources.UserDataSources.Item("Load")).Value);
                if (loadN > 0)
                {
                    base.SetBubbleEvent(false);
                    (form.DataSources.UserDataSources.Item("Load")).Value = (loadN - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        #region OnChooseFromListBefore

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;

                if ((cfl.ChooseFromListUID == "CFL_Hdr_RscCode") || (cfl.ChooseFromListUID == "-1"))
                {
                    var form = itemEvent.CurrentForm;
                    // The standard list is replaced only in find mode; in any other mode it opens
                    // as usual.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1];
                        // Five captions in the order of the five columns GetSqlQuery selects:
                        // code, resource code, resource name, cost category code, cost category
                        // name.
                        DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                        // Cancelling keeps the standard list from opening as well as the
                        // DataSelector.
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        #endregion OnChooseFromListBefore

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // ItemChanged skips the reload when focus leaves a field whose value did not change.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var RctCost = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORCT) as IResourceCosting;
                try
                {
                    // Freezing stops redraws while every bound field is rewritten from the
                    // document; the finally block unfreezes even when the reload fails.
                    form.Freeze(true);
                    (RctCost as UIUDOBean).LoadFromForm(form);
                    (RctCost as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var rectangleItem = items.Item("Rectangle");
            var gridItem = items.Item("RctCstMtx");

            try
            {
                // The rectangle gets 12 units more than the matrix in width and height, e.g. a
                // 500×200 matrix gives a 512×212 rectangle; its position is not changed.
                rectangleItem.Width = gridItem.Width + 12;
                rectangleItem.Height = gridItem.Height + 12;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectangleItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #region OnChooseFromListAfter Events

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;

                // A missing or empty selection does nothing.
                if ((cfl.SelectedObjects != null) && (cfl.SelectedObjects.Rows.Count > 0))
                {
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;

                        IResourceCosting RctCost = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORCT);
                        (RctCost as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used.
                        RctCost.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        (RctCost as UIUDOBean).LoadToForm(form);
                        // Any mode except add, find included, becomes update mode so the change
                        // can be saved.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;

                        IResourceCosting RctCost = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORCT);
                        (RctCost as UIUDOBean).LoadFromForm(form);
                        // The list returns the category under U_CostCode, which the document
                        // stores as U_CostCategoryCode.
                        RctCost.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                        (RctCost as UIUDOBean).LoadToForm(form);
                        // Here both add and find mode stay unchanged.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        #endregion OnChooseFromListAfter Events

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears this data source on every status change; errors, such as a missing data
                // source, are ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {
            }
        }

        #region On Data Selection after

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only while DataSelectorHolder has a form UID set and the target form is a
            // resource-costing form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first entry of the sorted selection is used, and only if it has
                    // values.
                    if ((data.Count > 0) && (data[data.Keys[0]].Count > 0))
                    {
                        var code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Loads the chosen record into the existing form.
                            FormOpener.OpenMasterDataForm(form, code, API.Core.ObjectTypes.DORBEFEN_ORCT);

                            var mtx = form.Items.Item("RctCstMtx");
                            var c = (string)data[data.Keys[0]]["U_CostCategoryCode"];
                            // Cost category "000" locks the matrix unless IsEditingEnabled allows
                            // editing; every other category unlocks it.
                            if (c == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                mtx.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                mtx.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(exc.Message);
                }
                finally
                {
                    // The form is always unfrozen and both DataSelector states disposed, whether
                    // opening the record succeeded or threw.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        #endregion On Data Selection after

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the resource-costing form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        #region UI Tools/Logic

        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the XML is found only if it
            // lies under the working directory at construction.
            formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml"));
        }

        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // A null or foreign form gives an empty query.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost") return "";

            var editText = form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText;
            var rscCode = editText.Value;
            // Asterisks are removed and single quotes doubled so the value fits the quoted LIKE
            // literal, which with the trailing % matches codes starting with it, e.g. "AB*"
            // becomes LIKE 'AB%'.
            if (!string.IsNullOrEmpty(rscCode))
            {
                rscCode = rscCode.Replace("*", "");
                rscCode = rscCode.Replace("'", "''");
            }

            // Builds the same query for two dialects: bracket quoting for MSSQL, double-quoted
            // identifiers otherwise. Inner joins leave out costing rows whose resource or cost
            // category has no match.
            return Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.dst_MSSQL ? string.Format(@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", rscCode) : string.Format(@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" WHERE RscCost.""U_RscCode"" LIKE '{0}%'", rscCode);
        }

        #endregion UI Tools/Logic
    }
}
