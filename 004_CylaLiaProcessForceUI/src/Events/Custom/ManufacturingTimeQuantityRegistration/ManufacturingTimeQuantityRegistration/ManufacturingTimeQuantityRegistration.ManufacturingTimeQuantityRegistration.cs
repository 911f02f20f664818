using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector.Creators;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Production_Planing.Manufacturing_Order.TimeQuantityRegistration;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    [EnableEvent("DORBEFEN_QtyReg")]
    public partial class ManufacturingTimeQuantityRegistrationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Claims an event only when its FormTypeEx equals "DORBEFEN_QtyReg" under C#'s ordinal,
        /// case-sensitive string comparison; the same id appears in the EnableEvent attribute on
        /// the class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QtyReg";
        }

        /// <summary>
        /// Runs before the platform handles a press on one of the three link buttons, opening the
        /// matching master-data form itself; for any item pressed, listed or not, it then refreshes
        /// the OK button caption.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                // The operation link reads the code held in the "OprCode" user data source,
                // converts it with GetOperationCode to the id the master-data form is opened on,
                // and opens form "DORBEFEN_14" with it.
                case "lnkOpr":
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var operationCodeDataSource = userDataSources.Item("OprCode");
                        try
                        {
                            var operationCode = operationCodeDataSource.Value;
                            // An empty code opens nothing, yet the bubble flag is still cleared
                            // below, so the press is cancelled either way.
                            if (!string.IsNullOrEmpty(operationCode))
                            {
                                var operationId = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationCode("", operationCode);
                                FormOpener.OpenMasterDataForm("DORBEFEN_14", operationId, ObjectTypes.COperationType, false);
                            }
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            // Released from the innermost object outwards: the single data source,
                            // then its collection, then the DataSources object it came from.
                            Memory.ReleaseComObject(operationCodeDataSource, userDataSources, dataSources);
                        }
                        break;
                    }

                // Same pattern for the resource link: the code in "RscCode" goes through
                // GetResourceCode and is opened in form "DORBEFEN_12", and the press is cancelled
                // even when the code is empty.
                case "lnkRsc":
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var operationCodeDataSource = userDataSources.Item("RscCode");
                        try
                        {
                            var operationCode = operationCodeDataSource.Value;
                            if (!string.IsNullOrEmpty(operationCode))
                            {
                                var operationId = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", operationCode);
                                FormOpener.OpenMasterDataForm("DORBEFEN_12", operationId, ObjectTypes.CResourceType, false);
                            }
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(operationCodeDataSource, userDataSources, dataSources);
                        }
                        break;
                    }
                // The employee link acts only when "EmpID" parses as a positive integer, e.g. "17"
                // opens employee 17 while "", "0" or "abc" fall through; unlike the other two
                // links, the bubble flag is cleared only when a form was opened, so otherwise the
                // event is left to bubble.
                case "lnkEmp":
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        try
                        {
                            int empId;
                            if (int.TryParse(userDataSources.Item("EmpID").Value, out empId) && empId > 0)
                            {
                                FormOpener.OpenEmployeeMasterData(empId);
                                SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSources, dataSources);
                        }
                        break;
                    }
            }
            // Runs after the switch for every pressed item on this form, not only the three links.
            ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Handles the link arrow in the quantity matrix's employee column; matrix rows are 1-based
        /// while the data table is 0-based, so matrix row 1 reads table index 0 of "EmpIDCol".
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "qtyMtx":
                    {
                        var row = itemEvent.Row;
                        var dataSources = itemEvent.CurrentForm.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("QtyTable");
                        try
                        {
                            var chosenValue = dataTable.GetValue("EmpIDCol", row - 1);
                            // Only a positive employee id opens the employee form and cancels the
                            // default link; a value of 0 or less leaves the event to bubble.
                            if (chosenValue > 0)
                            {
                                FormOpener.OpenEmployeeMasterData(chosenValue);
                                SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);
                        }


                        break;
                    }
            }
            // The base handler runs for every matrix link, whether or not it was handled here.
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// On each form status change raised through a menu event, the header user data sources are
        /// cleared first and the OK caption is recalculated afterwards.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
            ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
        }

        /// <summary>
        /// Handles presses after the platform has processed them: the order link, the OK button,
        /// and clicks in the reason-code column of the quantity matrix.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                // Rebuilds the registration document from the form only to read U_BaseEntry, which
                // holds the DocEntry of the chosen manufacturing order, and opens that order in
                // form "DORBEFEN_6"; an entry of 0 means no order is chosen and nothing opens.
                case "lnkOrder":
                    {
                        var frm = itemEvent.CurrentForm;

                        try
                        {
                            ITimeQuantityRegistration x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType);
                            x.LoadFromForm(frm);
                            if(x.U_BaseEntry > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_6",(x.U_BaseEntry).ToString(),ObjectTypes.CProcessOrderType);
                            }
                        }
                        catch(Exception ex)
                        {
                            // Any failure while loading or opening is reported through
                            // ExceptionHandler instead of escaping the event handler.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(frm);
                        }
                        break;
                    }
                // The OK button's meaning depends on form mode: in find mode it loads data, in add
                // mode it validates and saves, and in any other mode it closes the form; the form
                // stays frozen for the whole action.
                case "buttonOK":
                    {
                        var form = itemEvent.CurrentForm;
                        form.Freeze(true);
                        try
                        {
                            switch (form.Mode)
                            {

                                case BoFormMode.fm_FIND_MODE:
                                    {
                                        form.ActiveItem = "fakeTxt";
                                        // The current event is stored in a static field of the
                                        // tools class before LoadDataToForm runs; being static, it
                                        // holds whichever event set it last.
                                        ManufacturingTimeQuantityRegistrationTools.itemEvent = itemEvent;
                                        // LoadDataToForm's result picks the mode: true switches
                                        // the form to OK mode, false leaves it in find mode so the
                                        // criteria can be changed.
                                        form.Mode = ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE;
                                        ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                                        // RefreshFind is set in OnDataSelectionAfter when a
                                        // selection returned a single row; if this load left the
                                        // form in find mode, the flag is cleared first so the
                                        // programmatic click below cannot repeat endlessly, and
                                        // the button is pressed once more to run the find again.
                                        if (form.Mode == BoFormMode.fm_FIND_MODE && ManufacturingTimeQuantityRegistrationTools.RefreshFind)
                                        {
                                            ManufacturingTimeQuantityRegistrationTools.RefreshFind = false;
                                            // Click raises the button's press events again, so
                                            // this handler runs a second time, now with
                                            // RefreshFind false.
                                            form.Items.Item("buttonOK").Click();
                                        }
                                        SetBubbleEvent(false);
                                        break;
                                    }

                                // Nothing is saved unless ValidateValues passes; it shows its own
                                // status-bar message on failure, so this branch then just ends.
                                case BoFormMode.fm_ADD_MODE:
                                    if (ValidateValues(form))
                                    {
                                        try
                                        {
                                            // When some matrix lines have no reason, the user
                                            // confirms in a Yes/No box; MessageBox returns the
                                            // 1-based index of the pressed button, so only Yes (1)
                                            // continues, while No returns here with the form still
                                            // in add mode and unfrozen by the outer finally.
                                            if (ManufacturingTimeQuantityRegistrationTools.IsEmptyReasonsForSetLines(form))
                                            {
                                                if (ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QtyRegEmptyLines"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") != 1)
                                                    return;
                                            }
                                            // The form switches to OK mode only after SaveData
                                            // returns, so a failing save jumps to the catch below,
                                            // leaves the form in add mode and shows the error
                                            // message instead of the success message.
                                            ManufacturingTimeQuantityRegistrationTools.SaveData(form);
                                            form.Mode = BoFormMode.fm_OK_MODE;
                                            SetBubbleEvent(false);
                                            form.Refresh();
                                            ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);

                                            ConnectionHolder.Application.StatusBar.SetText(
                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OQTYAddSuccess"),
                                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionHandler.RegisterError(ex.Message, true, ex);

                                            ConnectionHolder.Application.StatusBar.SetText(
                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OQTYAddError"),
                                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        }
                                    }
                                    break;
                                // Every other mode, such as OK or update mode, closes the form on
                                // the OK press.
                                default:
                                    form.Close();
                                    break;
                            }
                        }
                        finally
                        {
                            // The empty catch discards any error from unfreezing, including the
                            // case where the default branch has already closed the form.
                            try
                            {
                                form.Freeze(false); 
                            }
                            catch 
                            {
                            }
                        }
                    }
                    break;
                case "qtyMtx":
                    {
                        // A press in the reason-code column points that column's choose-from-list
                        // at the rework or scrap reason list according to the row's reason type,
                        // so the list opened next matches the type chosen in that row.
                        if (itemEvent.ColUID == "rsnCCol")
                        {
                            var frm = itemEvent.CurrentForm;
                            var mtxItem = frm.Items.Item("qtyMtx");
                            var matrix = mtxItem.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item("rsnCCol");
                            var dataSources = frm.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("QtyTable");
                            try
                            {
                                frm.Freeze(true);
                                // The matrix is flushed first so the data table holds what is on
                                // screen, including a reason type not yet saved, before it is read
                                // at index Row - 1.
                                matrix.FlushToDataSource();
                                object reasonType = dataTable.GetValue("RsnTypeL", itemEvent.Row - 1);
                                if (reasonType != null)
                                {
                                    // "RW" selects the rework reason list and "SC" the scrap
                                    // reason list; any other value, or a non-string value that the
                                    // as cast turns into null, leaves the column's current list
                                    // unchanged.
                                    switch (reasonType as string)
                                    {
                                        case "RW":
                                            column.ChooseFromListUID = "CFL_ReworkReasonCode";
                                            column.ChooseFromListAlias = "Code";
                                            break;
                                        case "SC":
                                            column.ChooseFromListUID = "CFL_ScrapReasonCode";
                                            column.ChooseFromListAlias = "Code";
                                            break;
                                    }
                                }

                                // The total quantity is recalculated on every press in this
                                // column, whatever the reason type.
                                ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(frm);

                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable, dataTables, userDataSources, dataSources, 
                                    column, columns,
                                    matrix,
                                    mtxItem, mtxItem);
                                frm.Freeze(false);


                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// When a line's reason type changes in the combo column, the line's old reason code and
        /// name are cleared, so a code from one reason list cannot stay under the other type, and
        /// the reason-code column's list is switched to match.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "qtyMtx":
                    if (itemEvent.ColUID == "rsnTCol")
                    {
                        var frm = itemEvent.CurrentForm;
                        var mtxItem = frm.Items.Item("qtyMtx");
                        var matrix = mtxItem.Specific as Matrix;
                        var columns = matrix.Columns;
                        var column = columns.Item("rsnCCol");
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("QtyTable");
                        try
                        {
                            frm.Freeze(true);
                            matrix.FlushToDataSource();
                            object reasonType = dataTable.GetValue("RsnTypeL", itemEvent.Row - 1);
                            // Both clears go into the data table and LoadFromDataSourceEx(false)
                            // then pushes them back to the matrix; e.g. changing row 2 from "RW"
                            // to "SC" empties the code and name at table index 1 before the scrap
                            // list is attached.
                            dataTable.SetValue("RsnCodeL", itemEvent.Row - 1, "");
                            dataTable.SetValue("RsnNameL", itemEvent.Row - 1, "");
                            matrix.LoadFromDataSourceEx(false);
                            // Constant patterns on an object: a case matches only when reasonType
                            // is a string equal to "RW" or "SC"; anything else changes no list.
                            switch (reasonType)
                            {
                                case "RW":
                                    column.ChooseFromListUID = "CFL_ReworkReasonCode";
                                    column.ChooseFromListAlias = "Code";
                                    break;
                                case "SC":
                                    column.ChooseFromListUID = "CFL_ScrapReasonCode";
                                    column.ChooseFromListAlias = "Code";
                                    break;
                            }
                            ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(frm);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataTable, dataTables, userDataSources, dataSources, column, columns, matrix, mtxItem,mtxItem);
                            frm.Freeze(false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes one value into the "QtyTable" data table behind the quantity matrix: the matrix
        /// is flushed first so edits in other cells are kept, the value is set at 0-based index row
        /// - 1, and the matrix is reloaded to show it. Errors are reported through
        /// ExceptionHandler, not thrown, so the caller carries on.
        /// </summary>
        private static void MatrixTableSetValue(Form form, string column, int row, object value)
        {
            var mtxItem = form.Items.Item("qtyMtx");
            var matrix = mtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("QtyTable");
            try
            {
                form.Freeze(true);
                matrix.FlushToDataSource();
                dataTable.SetValue(column, row - 1, value);
                matrix.LoadFromDataSourceEx(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable, dataTables, userDataSources, dataSources, matrix,
                    mtxItem,mtxItem);
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Replaces the standard operation, resource and reason choose-from-lists with
        /// DataSelectorForm; each case cancels the standard list with SetBubbleEvent(false) whether
        /// or not the selector opened, and lists not named here are left to the platform.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL_Event = (ChooseFromListEvent)itemEvent.CFL_Event;
            switch (CFL_Event.ChooseFromListUID)
            {
                case "CFL_OperationCode":
                    {
                        var frm = itemEvent.CurrentForm;

                        // The order is read from the form; with no order (U_BaseEntry 0) the
                        // operation selector does not open.
                        ITimeQuantityRegistration x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType);
                        x.LoadFromForm(frm);
                        if (x.U_BaseEntry > 0 && OpenOperationCFL(frm, x.U_BaseEntry))
                        {
                            DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                        }
                        SetBubbleEvent(false);
                        break;
                    }
                case "CFL_ResourceCode":
                    {
                        var frm = itemEvent.CurrentForm;
                        ITimeQuantityRegistration x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType);
                        x.LoadFromForm(frm);
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        // OprLineNum holds the line number of the operation chosen earlier;
                        // OpenResourceCFL refuses to open when it is empty or "0", so a resource
                        // can only be picked after an operation.
                        var userDataSource = userDataSources.Item("OprLineNum");
                        try
                        {
                            if (x.U_BaseEntry > 0 && OpenResourceCFL(frm, x.U_BaseEntry, userDataSource.Value))
                            {
                                DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource, userDataSources, dataSources);
                        }

                        SetBubbleEvent(false);
                        break;
                    }
                case "CFL_ReworkReasonCode":
                case "CFL_ScrapReasonCode":
                    {
                        // The matrix row is kept in the handler's field before the selector opens;
                        // OnDataSelectionAfter later writes the chosen reason code and name into
                        // this kept row.
                        reasonScrapLineRowNumber = itemEvent.Row;
                        // The static selector settings are filled in before OpenForm, the same
                        // order used by the operation and resource cases.
                        OpenResonsDataSelectorForm(CFL_Event.ChooseFromListUID, FormUID);
                        DataSelectorForm.OpenForm(CFL_Event.ChooseFromListUID, itemEvent, true);
                        SetBubbleEvent(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the shared DataSelectorForm statics for a reason list: the query selects Code and
        /// Name from the rework or scrap reason table, the grid hides the Code column and shows
        /// Name, and only one row can be chosen. An unknown list id gets an empty query while the
        /// grid settings are still applied.
        /// </summary>
        private void OpenResonsDataSelectorForm(string chooseFromListUID, string frmUniqueID)
        {
            string dataTable;
            switch (chooseFromListUID)
            {
                case "CFL_ReworkReasonCode":
                    dataTable = "SELECT \"Code\", \"Name\" FROM \"@DORBEFEN_ORWRS\"";
                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ListOfReworkReasons");
                    break;
                case "CFL_ScrapReasonCode":
                    dataTable = "SELECT \"Code\", \"Name\" FROM \"@DORBEFEN_OSCRS\"";
                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ListOfScrapReasons");
                    break;
                default:
                    dataTable = String.Empty;
                    break;
            }
            DataSelectorForm.DataTable = dataTable;

            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frmUniqueID;
            DataSelectorForm.GridVisibles = new[] { false, true };
            DataSelectorForm.GridCaptions = new[] { "Code", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_NAME_FIELD") };
        }
        /// <summary>
        /// Receives the rows chosen in a selector or order lookup and, keyed by evargs.Type, writes
        /// them into the header data sources or the matrix; a null or empty selection returns at
        /// once, and only the first selected row is used in every case.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Values == null || evargs.Values.Count == 0)
                return;
            var frm = ConnectionHolder.Application.Forms.Item(FormUID);
            var items = frm.Items;
            var item = items.Item("qtyMtx");
            var mtx = item.Specific as Matrix;
            var dataSources = frm.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var morDataSource = userDataSources.Item("DocNum");
            var operationCodeDataSource = userDataSources.Item("OprCode");
            var resourceCodeDataSource = userDataSources.Item("RscCode");
            var rscLineNum = userDataSources.Item("RscLineNum");
            var oprLineNum = userDataSources.Item("OprLineNum");
            int morDocEntry = 0;
            try
            {
                frm.Freeze(true);
                switch (evargs.Type)
                {
                    case "CFL_OperationCode":
                        // The operation's code and line number are stored, the line number later
                        // filtering the resource selector; the resource is reset to "" with line
                        // "0" so no resource from the previous operation line is kept.
                        operationCodeDataSource.Value = evargs.Values.First().Value["U_OprCode"] as string;
                        oprLineNum.Value = ((int)evargs.Values.First().Value["U_LineNum"]).ToString();

                        resourceCodeDataSource.Value = "";
                        rscLineNum.Value = "0";
                        break;
                    case "CFL_ResourceCode":
                        {
                            // U_LineNum is cast straight from the result to int, so the query must
                            // return it as an integer; AddRow2Matrix then writes the new operation
                            // and resource into the last matrix line.
                            Int32 tempRscLine = (int)evargs.Values.First().Value["U_LineNum"];
                            string tempRscCode = evargs.Values.First().Value["U_RscCode"] as string;

                            resourceCodeDataSource.Value = tempRscCode;
                            rscLineNum.Value = tempRscLine.ToString();
                            AddRow2Matrix(frm);
                        }

                        break;
                    case "CFL_ReworkReasonCode":
                    case "CFL_ScrapReasonCode":
                        // The chosen reason is written into the row recorded when the list opened,
                        // then AddRow2Matrix runs, which appends a line when the last line now has
                        // a reason code, e.g. picking a reason on the last of 3 lines gives a 4th
                        // line.
                        string reasonCode = evargs.Values.First().Value["Code"] as string;
                        string reasonName = evargs.Values.First().Value["Name"] as string;

                        MatrixTableSetValue(frm, "RsnCodeL", reasonScrapLineRowNumber, reasonCode);
                        MatrixTableSetValue(frm, "RsnNameL", reasonScrapLineRowNumber, reasonName);

                        AddRow2Matrix(frm);
                        break;
                    case "ALL_MOR_CFL":
                        {
                            // The header shows DocNum, but the lookups below need DocEntry, so the
                            // number is translated back through @DORBEFEN_OMOR.
                            morDataSource.Value = evargs.Values.First().Value["DocNum"].ToString();

                            morDocEntry = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", morDataSource.Value);
                            // The operation is filled in only if the order has exactly one
                            // operation line, and the resource likewise only when exactly one
                            // matches; an operation code of "*" skips the resource lookup.
                            CheckOperationsForSelectedMOR(morDocEntry, operationCodeDataSource);

                            if (!String.IsNullOrEmpty(operationCodeDataSource.Value) && !operationCodeDataSource.Value.Equals("*", StringComparison.InvariantCultureIgnoreCase))
                            {
                                CheckResourcesForSelectedOperation(morDocEntry, operationCodeDataSource.Value, resourceCodeDataSource);
                            }

                            // With both codes known, a single-row selection defers the load by
                            // setting RefreshFind for the next OK press, while any other row count
                            // loads the registration data at once and sets OK or find mode from
                            // the result.
                            if (!string.IsNullOrEmpty(operationCodeDataSource.Value) && !string.IsNullOrEmpty(resourceCodeDataSource.Value))
                            {
                                if (evargs.rowsCount == 1)
                                {
                                    ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                                }
                                else
                                {
                                    frm.Mode = ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE;
                                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                                }
                                SetBubbleEvent(false);
                            }
                        }
                        break;
                    // Operation chosen in the order-based lookup: the order number is translated
                    // to DocEntry again and the resource filled when only one exists; the load
                    // logic then mirrors the order case but needs only a resource code to be
                    // present.
                    case "MOR_OPR_CFL":
                        operationCodeDataSource.Value = evargs.Values.First().Value["U_OprCode"].ToString();
                        // Looks up DocEntry in "@DORBEFEN_OMOR" where DocNum equals the order
                        // number held in the header's "DocNum" source.
                        morDocEntry = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", morDataSource.Value);
                        CheckResourcesForSelectedOperation(morDocEntry, operationCodeDataSource.Value, resourceCodeDataSource);
                        if (!String.IsNullOrEmpty(resourceCodeDataSource.Value))
                        {
                            if (evargs.rowsCount == 1)
                            {
                                ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                            }
                            else
                            {
                                frm.Mode = ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE;
                                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                            }
                            SetBubbleEvent(false);
                        }
                        break;
                    // The resource was chosen directly, so no further lookups precede the
                    // immediate or deferred load.
                    case "MOR_OPR_RSC_CFL":
                        {
                            resourceCodeDataSource.Value = evargs.Values.First().Value["U_RscCode"].ToString();

                            if (evargs.rowsCount == 1)
                            {
                                ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                            }
                            else
                            {
                                frm.Mode = ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE;
                                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                            }
                            SetBubbleEvent(false);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(oprLineNum, rscLineNum, resourceCodeDataSource, operationCodeDataSource, morDataSource, userDataSources, dataSources, mtx, item, items);
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the resource only when RscQuery, formatted for this order and operation, returns
        /// exactly one row; zero or several rows leave the current resource value as it was.
        /// </summary>
        private void CheckResourcesForSelectedOperation(int morDocEntry, string oprCode, UserDataSource rscCodeDs)
        {
            var query = new QueryManager();
            // Single quotes in the operation code are doubled before formatting, e.g. O'1 becomes
            // O''1, so the code fits inside a quoted SQL string literal; a null code becomes an
            // empty string.
            query.CommandText = string.Format(ManufacturingTimeQuantityRegistrationTools.RscQuery, morDocEntry.ToString(), (oprCode ?? string.Empty).Replace("'", "''"));
            using (var rs = query.Execute())
            {
                if (rs.RecordCount == 1)
                {
                    rscCodeDs.Value = rs.Fields.Item("U_RscCode").Value;
                }
            }
        }

        /// <summary>
        /// Same rule for operations: OprQuery is formatted with the order's DocEntry and the code
        /// is copied only when exactly one operation line comes back.
        /// </summary>
        private void CheckOperationsForSelectedMOR(int morDocEntry, UserDataSource oprCodeDs)
        {
            var query = new QueryManager();
            query.CommandText = string.Format(ManufacturingTimeQuantityRegistrationTools.OprQuery, morDocEntry.ToString());
            using (var rs = query.Execute())
            {
                if (rs.RecordCount == 1)
                {
                    oprCodeDs.Value = rs.Fields.Item("U_OprCode").Value;
                }
            }
        }

        /// <summary>
        /// Writes the header's operation, resource and time type into the last row of "QtyTable",
        /// appending a row first only when the last row already has a reason code; e.g. with 3 rows
        /// and a code on row 3 a 4th row is added and gets RowNumDA 4, while a blank code on row 3
        /// reuses it with RowNumDA 3. Each filled row starts with reason type "RW" and sequence 0.
        /// </summary>
        private void AddRow2Matrix(Form form)
        {
            var items = form.Items;
            var item = items.Item("qtyMtx");
            var mtx = item.Specific as Matrix;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var operationCodeDataSource = userDataSources.Item("OprCode");
            var resourceCodeDataSource = userDataSources.Item("RscCode");
            var typeDataSource = userDataSources.Item("Type");
            var dataTables = dataSources.DataTables;
            var oTable = dataTables.Item("QtyTable");
            var rows = oTable.Rows;
            // The flush makes the table match the screen before the last row's reason code is
            // checked.
            mtx.FlushToDataSource();
            try
            {
                if (!String.IsNullOrWhiteSpace(oTable.GetValue("RsnCodeL", rows.Count - 1)))
                {
                    rows.Add(1);
                }
                // RowNumDA gets the row count, which equals the last row's 0-based index plus one.
                oTable.SetValue("RowNumDA", rows.Count - 1, rows.Count);
                oTable.SetValue("OperationL", rows.Count - 1, operationCodeDataSource.ValueEx);
                oTable.SetValue("ResourceL", rows.Count - 1, resourceCodeDataSource.ValueEx);
                oTable.SetValue("RsnTypeL", rows.Count - 1, "RW");
                oTable.SetValue("SequenceL", rows.Count - 1, 0);
                oTable.SetValue("TimeTypeL", rows.Count - 1, typeDataSource.ValueEx);
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(rows, oTable, dataTables, typeDataSource, resourceCodeDataSource, operationCodeDataSource, userDataSources, dataSources, mtx, item, items);
            }
        }
        /// <summary>
        /// Handles the standard choose-from-lists that are not replaced, the manufacturing order
        /// and the employee; each copies the first selected row into the registration document and
        /// the header sources, then moves the form to update mode unless it is in add mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL_Event = (ChooseFromListEvent)itemEvent.CFL_Event;
            switch (CFL_Event.ChooseFromListUID)
            {
                case "CFL_MOR":
                    if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var morDataSource = userDataSources.Item("DocNum");
                        try
                        {
                            // The document is rebuilt from the form, given the chosen order's
                            // DocEntry as U_BaseEntry and written back with LoadToForm, so the
                            // values read from the form return with the new order, while the
                            // header "DocNum" source shows the order's number.
                            var x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType) as ITimeQuantityRegistration;
                            x.LoadFromForm(frm);
                            x.U_BaseEntry = CFL_Event.SelectedObjects.GetValue("DocEntry", 0);
                            morDataSource.Value = String.Format("{0}", CFL_Event.SelectedObjects.GetValue("DocNum", 0));

                            x.LoadToForm(frm);
                            // An add-mode form stays in add mode so the OK button still saves a
                            // new registration; any other mode becomes update mode.
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            
                        }
                        finally
                        {
                            Memory.ReleaseComObject(morDataSource, userDataSources, dataSources);
                        }

                    }
                    break;
                case "CFL_EmployeCode":
                    if (CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataSources = frm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var empDataSource = userDataSources.Item("Emp");
                        var empIDDataSource = userDataSources.Item("EmpID");

                        try
                        {
                            // Same flow for the employee: U_EmpID and "EmpID" get the chosen
                            // empID, and "Emp" gets first and last name joined by one space, e.g.
                            // first name "A" and last name "B" give "A B".
                            var x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType) as ITimeQuantityRegistration;
                            x.LoadFromForm(frm);
                            x.U_EmpID = (CFL_Event.SelectedObjects.GetValue("empID", 0));
                            empIDDataSource.Value = ((CFL_Event.SelectedObjects.GetValue("empID", 0))).ToString();
                            string fullName = ((CFL_Event.SelectedObjects.GetValue("firstName", 0)) + " " + (CFL_Event.SelectedObjects.GetValue("lastName", 0)));
                            empDataSource.Value = fullName;

                            x.LoadToForm(frm);
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                          
                        }
                        finally
                        {
                            Memory.ReleaseComObject(empIDDataSource, empDataSource, userDataSources, dataSources);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks the header in a fixed order, namely order, operation, resource, time type, then
        /// quantities, and stops at the first failure with a status-bar message and a cleared
        /// bubble flag.
        /// </summary>
        private bool ValidateValues(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var operationCodeDataSource = userDataSources.Item("OprCode");
            var resourceCodeDataSource = userDataSources.Item("RscCode");
            var typeDataSource = userDataSources.Item("Type");
            var x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType) as ITimeQuantityRegistration;

            x.LoadFromForm(form,false);

            try
            {
                // U_BaseEntry 0 means no manufacturing order has been chosen.
                if (x.U_BaseEntry == 0)
                {
                    ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectManufacturingOrder"), BoMessageTime.bmt_Medium, true
                        );
                    SetBubbleEvent(false);
                    return false;
                }
                if (String.IsNullOrEmpty(operationCodeDataSource.ValueEx))
                {
                    ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectOperation"), BoMessageTime.bmt_Medium, true
                        );
                    SetBubbleEvent(false);
                    return false;
                }
                if (String.IsNullOrEmpty(resourceCodeDataSource.ValueEx))
                {
                    ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectResource"), BoMessageTime.bmt_Medium, true
                        );
                    SetBubbleEvent(false);
                    return false;
                }
                if (String.IsNullOrEmpty(typeDataSource.ValueEx))
                {
                    ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectTimeType"), BoMessageTime.bmt_Medium, true
                        );
                    SetBubbleEvent(false);
                    return false;
                }
                // ValidateQuantity returning 1 shows the quantity message and 2 the
                // rework-or-scrap quantity message; any other value passes and the method returns
                // true.
                switch (ManufacturingTimeQuantityRegistrationTools.ValidateQuantity(form))
                {
                    case 1:
                        ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectQuantity"), BoMessageTime.bmt_Medium, true
                        );
                        SetBubbleEvent(false);
                        return false;
                    case 2:
                        ConnectionHolder.Application.SetStatusBarMessage(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectReworkOrScrapQuantity"), BoMessageTime.bmt_Medium, true
                        );
                        SetBubbleEvent(false);
                        return false;
                }
            }
            finally
            {
                Memory.ReleaseComObject(typeDataSource, resourceCodeDataSource, operationCodeDataSource, userDataSources, dataSources);
            }
            return true;
        }
        /// <summary>
        /// Recalculates the total quantity after validation of the header field "tbxQt" or of the
        /// matrix column "qtCol"; other fields are ignored.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tbxQt" || (itemEvent.ItemUID == "qtyMtx" && itemEvent.ColUID == "qtCol"))
            {
                var frm = itemEvent.CurrentForm;
                ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(frm);
            }
        }

        private Conditions GetOperations(Form form)
        {
            try
            {
                ITimeQuantityRegistration x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType);
                x.LoadFromForm(form);

                Conditions conditions = new Conditions();

                QueryManager query = new QueryManager();
                query.SimpleTableName = "@DORBEFEN_MOR12";
                query.SetSimpleWhereFields("DocEntry");
                query.SetSimpleResultFields("U_OprCode");
                List<String> values = new List<string>();

                // Filters the table by DocEntry equal to the order's U_BaseEntry and collects
                // U_OprCode from each row in recordset order.
                using (CTRecordset rs = query.ExecuteSimpleParameters("", x.U_BaseEntry.ToString()))
                {
                    while (!rs.EoF)
                    {
                        values.Add(rs.Fields.Item("U_OprCode").Value);

                        rs.MoveNext();
                    }
                }
                for (int i = 0; i < values.Count; i++)
                {
                    Condition condition = conditions.Add();

                    if (i == 0)
                    {
                        condition.BracketOpenNum = 2;
                    }
                    else
                    {
                        condition.BracketOpenNum = 1;
                    }
                    condition.Alias = "U_OprCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = values[i];
                    if (i != values.Count - 1)
                    {
                        condition.BracketCloseNum = 1;
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                    else
                    {
                        condition.BracketCloseNum = 2;
                    }
                }

                return conditions;


            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped in a new exception that keeps the original as
                // its inner exception.
                throw new Exception("Creation of CFL conditions for Operations has failed.", ex);
            }
        }

        private Conditions GetResourceCodes(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var operationUDS = userDataSources.Item("OprCode");
            try
            {
                ITimeQuantityRegistration x = UdoFactoryClass.CreateDocument("", ObjectTypes.CTimeQuantityRegistrationType);
                x.LoadFromForm(form);

                Conditions conditions = new Conditions();

                QueryManager query = new QueryManager();
                query.SimpleTableName = "@DORBEFEN_MOR16";
                query.SetSimpleWhereFields("DocEntry", "U_OprCode");
                query.SetSimpleResultFields("U_RscCode", "U_LineNum");
                List<String> values = new List<string>();

                // The parameter values follow the order given to SetSimpleWhereFields: DocEntry
                // first, then U_OprCode.
                using (CTRecordset rs = query.ExecuteSimpleParameters("", x.U_BaseEntry.ToString(), operationUDS.Value.ToString()))
                {
                    while (!rs.EoF)
                    {
                        values.Add(rs.Fields.Item("U_RscCode").Value.ToString());

                        rs.MoveNext();
                    }
                }
                for (int i = 0; i < values.Count; i++)
                {
                    Condition condition = conditions.Add();

                    if (i == 0)
                    {
                        condition.BracketOpenNum = 2;
                    }
                    else
                    {
                        condition.BracketOpenNum = 1;
                    }
                    condition.Alias = "U_RscCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = values[i];
                    if (i != values.Count - 1)
                    {
                        condition.BracketCloseNum = 1;
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                    else
                    {
                        condition.BracketCloseNum = 2;
                    }
                }

                return conditions;


            }
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Resource Codes has failed", ex);
            }
            finally
            {
                Memory.ReleaseComObject(operationUDS, userDataSources, dataSources);
            }
        }

        /// <summary>
        /// Prepares the resource selector for one operation line of the order; when no operation
        /// line is chosen (empty or "0") it cancels the event and returns false, otherwise it sets
        /// the title, query, single selection, owner form and grid, and returns true.
        /// </summary>
        private bool OpenResourceCFL(Form frm, int docentry,string operationlinenum)
        {
            if(string.IsNullOrEmpty(operationlinenum) || operationlinenum == "0")
            {
                SetBubbleEvent(false);
                return false;
            }

            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ActivityyResourceCFL");

            // The join on operation code, routing operation code and DocEntry ties each resource
            // to the chosen operation line of this order. The resource name comes from
            // @DORBEFEN_ORSC.
            DataSelectorForm.DataTable = String.Format(@"select t0.""U_LineNum"",t0.""U_RscCode"",t2.""U_RscName"" from ""@DORBEFEN_MOR16"" t0 
inner join ""@DORBEFEN_MOR12"" t1 on t0.""U_OprCode"" = t1.""U_OprCode"" and t0.""U_RtgOprCode"" = t1.""U_RtgOprCode"" and t0.""DocEntry"" = t1.""DocEntry""
inner join ""@DORBEFEN_ORSC"" t2 on t0.""U_RscCode"" = t2.""U_RscCode""
where t0.""DocEntry"" = {0} and t1.""U_LineNum"" = {1} ", CylaLia.Core.DI.Database.Parameters.ParseParameter(docentry), CylaLia.Core.DI.Database.Parameters.ParseParameter(operationlinenum));
            // FormUid names the form the selection belongs to; OnDataSelectionAfter then finds the
            // form by the FormUID it receives.
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frm.UniqueID;
            // One visibility flag per selected column: U_LineNum hidden, U_RscCode and U_RscName
            // shown; the hidden line number is still read back in OnDataSelectionAfter.
            DataSelectorForm.GridVisibles = new[] { false, true,true };
            DataSelectorForm.GridCaptions = new[] { "LineNum", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RscCode"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL")};
            return true;
        }
        private bool OpenOperationCFL(Form frm, int docentry)
        {
            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ActivityyOperationCFL");

            DataSelectorForm.DataTable = String.Format(@"select t0.""U_LineNum"",t0.""U_OprCode"",t1.""U_OprName"",t0.""U_OprSequence"" from ""@DORBEFEN_MOR12"" t0 
inner join ""@DORBEFEN_OOPR"" t1 on t0.""U_OprCode"" = t1.""U_OprCode""
where t0.""DocEntry"" = {0}", CylaLia.Core.DI.Database.Parameters.ParseParameter(docentry));
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frm.UniqueID;
            DataSelectorForm.GridVisibles = new[] { false, true, true, true };
            DataSelectorForm.GridCaptions = new[] { "LineNum", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSequence") };
            return true;
        }

        /// <summary>
        /// After each key press the operation, resource and time type fields are enabled only while
        /// the order field "tbxOrder" has text, and clearing the order disables all three again;
        /// the base handler runs afterwards.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var items = ConnectionHolder.Application.Forms.Item(FormUID).Items;
            var morOrder = items.Item("tbxOrder");
            var morOrderText = morOrder.Specific as EditText;
            var operationCode = items.Item("tbxopr");
            var resourceCode = items.Item("tbxrsc");
            var timeType = items.Item("tbxTimeT");
            try
            {
                if (!String.IsNullOrEmpty(morOrderText.Value))
                {
                    operationCode.Enabled = true;
                    resourceCode.Enabled = true;
                    timeType.Enabled = true;
                }
                else
                {
                    operationCode.Enabled = false;
                    resourceCode.Enabled = false;
                    timeType.Enabled = false;
                }
            }
            finally
            {
                Memory.ReleaseComObject(timeType,resourceCode,operationCode,morOrderText,morOrder,items);
            }
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
