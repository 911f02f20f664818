/*
 * Handles the UI events of the resource costing form type "DORBEFEN_RscCost" in SAP Business One.
 * Link buttons and choose-from-list picks read the current form into a new resource costing bean
 * created by UdoFactoryClass; the CFL picks set a code on that bean and write it back to the form.
 * In find mode, the header resource CFL is replaced by a data selector that is filled from a SQL
 * query built from the resource code field. The row picked in that selector then reopens the
 * record and sets whether the costs matrix is editable. A "Load" user data source works as a
 * countdown that cancels matrix load events.
 */
#region Usings

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Plugin;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Models.Plugin.Navigation;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using BreadCrumbsModel = CylaLia.Core.UI.BreadCrumbs.BreadCrumbsModel;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Forms;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize info and lists the two item UIDs whose changed values start the form
        /// refresh in OnValidateAfter.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// For the two link buttons, the form is read into a new bean to get the linked code, and
        /// the matching master data form is opened here rather than by the default link action.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ResourceCosting);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the empty-code check, so an empty code stops
                    // the default link action and opens nothing.
                    this.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(udoBean.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm(
                            "DORBEFEN_12",
                            udoBean.DS_ResourceTableCode, ObjectTypes.UDO_Resource, false);
                }
                catch (Exception ex)
                {
                    // Failures are registered and not rethrown, so the event still ends normally.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ResourceCosting);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    this.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(udoBean.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm(
                            "DORBEFEN_CCCT",
                            udoBean.DS_CostCategoryTableCode, ObjectTypes.UDO_CostCategory, false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// "Load" holds how many upcoming matrix loads to cancel. For example, a value of "2"
        /// cancels this load and stores "1", the next load is cancelled and stores "0", and the
        /// third load goes ahead.
        /// </summary>
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int current = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (current > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (current - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only in find mode, for the header resource CFL or the UID "-1", the standard list is
        /// replaced by the DataSelector form; in any other mode the normal CFL runs.
        /// </summary>
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                if ((cfl_Event.ChooseFromListUID == "CFL_Hdr_RscCode") || cfl_Event.ChooseFromListUID == "-1")
                {
                    var form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The static DataSelectorForm settings must be set before Dispatch loads
                        // the form, which reads them from there.
                        DataSelectorForm.FormUid = FormUID;
                        // DataTable receives the SQL text from GetSqlQuery; that text is empty
                        // when the form is null or of another type.
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // The five captions follow the order of the five columns selected in
                        // GetSqlQuery.
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs only when one of the listed controls actually changed. The form values pass into a
        /// fresh bean and are loaded back, so the form shows whatever the bean holds after reading
        /// it.
        /// </summary>
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ResourceCosting) as IResourceCosting;
                try
                {
                    // Freezing avoids redraws during the round trip; the finally block unfreezes
                    // even if loading fails.
                    form.Freeze(true);
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    (udoBean as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message,true,ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the "Rectangle" frame 12 pixels larger than the matrix in each dimension; for
        /// example, a 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items formItems = form.Items;
            SAPbouiCOM.Item rectangle = formItems.Item("Rectangle");
            SAPbouiCOM.Item matrix = formItems.Item("RctCstMtx");
            try
            {
                rectangle.Width = matrix.Width + 12;
                rectangle.Height = matrix.Height + 12;
            }
            finally
            {
                // Each COM reference, the form included, is released in finally so it is freed
                // even if setting a size throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectangle);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only the first selected row is read. Its code is set on a bean built from the current
        /// form, and the bean is then written back so the form reflects it.
        /// </summary>
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                if (cfl_Event.SelectedObjects != null && cfl_Event.SelectedObjects.Rows.Count > 0)
                {
                    // The resource CFL returns U_RscCode, which goes straight into the bean's
                    // resource code.
                    if (cfl_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ResourceCosting) as IResourceCosting;
                        (udoBean as UIUDOBean).LoadFromForm(form);
                        (udoBean as IResourceCosting).U_RscCode = cfl_Event.SelectedObjects.GetValue("U_RscCode", 0);
                        (udoBean as UIUDOBean).LoadToForm(form);
                        // Outside add mode the form is switched to update mode, so the change can
                        // be saved; this includes find mode in this branch.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ResourceCosting) as IResourceCosting;
                        (udoBean as UIUDOBean).LoadFromForm(form);
                        (udoBean as IResourceCosting).U_CostCategoryCode = cfl_Event.SelectedObjects.GetValue("U_CostCode", 0);
                        (udoBean as UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, find mode is also left unchanged here.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// On a status change, the resource name user data source is cleared; any failure is
        /// ignored.
        /// </summary>
        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the row picked in the data selector. The data is keyed by row, and only the row
        /// under the first key is used.
        /// </summary>
        [Log]
        public override void OnDataSelectionAfter(string FormUid, global::System.Collections.Generic.SortedList<int, global::System.Collections.Generic.Dictionary<string, object>> data)
        {
            // Nothing runs, and nothing is disposed, unless a selector form UID is held and the
            // target form is of the resource costing type.
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        string code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Reopens the form on the chosen record by its Code before the matrix
                            // attributes are set.
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.UDO_ResourceCosting);
                            var matrix_items = form.Items.Item("RctCstMtx");
                            // A cost category code of "000" makes the costs matrix read-only,
                            // unless ResourceCostingGuiTools.IsEditingEnabled reports that editing
                            // is allowed; every other code makes it editable.
                            if (((string)data[data.Keys[0]]["U_CostCategoryCode"]) == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                // An affected-modes mask of -1 applies the editable setting in
                                // every form mode.
                                matrix_items.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrix_items.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The finally block always unfreezes the form and disposes the static selector
                    // form and holder state, whether opening the record succeeded or failed.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Limits this handler to item events of the resource costing form type.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == ("DORBEFEN_RscCost");
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current working directory, so the form XML must
            // be present under UI\Forms there.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the data selector query for the resource code typed in the header field. It
        /// returns an empty string for a null form or a form of another type.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (form == null)
                return "";
            if (form.TypeEx != "DORBEFEN_RscCost")
                return "";
            
            // The text box value is read even when it is empty; an empty code gives the pattern
            // '%', which matches every row.
            var rscCode = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
            if (!String.IsNullOrEmpty(rscCode))
                rscCode = rscCode.Replace("*", "").Replace("'", "''");
            // On MSSQL the query uses bracketed identifiers, and on other databases quoted ones.
            // Because of the inner joins, a costing row appears only if its resource and its cost
            // category both exist.
            if (CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL)
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", rscCode);
            else
                return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", rscCode);
        }
    }
}
