/*
 * Handles the UI events of the resource costing form, accepting only events whose form type is
 * "DORBEFEN_RscCost". Most handlers follow one pattern: create an IResourceCosting through
 * UdoFactoryClass, fill it with LoadFromForm, change a field if needed, then write it back with
 * LoadToForm. Link buttons open the master data form of the referenced resource or cost category.
 * In find mode the resource choose-from-list is replaced by a data selector fed by GetSqlQuery,
 * and OnDataSelectionAfter then opens the picked record and sets whether the costs matrix can be
 * edited.
 */
using System;
using System.Collections.Generic;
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
using SAPbouiCOM;
using DataSelectorHolder = CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Sets up resize info from the form XML, then lists the item UIDs whose changed value
        /// makes OnValidateAfter refresh the whole form.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link branches load the form's current values into a new bean, so the code they
            // open is the one shown on screen, including unsaved edits.
            if (itemEvent.ItemUID == "RscCodLnk")
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting);
                    (document as UIUDOBean).LoadFromForm(form);
                    // The default link action is cancelled before the empty check, so a link with
                    // no code cancels the default action and opens nothing.
                    SetBubbleEvent(false);
                    if ( !string.IsNullOrEmpty ( document.DS_ResourceTableCode ) )
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", document.DS_ResourceTableCode, ObjectTypes.otResource);
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            else if (itemEvent.ItemUID == "CstCatLnk")
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting);
                    (document as UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(document.DS_CostCategoryTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", document.DS_CostCategoryTableCode, ObjectTypes.otCostCategory);
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown: while it is positive, each
                // matrix load event is cancelled and the value drops by one. For example, a value
                // of 2 cancels the next two loads and leaves 0. A value that is not numeric
                // throws, the exception is ignored, and the load goes ahead.
                int i = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (i > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                }
            }
            catch (System.Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // The "-1" UID is accepted along with the header resource list.
                if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode" || CFL_Event.ChooseFromListUID == "-1")
                {
                    var form = itemEvent.CurrentForm;

                    // Only find mode swaps in the data selector; in other modes the standard
                    // choose-from-list runs unchanged.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        DataSelectorForm.FormUid = FormUID;
                        // The selector's data is the SQL text from GetSqlQuery, filtered by
                        // whatever is typed in the resource code box.
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[]
                        {
                            false
                        };
                        // The captions follow the order of the five columns selected by
                        // GetSqlQuery: costing code, resource code and name, cost category code
                        // and name.
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                        };

                        // The selector form is opened before the standard list is cancelled. The
                        // chosen row comes back through OnDataSelectionAfter.
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Refreshes only when one of the two controls listed in the constructor actually
            // changed value.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
                try
                {
                    #region Form refresh
                    // Freezing stops the form redrawing during the round trip, which writes back
                    // everything the bean read from the form. The finally block unfreezes the form
                    // even when loading fails.
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                    #endregion
                }
                catch (System.Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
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
        /// Keeps the frame rectangle 12 units wider and taller than the costs matrix. For example,
        /// a 400 by 200 matrix gives a 412 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            Items formItems = form.Items;
            var rectangle = formItems.Item("Rectangle");
            var matrix = formItems.Item("RctCstMtx");
            try
            {
                rectangle.Width = matrix.Width + 12;
                rectangle.Height = matrix.Height + 12;
            }
            finally
            {
                // The COM references are released in finally, so they are also freed when setting
                // a size throws.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(rectangle);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;

                // Only the first selected row (index 0) is read. An empty selection leaves the
                // form untouched.
                if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting);
                        (document as UIUDOBean).LoadFromForm(form);
                        IResourceCosting resourceCosting = document;
                        // The bean is loaded from the form first, so the other fields keep their
                        // on-screen values when the new resource code is written back.
                        resourceCosting.U_RscCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                        (document as UIUDOBean).LoadToForm(form);
                        // The resource list marks the form as updated in every mode except add
                        // mode, so a form in find mode is switched to update mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (CFL_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting);
                        (document as UIUDOBean).LoadFromForm(form);
                        IResourceCosting resourceCosting = document;
                        resourceCosting.U_CostCategoryCode = CFL_Event.SelectedObjects.GetValue("U_CostCode", 0);
                        (document as UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, the cost category branch also leaves find
                        // mode unchanged.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the resource name shown on the form whenever the form status changes. Any
                // error, such as a missing data source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch { }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only while a selector owner UID is held and the target form is a resource
                // costing form; otherwise the selection is ignored.
                if (!string.IsNullOrEmpty(global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) &&
                    ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Uses the entry with the lowest key in the sorted list, and only when
                        // that row has at least one field.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            var code = (string)data[data.Keys[0]]["Code"];
                            if (!string.IsNullOrEmpty(code))
                            {
                                // Opens the chosen costing record in the existing form before the
                                // matrix settings are applied, so the settings apply to the loaded
                                // record.
                                FormOpener.OpenMasterDataForm(form, code, ObjectTypes.otResourceCosting);
                                var RctCstMtx = form.Items.Item("RctCstMtx");

                                // Cost category "000" locks the costs matrix (mode argument -1)
                                // unless ResourceCostingGuiTools reports editing enabled. Every
                                // other category, or "000" with editing enabled, makes it
                                // editable.
                                if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" &&
                                    !ResourceCostingGuiTools.IsEditingEnabled())
                                {
                                    RctCstMtx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                                        BoModeVisualBehavior.mvb_False);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                }
                                else
                                {
                                    RctCstMtx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                                        BoModeVisualBehavior.mvb_True);
                                    ResourceCostingGuiTools.SetCostsMatrix(form, true);
                                }
                            }
                        }
                    }
                    catch (System.Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                        StatusBarTools.DisplayErrorMessage(exc.Message);
                    }
                    finally
                    {
                        // Unfreezing and disposing of the selector state run whether or not the
                        // record opened, so the next find starts with a new selector.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Routes to this handler only the events raised by resource costing forms.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it depends on
            // where the add-on is started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        private string GetSqlQuery(Form form)
        {
            // A null form or a form of another type yields an empty query string.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }
            var str = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            // Asterisks are removed and single quotes doubled before the text is placed inside the
            // quoted LIKE pattern. For example, "RES*" becomes LIKE 'RES%', and an empty box gives
            // LIKE '%', which matches every costing.
            if (!string.IsNullOrEmpty(str))
                str = str.Replace("*", "").Replace("'", "''");

            // Microsoft SQL Server uses bracket quoting and other database types use double
            // quotes; otherwise both queries are the same. The inner joins leave out costings
            // whose resource or cost category has no matching row.
            return
                ConnectionHolder.DbType == DatabaseType.MsSql
                    ? $"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{str}%'"
                    : $@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" WHERE RscCost.""U_RscCode"" LIKE '{str}%'";
        }
    }
}
