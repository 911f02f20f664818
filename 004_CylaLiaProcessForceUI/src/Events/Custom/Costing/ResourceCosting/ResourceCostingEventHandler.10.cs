/*
 * Handles user-interface events for the form of type DORBEFEN_RscCost, which pairs a resource with
 * a cost category and shows a cost matrix. Most handlers follow one pattern: create an empty
 * IResourceCosting document through UdoFactoryClass, fill it from the form with LoadFromForm,
 * change or read fields, and write it back with LoadToForm. Link buttons open the linked master
 * data, and choose-from-list picks write the chosen code into the document. In find mode the
 * resource choose-from-list is replaced by a DataSelector window fed by GetSqlQuery, and
 * OnDataSelectionAfter then opens the picked record. The Load user data source is a counter that
 * lets OnMatrixLoadBefore suppress matrix loads.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.FormSearch;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_RscCost")]
    [Log]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        public ResourceCostingEventHandler()
        {
            // Builds the resize layout from the form's XML definition before any event reaches
            // this handler.
            InitializeFormResizeInfo();

            // Only items listed here make OnValidateAfter reload the document into the form.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons first load the document from the form so that the codes come from
            // its data, not from the edit text.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    var resourceCostingDoc = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting);
                    (resourceCostingDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // Suppresses the default link behaviour before the code is checked, so an
                    // empty code opens nothing at all.
                    SetBubbleEvent(false);

                    if (!string.IsNullOrEmpty(resourceCostingDoc.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCostingDoc.DS_ResourceTableCode, API.Core.ObjectTypes.ResourceRoot, false);
                    }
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
                    var form = itemEvent.CurrentForm;
                    var resourceCostingDoc = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting);
                    (resourceCostingDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);

                    if (!string.IsNullOrEmpty(resourceCostingDoc.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCostingDoc.DS_CostCategoryTableCode, API.Core.ObjectTypes.CostCategory, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Uses the Load user data source as a countdown of loads to skip. For example, a value of
        /// "2" suppresses this load and stores "1", the next load is suppressed and stores "0", and
        /// later loads go through. A missing or non-numeric value is ignored and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            int currentLoad;
            try
            {
                currentLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoad - 1).ToString();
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
                var CFLE = itemEvent.CFL_Event;
                // Besides the header resource list, a list UID of "-1" is also taken over, but
                // only while the form is in find mode.
                if (CFLE.ChooseFromListUID == "CFL_Hdr_RscCode" || CFLE.ChooseFromListUID == "-1")
                {
                    Form form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // These static DataSelectorForm settings must be in place before the
                        // DataSelector form is loaded, because it reads them when it opens.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1];
                        // The five captions follow the column order of the SELECT in GetSqlQuery:
                        // code, resource code, resource name, cost category code, cost category
                        // name.
                        DataSelectorForm.GridCaptions = new string[]{
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                        };

                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);

                        // Cancels the standard choose-from-list window so that only the
                        // DataSelector appears.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Runs only when the value really changed and the item is in validatingControls, so
            // edits to other fields never trigger the reload.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting iResourceCosting = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting) as IResourceCosting;

                try
                {
                    // Freezing suspends redrawing while the form is read and rewritten, and the
                    // finally block unfreezes it even if the round trip fails.
                    form.Freeze(true);
                    (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the Rectangle item 12 pixels wider and taller than the cost matrix. For example, a
        /// 400 x 200 matrix gives a 412 x 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var rectangleItem = items.Item("Rectangle");
            var matrixResourceTypesItem = items.Item("RctCstMtx");
            try
            {
                rectangleItem.Width = matrixResourceTypesItem.Width + 12;
                rectangleItem.Height = matrixResourceTypesItem.Height + 12;
            }
            finally
            {
                // The COM objects are released in the reverse order they were obtained, and this
                // happens even when setting a size throws.
                Memory.ReleaseComObject(matrixResourceTypesItem);
                Memory.ReleaseComObject(rectangleItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFLE = itemEvent.CFL_Event;
                // Ignores closes with no selection. Only row 0 of the selection is used.
                if (CFLE.SelectedObjects != null && CFLE.SelectedObjects.Rows.Count > 0)
                {
                    if (CFLE.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting iResourceCosting = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting);
                        (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        iResourceCosting.U_RscCode = CFLE.SelectedObjects.GetValue("U_RscCode", 0);
                        (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // After a resource pick, any mode other than add, find mode included,
                        // becomes update mode so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (CFLE.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting iResourceCosting = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting);
                        (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        iResourceCosting.U_CostCategoryCode = CFLE.SelectedObjects.GetValue("U_CostCode", 0);
                        (iResourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, a cost category pick also leaves find mode
                        // as it is, so only ok or update mode ends in update mode.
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

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the resource name user data source on every status change, and any
                // failure to find it is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            { }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a DataSelector request is pending and the target form is of this
            // type.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the entry with the lowest key in the sorted list is used, and it must
                    // hold at least one column.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        var code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm(form, code, API.Core.ObjectTypes.ResourceCosting);
                            var item = form.Items.Item("RctCstMtx");

                            // A record whose cost category code is "000" gets a read-only cost
                            // matrix unless ResourceCostingGuiTools.IsEditingEnabled allows
                            // editing. Every other record gets an editable matrix.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" &&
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
                    // Unfreezes the form and disposes both DataSelector objects whether or not the
                    // open succeeded, so the next selection starts from a clean state.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The handler is routed only item events from forms whose type is DORBEFEN_RscCost.
            bool _retVal =
                itemEvent.FormTypeEx == "DORBEFEN_RscCost";

            return _retVal;
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is relative to the process's current directory, so it depends on
            // where the application was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        #region Private
        /// <summary>
        /// Builds the DataSelector query from the resource code typed in RscCodTbx and returns an
        /// empty string for a null form or a form of another type. The result lists resource
        /// costing rows whose resource code starts with that text, joined to the resource and cost
        /// category tables for the name columns, so rows without a matching resource or cost
        /// category are left out.
        /// </summary>
        private string GetSqlQuery(Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return string.Empty;
            }

            var resourceCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(resourceCode))
            {
                // Asterisks are removed and single quotes are doubled before the text goes into
                // the literal. For example, "AB*" becomes a LIKE 'AB%' filter and "O'N" becomes
                // 'O''N%'. Empty input gives LIKE '%', which matches every row.
                resourceCode = resourceCode.Replace("*", "").Replace("'", "''");
            }

            // The query is the same on both database types and differs only in identifier quoting:
            // double quotes on HANA, square brackets otherwise.
            if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
            {
                return string.Format("SELECT " +
                    "RscCost.\"Code\", " +
                    "RscCost.\"U_RscCode\", " +
                    "Rsc.\"U_RscName\", " +
                    "RscCost.\"U_CostCategoryCode\", " +
                    "CostCat.\"U_CostName\"" +
                    " FROM \"@DORBEFEN_ORCT\" RscCost " +
                    "INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" " +
                    "INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" " +
                    "WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", resourceCode);
            }
            else
            {
                return string.Format("SELECT " +
                    "RscCost.[Code], " +
                    "RscCost.[U_RscCode], " +
                    "Rsc.[U_RscName], " +
                    "RscCost.[U_CostCategoryCode], " +
                    "CostCat.[U_CostName] " +
                    "FROM [@DORBEFEN_ORCT] [RscCost] " +
                    "INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.[U_RscCode] = Rsc.[U_RscCode] " +
                    "INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.[U_CostCategoryCode] = CostCat.[U_CostCode] " +
                    "WHERE RscCost.[U_RscCode] LIKE '{0}%'", resourceCode);
            }
        }
        #endregion
    }
}
