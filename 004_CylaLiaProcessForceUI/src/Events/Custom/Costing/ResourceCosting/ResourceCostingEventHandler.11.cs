/*
 * Handles user-interface events for the resource costing form, a form whose header holds a
 * resource code and a cost category code and whose matrix holds costs. Most handlers follow one
 * pattern: create an empty resource costing document through UdoFactoryClass, fill it from the
 * form with LoadFromForm, change or check a field, then write it back with LoadToForm. In find
 * mode, the resource choose-from-list is replaced by a shared data selector form that is fed a SQL
 * string from GetSqlQuery. The data selector later calls OnDataSelectionAfter, which opens the
 * chosen record and sets whether the cost matrix can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Controllers;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Acts only on forms whose TypeEx is DORBEFEN_RscCost, which is what HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// Builds the resize layout first, then lists the item UIDs whose changes OnValidateAfter
        /// answers with a form refresh.
        /// </summary>
        public ResourceCostingEventHandler()
        {
            InitializeFormResizeInfo();

            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");

        }

        /// <summary>
        /// Handles the two link buttons in the header: the resource link and the cost category
        /// link.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                if (itemEvent.ItemUID == "RscCodLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting rscCostUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as
                                    IResourceCosting;
                        (rscCostUdo as UIUDOBean).LoadFromForm(form);
                        // The default link action is cancelled before the code is checked, so an
                        // empty code opens nothing at all.
                        SetBubbleEvent(false);
                        // The code is read from the document built from the form, not from the
                        // control, so a value typed but not yet validated still counts.
                        if (!string.IsNullOrEmpty(rscCostUdo.DS_ResourceTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", rscCostUdo.DS_ResourceTableCode, ObjectTypes.Resource, false);
                        }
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
                        var form = itemEvent.CurrentForm;
                        IResourceCosting rscCostUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as
                                    IResourceCosting;
                        (rscCostUdo as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(rscCostUdo.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", rscCostUdo.DS_CostCategoryTableCode, ObjectTypes.CostCategory);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets the form skip a set number of matrix loads. The Load user data source holds that
        /// count, and each skipped load lowers it by one. For example, a value of 2 cancels the
        /// next two loads and leaves 0, after which loads go ahead. A missing or non-numeric value
        /// is ignored and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int count;
                try
                {
                    count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (count > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// In find mode, swaps the standard resource choose-from-list for the data selector form.
        /// The UID "-1" is accepted alongside CFL_Hdr_RscCode.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                try
                {
                    IChooseFromListEvent oCFLEvento = itemEvent.CFL_Event as IChooseFromListEvent;

                    if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode" || oCFLEvento.ChooseFromListUID == "-1")
                    {
                        var form = itemEvent.CurrentForm;
                        if (form.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // DataTable is given the SQL text itself. The query is built from
                            // whatever is in the resource code box at this moment.
                            DataSelectorForm.DataTable = this.GetSqlQuery(form);
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");

                            DataSelectorForm.GridVisibles = new bool[] { false };
                            // The five captions match, in order, the five columns selected by
                            // GetSqlQuery: code, resource code, resource name, cost category code
                            // and cost category name.
                            DataSelectorForm.GridCaptions = new string[]{
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                        };
                            FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            // Cancels the standard choose-from-list so only the data selector is
                            // shown.
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a listed control changes, reloads the form by reading the document from the form
        /// and writing it back. This lets the document fill in dependent values.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCosting rscCostUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as
                        IResourceCosting;

                    try
                    {
                        // Freezing stops the form from redrawing during the round trip. The
                        // finally block unfreezes it even if loading fails, so the form is not
                        // left frozen.
                        form.Freeze(true);
                        (rscCostUdo as UIUDOBean).LoadFromForm(form);
                        (rscCostUdo as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Keeps the frame sized to the matrix, 12 units larger in each direction. For example, a
        /// matrix of 400 by 200 gives a rectangle of 412 by 212.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item rectangle = items.Item("Rectangle");
                try
                {
                    SAPbouiCOM.Item matrix = items.Item("RctCstMtx");
                    try
                    {
                        rectangle.Width = matrix.Width + 12;
                        rectangle.Height = matrix.Height + 12;
                    }
                    finally
                    {
                        // COM references are released in finally blocks, innermost first, so they
                        // are freed even if setting a size throws.
                        Memory.ReleaseComObject(matrix);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rectangle);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Copies the first selected row of a header choose-from-list into the document, then
        /// pushes it back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                try
                {
                    IChooseFromListEvent oCFLEvento = itemEvent.CFL_Event as IChooseFromListEvent;

                    if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                    {
                        if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_RscCode")
                        {
                            var form = itemEvent.CurrentForm;
                            IResourceCosting rscCostUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as
                                    IResourceCosting;
                            (rscCostUdo as UIUDOBean).LoadFromForm(form);

                            // Only row 0 is used, so if several rows are chosen, the rest are
                            // ignored.
                            rscCostUdo.U_RscCode = Convert.ToString(oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0));
                            (rscCostUdo as UIUDOBean).LoadToForm(form);

                            // For a resource pick, any mode other than add, find mode included, is
                            // switched to update mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (oCFLEvento.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                        {
                            var form = itemEvent.CurrentForm;
                            IResourceCosting rscCostUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as
                                    IResourceCosting;
                            (rscCostUdo as UIUDOBean).LoadFromForm(form);

                            rscCostUdo.U_CostCategoryCode = Convert.ToString(oCFLEvento.SelectedObjects.GetValue("U_CostCode", 0));
                            (rscCostUdo as UIUDOBean).LoadToForm(form);

                            // For a cost category pick, both add and find mode are kept as they
                            // are.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the resource name user data source when the form status changes. Any error, such
        /// as the data source not existing, is swallowed.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {

            try
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Called when a row is picked in the data selector. It acts only while a selector holder
        /// form UID is set and the target form is a resource costing form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // The SortedList is ordered by key, so Keys[0] is the row with the lowest key.
                    // A selection with no rows, or an empty first row, changes nothing.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        string code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Loads the chosen record into this same form rather than opening a
                            // new one.
                            FormOpener.OpenMasterDataForm(form, code, ObjectTypes.RscCost);
                            var matrix = form.Items.Item("RctCstMtx");
                            // A cost category of 000 locks the matrix, unless
                            // ResourceCostingGuiTools reports that editing is enabled. Every other
                            // category, or enabled editing, makes it editable. The -1 applies the
                            // setting to the whole matrix.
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
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Unfreezing and disposing of both selector objects happen whether or not the
                    // selection worked. This also clears the holder UID checked at the start of
                    // this method.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends this handler only item events from resource costing forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The form layout XML is found relative to the process's current directory, so it
            // depends on the directory the program starts in.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the lookup query for the data selector. It returns an empty string for a null
        /// form or for a form of another type.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
            {
                return "";
            }

            string resourceCode = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
            if (!string.IsNullOrEmpty(resourceCode))
            {
                // Asterisks are removed and single quotes are doubled so the value fits inside the
                // quoted LIKE text. For example, AB*'C becomes AB''C, giving LIKE 'AB''C%'.
                resourceCode = resourceCode.Replace("*", "").Replace("'", "''");
            }

            // Only the quoting differs between the two dialects. SQL Server uses bracketed names
            // here, and other databases use double-quoted names. Both match resource codes that
            // start with the entered text, and an empty box matches every record.
            if (ConnectionHolder.DbType == DatabaseType.MsSql)
            {
                return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", resourceCode);
            }

            // Because inner joins are used, costing records with no matching resource or no
            // matching cost category are not listed.
            return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", resourceCode);
        }
    }
}
