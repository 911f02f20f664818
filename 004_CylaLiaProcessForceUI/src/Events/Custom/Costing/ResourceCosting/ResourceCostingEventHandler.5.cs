/*
 * Handles the events of forms of type DORBEFEN_RscCost, which pair a resource code with a cost
 * category and hold a costs matrix. Most handlers create an IResourceCosting bean from the
 * factory, fill it from the form with LoadFromForm, change it where needed and write it back with
 * LoadToForm, so the form shows the bean's state. In find mode the resource code choose-from-list
 * is replaced by a data selector fed by GetSqlQuery. The row picked there comes back through
 * OnDataSelectionAfter, which opens that record and sets whether the costs matrix can be edited.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    using Core.Exceptions;
    using Core.UI.Attributes;
    using Core.UI.Events;
    using API.Documents.Costing.ResourceCosting;
    using Core.Translations;
    using Core.UI.Forms;
    using DI.Tools;
    using Forms.Custom.DataSelector;
    using UDO.Costing.ResourceCosting;
    using System;
    using System.Collections.Generic;
    using Core.UI.Tools;
    using UI.Forms;
    using Core.Utils;

    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout and lists the items whose changed values make OnValidateAfter
        /// refresh the whole form.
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
            // Both link buttons read the bean from the form to get the linked table code. The
            // default link action is cancelled before the code is checked, so an empty code
            // cancels it without opening anything.
            if (itemEvent.ItemUID == "RscCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting costing = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost);
                    (costing as API.Core.UIUDOBean).LoadFromForm(form);
                    this.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(costing.DS_ResourceTableCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", costing.DS_ResourceTableCode, API.Core.ObjectTypes.DORBEFEN_Ini_Rsc);
                    }
                }
                catch (Exception exc)
                {
                    // Errors are registered and not rethrown, so the event returns normally.
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }
            else if (itemEvent.ItemUID == "CstCatLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCosting costing = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost);
                    (costing as API.Core.UIUDOBean).LoadFromForm(form);
                    this.SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(costing.DS_CostCategoryTableCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", costing.DS_CostCategoryTableCode, API.Core.ObjectTypes.DORBEFEN_COT_CostCategory);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source counts matrix loads still to be skipped. For
                // example, "2" cancels this load and stores "1"; the next load is cancelled and
                // stores "0"; the third goes through. A value that cannot be parsed throws, the
                // empty catch swallows it, and the load proceeds.
                int loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (loads > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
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
                SAPbouiCOM.ChooseFromListEvent cfl = itemEvent.CFL_Event;

                // The "-1" list UID is handled the same way as the header resource code list.
                if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode" || cfl.ChooseFromListUID == "-1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // Only find mode is redirected to the data selector; in other modes the
                    // standard list runs.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        // The static selector settings are set here and read when the DataSelector
                        // form is loaded below, so they must be assigned before LoadForm.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = GetSqlQuery(form);
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
                        DataSelectorForm.GridVisibles = new bool[1] { false };
                        // Captions follow the query's column order: code, resource code, resource
                        // name, cost category code, cost category name.
                        DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
                                                                Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn")
                                                                , Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn")
                                                                , Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn")
                                                                , Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn")
                                                                    };

                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                        // Cancels the standard choose-from-list, since the data selector takes its
                        // place.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // Runs only when the value really changed in one of the items listed in the
            // constructor. The round trip through the bean refreshes all fields that depend on
            // that value.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCosting costing = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost) as IResourceCosting;

                try
                {
                    // Freezing keeps the form from redrawing during the round trip. The finally
                    // block unfreezes it even if loading fails.
                    form.Freeze(true);
                    (costing as API.Core.UIUDOBean).LoadFromForm(form);
                    (costing as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // The user sees a status bar message, and the error is also registered.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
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

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item RectangleRsrcCostItem = items.Item("Rectangle");
            SAPbouiCOM.Item RsrcCostItem = items.Item("RctCstMtx");

            try
            {
                // Keeps the frame 12 units larger than the matrix in each dimension. For example,
                // a 500 by 200 matrix gives a 512 by 212 frame.
                RectangleRsrcCostItem.Width = RsrcCostItem.Width + 12;
                RectangleRsrcCostItem.Height = RsrcCostItem.Height + 12;
            }
            finally
            {
                // The COM objects taken above, including the form, are released in finally,
                // whether or not the resize succeeds.
                Memory.ReleaseComObject(RsrcCostItem);
                Memory.ReleaseComObject(RectangleRsrcCostItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cfl = itemEvent.CFL_Event;

                // Acts only when at least one row was chosen, and reads from the first row, index
                // 0.
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count>0)
                {
                    if (cfl.ChooseFromListUID == "CFL_Hdr_RscCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IResourceCosting costing = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost);
                        (costing as API.Core.UIUDOBean).LoadFromForm(form);
                        // Only the resource code is taken from the chosen row. LoadToForm then
                        // refreshes the rest of the form from the bean.
                        costing.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        (costing as API.Core.UIUDOBean).LoadToForm(form);
                        // Marks the form as changed so the new code can be saved, except in add
                        // mode, which already saves new data.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cfl.ChooseFromListUID == "CFL_Hdr_CostCatCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IResourceCosting costing = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost);
                        (costing as API.Core.UIUDOBean).LoadFromForm(form);
                        // The list's U_CostCode column fills the bean's U_CostCategoryCode.
                        costing.U_CostCategoryCode = cfl.SelectedObjects.GetValue("U_CostCode", 0);
                        (costing as API.Core.UIUDOBean).LoadToForm(form);
                        // Unlike the resource branch, find mode is also left unchanged, so a cost
                        // category picked as a search value does not turn the search into an
                        // update.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Clears the ORCTRscNm user data source whenever the form status changes; any failure is
        /// silently ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch
            {
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only while a data selection is pending and the target form is a resource
            // costing form.
            if (!string.IsNullOrEmpty(Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid)
                && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
            {
                SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);

                    // The data is keyed by an int, and only the first entry is used; its "Code"
                    // value identifies the record to open.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        string formUID = (string)data[data.Keys[0]]["Code"];

                        if (!string.IsNullOrEmpty(formUID))
                        {

                            // Opens the chosen record in the existing form instead of a new
                            // window.
                            API.UI.FormOpener.OpenMasterDataForm(form, formUID, API.Core.ObjectTypes.DORBEFEN_Tab_RsrcCost);
                            SAPbouiCOM.Item matrix = form.Items.Item("RctCstMtx");
                            // The matrix is locked when the cost category code is "000" and
                            // ResourceCostingGuiTools does not enable editing. In every other case
                            // it is made editable. SetCostsMatrix gets the matching flag, so the
                            // two calls always agree.
                            if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(form, false);
                            }
                            else
                            {
                                matrix.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(form, true);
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
                    form.Freeze(false);
                    // The selector and its holder are disposed in finally, so the pending
                    // selection is cleared even if opening the record fails.
                    DataSelectorForm.Dispose();
                    Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of type DORBEFEN_RscCost.
            bool returnResult = itemEvent.FormTypeEx == "DORBEFEN_RscCost";
            return returnResult;
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory, so it depends on
            // where the application is started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
        }

        private string GetSqlQuery(SAPbouiCOM.Form form)
        {
            // Returns an empty string for a null form or a form of another type.
            if (form == null || form.TypeEx != "DORBEFEN_RscCost")
                return "";

            String resCode = (form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
            if (!String.IsNullOrEmpty(resCode))
            {
                // Asterisks are removed and single quotes doubled, so the code can sit inside the
                // SQL literal. For example, R'1* becomes R''1, which the query matches as a prefix
                // through LIKE 'R''1%'.
                resCode = resCode.Replace("*", "").Replace("'", "''");
            }

            // The query is the same in both branches except for identifier quoting: brackets for
            // MSSQL, double quotes for other databases. Because of the inner joins, costing rows
            // without a matching resource or cost category are not listed.
            if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL)
            {
                return string.Format(@"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName 
                                    FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode
                                                                INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode
                                    WHERE RscCost.U_RscCode LIKE '{0}%'", resCode);
            }
            else {
                return string.Format(@"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" 
                                    FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode""
                                                                INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode""
                                    WHERE RscCost.""U_RscCode"" LIKE '{0}%'", resCode);
            }
        }
    }
}
