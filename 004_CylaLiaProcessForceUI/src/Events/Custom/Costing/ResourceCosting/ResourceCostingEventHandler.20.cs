/*
 * Handles SAP Business One UI events for forms whose type is "DORBEFEN_RscCost", since HandleEvent
 * accepts only that form type. Link buttons open the master data form for the resource or cost
 * category on the form. Choose-from-list picks and validated edits go through a resource costing
 * document: the form is loaded into it, the document is changed, and it is written back. In find
 * mode, the resource choose-from-list is replaced by a data selector that runs a SQL query built
 * from the resource code box; its callback, OnDataSelectionAfter, opens the chosen record and sets
 * whether the costs matrix is editable. A "Load" user data source works as a counter that
 * suppresses matrix load events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize info first, then lists the item UIDs that OnValidateAfter reacts to.
        /// Validate events on any item not in this list are ignored there.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The default link behaviour is replaced. Current form values go into a document, the
            // default action is cancelled, and the resource master data form opens only if a
            // resource table code is present.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OperationTypes);
                    (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the code is checked, so a click with an empty
                    // code does nothing at all.
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, ProcessForce.API.Core.ObjectTypes.Resource, false);
                    }
                }
                catch (System.Exception ex)
                {
                    // The error is registered, not rethrown, so the event pipeline keeps running.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            // Same steps as the resource link, but for the cost category link and its master data
            // form.
            if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTypes);
                    (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(resourceCosting.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting.DS_CostCategoryTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.CostCategories, false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                int numberOfTimes;
                // "Load" holds how many matrix loads are still to be suppressed. Text that is not
                // numeric makes Convert.ToInt32 throw; the empty catch swallows this and the load
                // goes ahead.
                numberOfTimes = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                // Example: a stored "2" cancels this load and stores "1". The next load stores
                // "0", and the load after that goes through.
                if (numberOfTimes > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (numberOfTimes - 1).ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFL_Event = itemEvent.CFL_Event;
                // Both the header resource list and UID "-1" come here. Outside find mode the
                // event is left alone and the standard list opens.
                if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode" || CFL_Event.ChooseFromListUID == "-1")
                {
                    var form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The selector is set up through static properties, so they are filled in
                        // before LoadForm is called. FormUid records which form asked for the
                        // selection.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1];
                        DataSelectorForm.GridCaptions = new string[]{
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                                    };

                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancelling the event keeps the standard choose-from-list window from
                        // opening as well as the selector.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // A refresh happens only when the value actually changed on a listed item. Reading the
            // form into the document and writing it straight back shows the form again through the
            // document's own load logic.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTypes) as IResourceCosting;
                try
                {
                    // Freezing keeps the form from repainting during the round trip. The finally
                    // block unfreezes it even if loading throws.
                    form.Freeze(true);
                    (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex2)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex2.Message);
                    ExceptionHandler.RegisterError(ex2.Message, true, ex2);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item bg = items.Item("Rectangle");
            Item costing = items.Item("RctCstMtx");

            try
            {
                // The background rectangle stays 12 wider and 12 taller than the matrix. For
                // example, a 400x200 matrix gives a 412x212 rectangle.
                bg.Width = costing.Width + 12;
                bg.Height = costing.Height + 12;
            }
            finally
            {
                // COM references are released in reverse order of acquisition, inside finally, so
                // they are freed even if resizing throws.
                Memory.ReleaseComObject(costing);
                Memory.ReleaseComObject(bg);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFL_Event = itemEvent.CFL_Event;
                // Closing the list with nothing selected changes nothing.
                if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form resourceCostingForm = itemEvent.CurrentForm;

                        //SET DATA TO FORM
                        IResourceCosting resourceCostingDocument = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OperationTypes);
                        (resourceCostingDocument as ProcessForce.API.Core.UIUDOBean).LoadFromForm(resourceCostingForm);
                        // Only the first selected row is used, even when several are chosen.
                        resourceCostingDocument.U_RscCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                        (resourceCostingDocument as ProcessForce.API.Core.UIUDOBean).LoadToForm(resourceCostingForm);

                        // Choosing a resource puts a loaded record into update mode so it can be
                        // saved, while add mode is kept. Unlike the cost category branch, find
                        // mode is switched to update mode here too.
                        if (resourceCostingForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            resourceCostingForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }
                    else if (CFL_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form resourceCostingForm = itemEvent.CurrentForm;
                        IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTypes);
                        (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadFromForm(resourceCostingForm);
                        // The selected row's U_CostCode column becomes the document's cost
                        // category code.
                        resourceCosting.U_CostCategoryCode = CFL_Event.SelectedObjects.GetValue("U_CostCode", 0);
                        (resourceCosting as ProcessForce.API.Core.UIUDOBean).LoadToForm(resourceCostingForm);

                        // Add and find modes are both left unchanged here. Any other mode becomes
                        // update mode.
                        if (resourceCostingForm.Mode != BoFormMode.fm_ADD_MODE && resourceCostingForm.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            resourceCostingForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Every form status change clears the resource name data source. Any failure while
                // doing so is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {

            }
        }

        [LogAspect(AttributePriority = 10)]
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            // Runs only when the selector holder has a form UID set and the target form is a
            // resource costing form.
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // The data is keyed by row index, and only the first row's "Code" value is
                    // used. If there are no rows or the first row is empty, nothing is opened.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        string udoLink = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(udoLink))
                        {
                            // The chosen record opens in the same form that started the selection.
                            ProcessForce.API.UI.FormOpener.OpenMasterDataForm(form, udoLink, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTypes);
                            Item matrix = form.Items.Item("RctCstMtx");

                            // If the selected row's cost category code is "000" and
                            // IsEditingEnabled returns false for an empty argument, the matrix's
                            // editable attribute is set to false and SetCostsMatrix gets false.
                            // Every other case sets both to true.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                ResourceCostingGuiTools.SetCostsMatrix(form, true);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Runs even when opening fails: the form is unfrozen and both selector objects
                    // are disposed.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        [LogAspect(AttributePriority = 10)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Every override above runs only for forms this check accepts.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        [LogAspect(AttributePriority = 10)]
        public void InitializeFormResizeInfo()
        {
            // The path is built from the current working directory, so the layout XML is found
            // relative to where the process started.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        private string GetSqlQuery(Form form)
        {
            if (form != null && form.TypeEx == "DORBEFEN_RscCost")
            {
                EditText RscCodTbx = form.Items.Item("RscCodTbx").Specific as EditText;
                string searchValue = RscCodTbx.Value;

                if (!string.IsNullOrEmpty(searchValue))
                {
                    // Asterisks are removed and single quotes doubled before the value goes into
                    // the SQL literal. For example, R*1' becomes R1'' and is matched with LIKE
                    // 'R1''%'.
                    searchValue = searchValue.Replace("*", "").Replace("'", "''");
                }
                // SQL Server gets bracketed identifiers and other databases get double-quoted
                // ones. The trailing % makes a prefix match, so an empty box lists all records.
                // The inner joins leave out records with no matching resource or cost category.
                if (ConnectionHolder.DbType == DatabaseType.MsSql2005)
                {
                    return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", searchValue);
                }
                else
                {
                    return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", searchValue);

                }
            }
            // A null form or a different form type gives an empty query.
            return "";
        }


    }
}
