/*
 * Drives the resource costing form: each handler builds a blank IResourceCosting through the
 * factory, fills it from the form with LoadFromForm, reads or changes it, and where needed writes
 * it back with LoadToForm so the form shows the result. Link presses open the linked resource or
 * cost category record. In find mode the resource choose-from-list is replaced by a data selector
 * window, filled by a database-specific query. The row picked there comes back through
 * OnDataSelectionAfter, which opens that record and sets whether the costs matrix is editable. A
 * "Load" user data source counts matrix loads to cancel, and a resize handler keeps a frame around
 * the matrix.
 */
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
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Handles events only for the resource costing form type, which HandleEvent checks again;
    /// validatingControls names the items whose change triggers a form refresh.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout before anything else and registers the header resource code box
        /// and the costs matrix as the controls that OnValidateAfter refreshes on.
        /// </summary>
        public ResourceCostingEventHandler() : base()
        {
            this.InitializeFormResizeInfo();
            this.validatingControls = new List<string>();
            this.validatingControls.Add("RscCodTbx");
            this.validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The resource link opens the resource master data for the resource code the form
            // currently holds.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    // The blank document only serves as a container; LoadFromForm fills it from
                    // the form, so the link follows what is shown, not what is stored.
                    IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_ResourceCosting) as IResourceCosting;
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    // Bubbling is cancelled before the empty check, so an empty resource code
                    // swallows the press without opening anything.
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, API.Core.ObjectTypes.OT_Resource);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    // Same pattern as the resource link, but it opens the cost category record for
                    // the form's cost category code.
                    Form form = itemEvent.CurrentForm;
                    IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_ResourceCosting) as IResourceCosting;
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(resourceCosting.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting.DS_CostCategoryTableCode, API.Core.ObjectTypes.OT_CostCategory);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown of matrix loads to cancel: a value of
        /// "2" cancels this load and stores "1", the next load is cancelled and stores "0", and
        /// later loads proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // A value that does not convert to a number throws, the exception is ignored and
                // the load goes ahead.
                int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode" || CFL_Event.ChooseFromListUID == "-1")
                {
                    Form form = itemEvent.CurrentForm;
                    // Outside find mode the standard list opens unchanged; only a search is
                    // redirected to the data selector.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The selector's settings are static and are read when the DataSelector
                        // form loads below, so they must all be set before that call.
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting"));
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // The captions follow the column order of GetSqlQuery: code, resource
                        // code, resource name, cost category code and cost category name.
                        DataSelectorForm.GridCaptions = new string[] { (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn")),
                                                                       (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn")),
                                                                       (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn")),
                                                                       (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn")),
                                                                       (Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn"))
                        };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancelling here keeps the standard choose-from-list window from opening
                        // alongside the selector.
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
            Form form = itemEvent.CurrentForm;
            // Refreshes only when a listed control actually changed, so tabbing through a field
            // costs nothing.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {

                IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_ResourceCosting) as IResourceCosting;
                try
                {
                    // The round trip from form to document and back redraws every field the
                    // document derives. Freezing hides the intermediate repaints, and the finally
                    // block unfreezes even after an error.
                    form.Freeze(true);
                    (resourceCosting as UIUDOBean).LoadFromForm(form);
                    (resourceCosting as UIUDOBean).LoadToForm(form);
                }
                catch (Exception xe)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", xe.Message);
                    ExceptionHandler.RegisterError(xe.Message, true, xe);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the frame rectangle 12 units larger than the matrix in each direction, for example
        /// a 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("Rectangle");
            SAPbouiCOM.Item item2 = items.Item("RctCstMtx");
            try
            {
                item.Width = item2.Width + 12;
                item.Height = item2.Height + 12;
            }
            finally
            {
                // COM wrappers are released innermost first, including the form, whether or not
                // the resize succeeded.
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // An empty or cancelled selection leaves the form untouched.
                if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_ResourceCosting) as IResourceCosting;
                        (resourceCosting as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used. Setting the code on the document
                        // and writing it back lets the document fill in whatever depends on the
                        // resource.
                        resourceCosting.U_RscCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                        (resourceCosting as UIUDOBean).LoadToForm(form);

                        // An existing record is switched to update mode so the change can be
                        // saved; a new record stays in add mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (CFL_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_ResourceCosting) as IResourceCosting;
                        (resourceCosting as UIUDOBean).LoadFromForm(form);
                        resourceCosting.U_CostCategoryCode = CFL_Event.SelectedObjects.GetValue("U_CostCode", 0);
                        (resourceCosting as UIUDOBean).LoadToForm(form);

                        // This branch also leaves find mode alone, so choosing a cost category
                        // while searching does not turn the search into an update.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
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
                // Clears the resource name user data source whenever the form's mode changes; any
                // failure, such as a missing data source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty;
            }
            catch { }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only while a selection is pending and only for a resource costing form, so
            // selections made for other forms pass through.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    Form prForm = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        prForm.Freeze(true);
                        // SortedList keys are ordered, so Keys[0] is the row with the lowest key;
                        // the "Code" column of that row identifies the record to open.
                        if (data.Count > 0)
                            if (data[data.Keys[0]].Count > 0)
                            {
                                string code = (string)data[data.Keys[0]]["Code"];
                                if (!String.IsNullOrEmpty(code))
                                {
                                    FormOpener.OpenMasterDataForm(prForm, code, API.Core.ObjectTypes.OT_ResourceCosting);
                                    var item = prForm.Items.Item("RctCstMtx");
                                    // The matrix is locked when the chosen row's cost category is
                                    // "000" and IsEditingEnabled returns false; in every other
                                    // case it is made editable.
                                    if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                                    {
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                                        ResourceCostingGuiTools.SetCostsMatrix(prForm, false);
                                    }
                                    else
                                    {
                                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                                        ResourceCostingGuiTools.SetCostsMatrix(prForm, true);
                                    }
                                }
                            }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                        StatusBarTools.DisplayErrorMessage(e.Message);
                    }
                    finally
                    {
                        // Unfreezes the form and disposes of the selector state in every outcome,
                        // so the next selection starts empty.
                        prForm.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }

        }

        /// <summary>
        /// Claims only item events from the resource costing form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_RscCost");
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is relative to the process's current directory, so it depends
            // on where the add-on is started.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Returns an empty string for a missing form or any other form type; otherwise a prefix
        /// search on resource code joined to resource and cost category names.
        /// </summary>
        private string GetSqlQuery(Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";

            // Asterisks are stripped and single quotes doubled before the text goes into the LIKE
            // pattern; "R*1" becomes LIKE 'R1%', and an empty box gives LIKE '%', which matches
            // every row.
            string text = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;

            if (!String.IsNullOrEmpty(text))
                text = text.Replace("*", "").Replace("'", "''");

            // SQL Server takes bracketed identifiers; the other branch quotes identifiers with
            // double quotes. Both use inner joins, so a costing row without a matching resource or
            // cost category is not listed.
            if (ConnectionHolder.DbType == DatabaseType.SqlServer)
            {
                return String.Format("SELECT RscCost.[Code], RscCost.[U_RscCode], Rsc.[U_RscName], RscCost.[U_CostCategoryCode], CostCat.[U_CostName] " +
                                     "FROM [@DORBEFEN_ORCT] [RscCost] " +
                                     "INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.[U_RscCode] = Rsc.[U_RscCode] " +
                                     "INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.[U_CostCategoryCode] = CostCat.[U_CostCode] " +
                                     "WHERE RscCost.[U_RscCode] LIKE '{0}%'", text);
            }
            else
            {
                return String.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" " +
                                      "FROM \"@DORBEFEN_ORCT\" RscCost " +
                                      "INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" " +
                                      "INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" " +
                                      "WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", text);
            }
        }
    }
}
