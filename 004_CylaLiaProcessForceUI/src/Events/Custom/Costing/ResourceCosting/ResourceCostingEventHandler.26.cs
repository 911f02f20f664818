/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_RscCost", which hold resource
 * costing records. Most handlers follow the same round trip: build a resource costing document
 * with UdoFactoryClass, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm. In find mode the choose-from-list is replaced by a data selector. The selector is
 * filled with the query from GetSqlQuery, and its result comes back through OnDataSelectionAfter,
 * which opens the chosen record and sets whether the costs matrix is editable.
 * SetBubbleEvent(false) cancels the platform's own handling wherever a handler takes over an
 * action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Validations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;           
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Field initializers run before this body, so formresizer's null initializer cannot
        /// overwrite the value set here.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();
            // Only these two items trigger the refresh in OnValidateAfter: the resource code text
            // box and the costs matrix.
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Link arrow next to the resource code, handled before the platform follows the
                // link itself.
                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        var oForm = itemEvent.CurrentForm;
                        // The document is filled from the form, so the link follows the code
                        // currently shown rather than a saved value.
                        IResourceCosting udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                        udoObject.LoadFromForm(oForm);
                        // The default link action is cancelled even when the code is empty, so in
                        // that case clicking the arrow opens nothing.
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(udoObject.DS_ResourceTableCode))
                        {
                            // Resources are opened in the work center master data form.
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", udoObject.DS_ResourceTableCode, ObjectTypes.WorkCenters);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are registered and not rethrown, so a failed link only reports
                        // and leaves the form as it was.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
                // Same pattern for the cost category link, opening the cost category master data
                // form.
                if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        var oForm = itemEvent.CurrentForm;
                        IResourceCosting udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                        udoObject.LoadFromForm(oForm);
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(udoObject.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", udoObject.DS_CostCategoryTableCode, ObjectTypes.CostCategories);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }

            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack trace, so the outer try only
                // passes exceptions on.
                throw;
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;

                try
                {
                    // "Load" works as a countdown of matrix loads to cancel; a missing or
                    // non-numeric value throws, is swallowed below, and the load then proceeds
                    // normally.
                    var load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    // Example: with "2" stored, the first load is cancelled and "1" is stored, the
                    // second is cancelled and "0" is stored, and the third goes ahead.
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var cfl = itemEvent.CFL_Event;
                    // The selector only replaces the standard list in find mode; in other modes
                    // the normal choose-from-list opens.
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode" || cfl.ChooseFromListUID == "-1")
                    {
                        var oForm = itemEvent.CurrentForm;
                        if (oForm.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // DataTable receives the SQL text, which is filtered by what has been
                            // typed into the resource code box so far.
                            DataSelectorForm.DataTable = GetSqlQuery(oForm);
                            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                        "DORBEFEN_ResourceCosting_ListOfResourceCosting");
                            DataSelectorForm.GridVisibles = new bool[] { false };
                            DataSelectorForm.GridCaptions = new string[] {
                                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                                "DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                                "DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                                "DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                                "DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                                "DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn"),
                                        };
                            // The selector runs separately from this handler; its choice comes
                            // back through OnDataSelectionAfter.
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            // Cancelling here stops the standard choose-from-list window from also
                            // opening.
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Item UIDs whose changed value triggers a full document round trip; filled in the
        /// constructor.
        /// </summary>
        List<string> validatingControls;

        [Log]
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                // ItemChanged skips validations where the user left the item without editing it,
                // so a simple tab does not cause a refresh.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {

                    var udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    
                    try
                    {
                        // Freezing prevents a repaint for every field rewritten; the finally block
                        // unfreezes even after an error so the form does not stay frozen.
                        oForm.Freeze(true);
                        // Reading into the document and writing straight back refreshes all bound
                        // fields from the document's own values after the change.
                        udoObject.LoadFromForm(oForm);
                        udoObject.LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                    
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Each COM object taken here is released in the finally block, innermost first, so
                // no reference is kept across resize events.
                var sourceForm = itemEvent.CurrentForm;
                var items = sourceForm.Items;
                var itemFrame = items.Item("Rectangle");
                var itemMatrix = items.Item("RctCstMtx");
                try
                {
                    // The frame stays 12 units larger than the matrix each way; a 500 by 200
                    // matrix gets a 512 by 212 frame.
                    itemFrame.Width = itemMatrix.Width + 12;
                    itemFrame.Height = itemMatrix.Height + 12;
                }
                finally
                {
                    Memory.ReleaseComObject(itemMatrix);
                    Memory.ReleaseComObject(itemFrame);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(sourceForm);
                }                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var cfl = itemEvent.CFL_Event;
                    // A cancelled list returns no rows, and the form is left untouched.
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                        {
                            var oForm = itemEvent.CurrentForm;
                            IResourceCosting udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                            udoObject.LoadFromForm(oForm);
                            // Only the first selected row is used, even if several were chosen.
                            udoObject.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                            udoObject.LoadToForm(oForm);

                            // In find mode this branch also moves the form to update mode, while
                            // the cost category branch below leaves find mode alone.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                        {
                            var oForm = itemEvent.CurrentForm;
                            IResourceCosting udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting);
                            udoObject.LoadFromForm(oForm);
                            udoObject.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                            udoObject.LoadToForm(oForm);

                            // Add mode keeps the form in add mode; any other mode apart from find
                            // is marked as changed so the user can save.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE && oForm.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Clears the resource name whenever the form status changes; a missing
                    // "ORCTRscNm" source is silently ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch
                { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only while a data selector has a target form recorded and the event belongs
                // to a resource costing form.
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid)) if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);
                            // Rows are keyed by index in a sorted list, so Keys[0] is the lowest
                            // key, the first row; both checks avoid indexing an empty result.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // A missing "Code" column throws, and the catch below registers
                                // the error and shows it on the status bar.
                                var code = (string)data[data.Keys[0]]["Code"];
                                if (!String.IsNullOrEmpty(code))
                                {
                                    // The chosen record is opened into the form that started the
                                    // search, not into a new window.
                                    FormOpener.OpenMasterDataForm(form, code, ObjectTypes.ResourceCosting);

                                    var matrixItm = form.Items.Item("RctCstMtx");

                                    // The matrix is locked only when the cost category is "000"
                                    // and editing is not enabled; every other case makes it
                                    // editable.
                                    if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000"
                                        && !ResourceCostingGuiTools.IsEditingEnabled())
                                    {
                                        matrixItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                                            -1,
                                            BoModeVisualBehavior.mvb_False);
                                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                                    }
                                    else
                                    {
                                        matrixItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                                            -1,
                                            BoModeVisualBehavior.mvb_True);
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
                            // The selector and its holder are disposed even after an error, so the
                            // next find starts with no selector state left over.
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
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Routes only events from resource costing forms to this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (Exception e)
            {
                throw;
            }
        }
        [Log]
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process working directory, so it depends on
                // where the application was started.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the selector query returning code, resource code and name, and cost category code
        /// and name for every resource costing record whose resource code starts with the text box
        /// value.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // A null form or a form of another type yields an empty query string.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";
            string code = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!String.IsNullOrEmpty(code))
                code = code.Replace("*", "").Replace("'", "''");
            // An empty box leaves the pattern as '%', which matches all records that join to a
            // resource and a cost category.
            if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL)
                return String.Format(
@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", code);
            else
                return String.Format(
@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" WHERE RscCost.""U_RscCode"" LIKE '{0}%'", code);
        }

        /// <summary>
        /// Set by InitializeFormResizeInfo, which the constructor calls.
        /// </summary>
        FormResizeInfo formresizer = null;
    }
}
