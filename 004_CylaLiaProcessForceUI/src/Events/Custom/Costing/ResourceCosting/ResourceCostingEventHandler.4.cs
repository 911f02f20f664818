/*
 * Handles item, menu and data-selector events for forms of type "DORBEFEN_RscCost", which link a
 * resource to a cost category. Most handlers follow one round trip: create an empty resource
 * costing document through the factory, fill it with LoadFromForm, change a field if needed, then
 * write it back with LoadToForm so the form shows what the document computes. In find mode the
 * standard choose-from-list is replaced by a data selector filled from a SQL query, and
 * OnDataSelectionAfter opens the picked record. The static DataSelectorForm and DataSelectorHolder
 * carry the selector's state between those two handlers until the finally block disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DBBean = CylaLia.ProcessForce.API.DBBean;

using SBO = SAPbobsCOM;
using SBOUtils = CylaLia.Core.DI.Utils;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Functions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Global.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CosForm = CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Logging.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Only events from forms whose type matches this registration reach the handler, and
    /// HandleEvent repeats the same type check.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up form resizing from the layout XML and lists the controls whose validation
        /// triggers a full refresh in OnValidateAfter.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();

            // Only changes in the resource code text box or the cost matrix cause a refresh; other
            // fields are left as the user typed them.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Handles the two link arrows, opening the resource or the cost category master data form
        /// for the code currently on the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    CosForm.IResourceCosting ResourceData = (CosForm.IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                    (ResourceData as UIUDOBean).LoadFromForm(form);
                    // The default link action is suppressed before the code is checked, so with an
                    // empty code the click does nothing at all.
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(ResourceData.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", ResourceData.DS_ResourceTableCode, ObjectTypes.Resource, false);
                    }
                }
                catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
            }

            if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    CosForm.IResourceCosting ResourceData = (CosForm.IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                    (ResourceData as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(ResourceData.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", ResourceData.DS_CostCategoryTableCode, ObjectTypes.CostCategory, false);
                    }
                }
                catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
            }
        }

        /// <summary>
        /// The "Load" user data source works as a counter of matrix loads to block. For example, a
        /// value of 2 blocks this load and stores 1, the next load stores 0, and the third load
        /// goes through. A value that does not convert to an integer throws, the exception is
        /// swallowed, and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            int load;
            try
            {
                load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only in find mode, and only for the resource code list or a UID of "-1", the standard
        /// choose-from-list is replaced by the data selector; in other modes the list opens
        /// normally.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode" || oCFLEvento.ChooseFromListUID == "-1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The query is built from the resource code typed so far, so the selector
                        // lists only matching records.
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1];
                        // The five captions follow the column order of the SELECT in GetSqlQuery:
                        // code, resource code, resource name, cost category code, cost category
                        // name.
                        DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
														CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
														CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
														CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
														CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
													  };
                        FormDispatcher.Dispatch("DataSelector").LoadForm((string)null);
                        // Bubbling is stopped only after the selector has loaded, so the standard
                        // list stays closed.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
        }

        /// <summary>
        /// After a listed control changes, the form is read into a fresh document and written back,
        /// so values that depend on the edited field are refreshed on screen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                CosForm.IResourceCosting ResourceData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as CosForm.IResourceCosting;
                try
                {
                    // Freezing stops the form redrawing field by field during the reload, and the
                    // finally block unfreezes it even when loading fails.
                    form.Freeze(true);
                    (ResourceData as UIUDOBean).LoadFromForm(form);
                    (ResourceData as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Keeps the frame rectangle 12 pixels larger than the cost matrix in both directions. For
        /// example, a 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            var items = form.Items;
            var item = items.Item("Rectangle");
            var item2Aling = items.Item("RctCstMtx");

            try
            {
                item.Width = item2Aling.Width + 12;
                item.Height = item2Aling.Height + 12;
            }
            finally
            {
                // The items, the collection and the form are all released in finally, so the COM
                // references are freed even when setting the size throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item2Aling);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Writes the code chosen in a choose-from-list into the document, reloads the form, and
        /// marks the form as changed so the user can save.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        CosForm.IResourceCosting ResourceData = (CosForm.IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                        (ResourceData as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used, even when several rows were chosen.
                        ResourceData.U_RscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                        (ResourceData as UIUDOBean).LoadToForm(form);
                        // The resource branch leaves add mode alone and switches any other mode to
                        // update.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        CosForm.IResourceCosting ResourceData = (CosForm.IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                        (ResourceData as UIUDOBean).LoadFromForm(form);
                        ResourceData.U_CostCategoryCode = oCFLEvento.SelectedObjects.GetValue("U_CostCode", 0);
                        (ResourceData as UIUDOBean).LoadToForm(form);
                        // The cost category branch leaves both add mode and find mode unchanged.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
        }

        /// <summary>
        /// Clears the resource name shown on the form when the form status changes; errors are
        /// ignored, for example when that data source does not exist.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch { }
        }

        /// <summary>
        /// Runs after the user picks a row in the data selector opened from OnChooseFromListBefore,
        /// and acts only when the holder has a form UID and the target form is a resource costing
        /// form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);

                    // The SortedList is keyed by row index, so Keys[0] is the row with the lowest
                    // key. Only that row is used, and only when it has at least one value.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        string code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.ResourceCosting);
                            SAPbouiCOM.Item matrix = form.Items.Item("RctCstMtx");
                            // Cost category "000" makes the cost matrix read-only unless
                            // ResourceCostingGuiTools.IsEditingEnabled allows editing. Every other
                            // category leaves the matrix editable, both through the auto-managed
                            // attribute for all modes (-1) and through SetCostsMatrix.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    StatusBarTools.DisplayErrorMessage(exc.Message);
                }
                finally
                {
                    // The selector state is disposed whether or not opening the record succeeded,
                    // so the next find starts with a new selector.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Tells the event dispatcher to pass only events from resource costing forms to this
        /// handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        #region functions and properties
        /// <summary>
        /// The layout file is found relative to the process's current directory, so a different
        /// working directory points to another path.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the selector query that lists costing records whose resource code starts with the
        /// text typed in the resource code box. An empty string is returned for a null form or a
        /// form of another type.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }
            string text = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
            if (!String.IsNullOrEmpty(text))
            {
                // Asterisks are removed and single quotes doubled before the text is put inside
                // the SQL literal. For example, "RS*" becomes "RS" and the filter reads LIKE
                // 'RS%'; an empty box gives LIKE '%', which lists every record.
                text = text.Replace("*", "");
                text = text.Replace("'", "''");
            }
            // SQL Server uses bracketed identifiers; every other database type takes the
            // double-quoted form below.
            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
            {

                // The inner joins show only costing rows whose resource and cost category both
                // exist in their master tables.
                return string.Format("SELECT RscCost.Code," +
                                     " RscCost.U_RscCode," +
                                     " Rsc.U_RscName," +
                                     " RscCost.U_CostCategoryCode," +
                                     " CostCat.U_CostName" +
                                     " FROM [@DORBEFEN_ORCT] [RscCost]" +
                                     " INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode" +
                                     " INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", text);
            }
            return string.Format("SELECT RscCost.\"Code\"," +
                                 " RscCost.\"U_RscCode\"," +
                                 " Rsc.\"U_RscName\"," +
                                 " RscCost.\"U_CostCategoryCode\"," +
                                 " CostCat.\"U_CostName\"" +
                                 " FROM \"@DORBEFEN_ORCT\" RscCost" +
                                 " INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\"" +
                                 " INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", text);


        }
        #endregion     
    }
}
