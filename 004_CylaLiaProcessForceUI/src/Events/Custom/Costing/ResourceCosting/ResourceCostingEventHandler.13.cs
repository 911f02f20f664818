/*
 * Handles SAP Business One UI events for forms whose type is "DORBEFEN_RscCost", since HandleEvent
 * accepts no other form type. Link buttons open the linked resource or cost category master data.
 * Choose-from-list picks and validated edits go through a ResourceCosting UDO bean that is read
 * from the form, changed if needed, and written back. In find mode the header choose-from-list is
 * replaced by a DataSelector form filled by a resource-code prefix query, and OnDataSelectionAfter
 * opens the chosen record and sets whether the costs matrix can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Helpers;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Item UIDs whose changed value makes OnValidateAfter refresh the form through the UDO
        /// bean; a validate on any other item is ignored.
        /// </summary>
        private List<string> validatingControls;

        public ResourceCostingEventHandler()
        {
            // Resize info is loaded from the form XML before the validating list is filled, so
            // each new handler reads that file once.
            InitializeFormResizeInfo();
            validatingControls = new List<string>();
            validatingControls.Add("RscCodTbx");
            validatingControls.Add("RctCstMtx");
        }

        /// <summary>
        /// Both link buttons read the code from a UDO bean loaded from the form. The bubble event
        /// is cancelled before the code is checked, so with an empty code the default link action
        /// is still blocked and no form opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource, false);
                    } 
                }
                catch (System.Exception ex)
                {

                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
                }
                return;
            }
            if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCosting udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(udo.DS_CostCategoryTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", udo.DS_CostCategoryTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.CostCategory, false);
                    }
                }
                catch (System.Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
                }
                return;
            }
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to block. With a value
        /// of 2, the next two loads are cancelled (2 to 1, then 1 to 0) and the third goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Only the header resource list (or UID "-1") in find mode is taken over; in other modes
        /// the standard choose-from-list runs.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode" || cfl.ChooseFromListUID == "-1")
                {
                    var form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        // The DataSelectorForm properties are static and must all be set before
                        // Dispatch loads the selector, which reads them.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[] { false };
                        // The five captions follow the order of the five columns selected by
                        // GetSqlQuery: code, resource code and name, cost category code and name.
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                                                      Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"),
                                                                      Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"),
                                                                      Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"),
                                                                      Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancelling the event stops the standard choose-from-list window from
                        // opening on top of the selector.
                        SetBubbleEvent(false);
                    }
                }

            }
            catch (System.Exception ex)
            {

                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Only a real change on a listed control triggers the refresh, which keeps plain
            // tabbing through fields from reloading the form.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting) as IResourceCosting;
                try
                {
                    // The form is frozen during the read-then-write round trip so it is not
                    // redrawn part-way; finally unfreezes it even when loading fails.
                    form.Freeze(true);
                    (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // On failure the error is shown on the status bar and also registered, so the
                    // user may see it twice.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Keeps the frame rectangle 12 pixels larger than the costs matrix in each direction. For
        /// example, a 500 by 200 matrix gives a 512 by 212 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var rectangle = items.Item("Rectangle");
            var matrix = items.Item("RctCstMtx");
            try
            {
                rectangle.Width = matrix.Width + 12;
                rectangle.Height = matrix.Height + 12;
            }
            finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectangle); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            try
            {
                // Only the first selected row (index 0) is used, even when more than one row was
                // picked.
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting);
                        (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The list returns the resource under "U_RscCode". The bean is changed
                        // after loading from the form and then written back, so the other form
                        // values come from the bean.
                        resourceCosting.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Add mode stays as it is; any other mode, find included, becomes update
                        // so that the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting);
                        (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The cost category list names its column "U_CostCode", which is mapped
                        // onto the bean's U_CostCategoryCode.
                        resourceCosting.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                        (resourceCosting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, find mode is also left unchanged here.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (System.Exception ex)
            {

                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
            }
        }

        /// <summary>
        /// Clears the resource name user data source whenever the form status changes; any failure,
        /// such as the source not existing, is ignored.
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
        /// Runs only while a selector is registered in DataSelectorHolder and the target form is a
        /// resource costing form, so selections meant for other forms pass through.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // The row with the lowest key in the sorted list is taken as the chosen one,
                    // and it must hold at least one value.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        var code = (string)data[data.Keys[0]]["Code"];
                        if (!string.IsNullOrEmpty(code))
                        {
                            // The chosen record is opened into the current form instead of a new
                            // window.
                            FormOpener.OpenMasterDataForm(form, code, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCosting);

                            var matrix = form.Items.Item("RctCstMtx");

                            // Cost category "000" makes the costs matrix read-only unless editing
                            // is enabled; any other category, or enabled editing, makes it
                            // editable.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                // A form-mode mask of -1 applies the editable behaviour to every
                                // form mode.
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
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The form is unfrozen and both selector objects are disposed even after an
                    // error.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Limits this handler to the resource costing form type named in the class attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process's current working directory, so it depends on
            // where the application was started from.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        /// <summary>
        /// Builds the selector query from the resource code text box. It returns an empty string
        /// when the form is null or not a resource costing form.
        /// </summary>
        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";

            string whereClause = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
            if (!string.IsNullOrEmpty(whereClause))
            {
                // Asterisks are removed and single quotes doubled before the text goes into the
                // LIKE literal. For example, "R*O'K" becomes "RO''K" and gives LIKE 'RO''K%'.
                whereClause = whereClause.Replace("*", string.Empty).Replace("'", "''");
            }

            // The two queries are the same except for identifier quoting: square brackets for
            // MSSQL and double quotes for the other database type. An empty box gives LIKE '%',
            // which lists every record. The inner joins leave out costing rows with no matching
            // resource or cost category.
            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.dt_MSSQL)
            {
                return string.Format(@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", whereClause);
            }
            else
            {
                return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", whereClause);
            }
        }
    }
}
