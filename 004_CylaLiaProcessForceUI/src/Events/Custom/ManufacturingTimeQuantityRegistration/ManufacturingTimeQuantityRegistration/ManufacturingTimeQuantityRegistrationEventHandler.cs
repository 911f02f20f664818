/*
 * Handles item, menu, choose-from-list and data-selector events for the "DORBEFEN_QtyReg" form,
 * where quantities are registered against a manufacturing order, an operation and a resource.
 * Header values live in user data sources such as DocNum, OprCode, OprLineNum, RscCode,
 * RscLineNum, EmpID and Type, while reason lines live in the data table "QtyTable" bound to matrix
 * "qtyMtx". Handlers that touch lines flush the matrix into the table, change the table, then
 * reload the matrix. Operation, resource and reason choose-from-lists are cancelled and replaced
 * by DataSelectorForm, whose static properties are set before OpenForm, and the picked row returns
 * through OnDataSelectionAfter. The OK button loads data in find mode and saves in add mode
 * through the static ManufacturingTimeQuantityRegistrationTools class, whose RefreshFind flag
 * links the selection handler to the OK handler.
 */
#region Using

using global::System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Production_Planing.Manufacturing_Order.TimeQuantityRegistration;
using CylaLia.ProcessForce.API.Tools;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
	[EnableEvent("DORBEFEN_QtyReg")]
    public partial class ManufacturingTimeQuantityRegistrationEventHandler : ApplicationItemEvent
    {
        public ManufacturingTimeQuantityRegistrationEventHandler()
        {

        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx is "DORBEFEN_QtyReg". The handlers below
        /// read items such as qtyMtx and data sources such as OprCode by fixed ids that belong to
        /// that form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_QtyReg");
        }


        /// <summary>
        /// The link buttons lnkOpr, lnkRsc and lnkEmp open master data for the header's operation,
        /// resource or employee. The operation and resource links cancel the default link action
        /// even when their code is empty. The employee link cancels it only when a positive id was
        /// opened.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "lnkOpr":
                    {
                        SAPbouiCOM.DataSource ds = itemEvent.CurrentForm.DataSources;
                        SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                        SAPbouiCOM.UserDataSource OprCodeDs = uds.Item("OprCode");

                        try
                        {
                            string oprCode = OprCodeDs.Value;
                            // An empty code opens nothing, but the SetBubbleEvent(false) below
                            // still runs, so the default link action is suppressed either way.
                            if (!string.IsNullOrEmpty(oprCode))
                            {
                                // The key handed to the master data form is whatever
                                // ItemUtils.Technology.GetOperationCode returns for the code in
                                // OprCode, not the raw data source value.
                                FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode(string.Empty, oprCode), ObjectTypes.Operation, false);
                            }

                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            // The wrappers are released innermost first: the single data source,
                            // then the collection, then the DataSources object.
                            Memory.ReleaseComObject(new object[] { OprCodeDs, uds, ds });
                        }

                        break;
                    }
                case "lnkRsc":
                    {
                        SAPbouiCOM.DataSource ds = itemEvent.CurrentForm.DataSources;
                        SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                        SAPbouiCOM.UserDataSource RscCodeDs = uds.Item("RscCode");

                        try
                        {
                            string rscCode = RscCodeDs.Value;
                            if (!string.IsNullOrEmpty(rscCode))
                            {
                                // Mirrors the operation link: the key comes from
                                // ItemUtils.Technology.GetResourceCode for the code held in
                                // RscCode.
                                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode(string.Empty, rscCode), ObjectTypes.Resource, false);
                            }

                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { RscCodeDs, uds, ds });
                        }

                        break;
                    }

                case "lnkEmp":
                    {
                        SAPbouiCOM.DataSource ds = itemEvent.CurrentForm.DataSources;
                        SAPbouiCOM.UserDataSources uds = ds.UserDataSources;

                        try
                        {
                            var empIdInput = uds.Item("EmpID").Value;
                            int empId;
                            // An input of "", "abc" or "0" fails this test, so the press bubbles
                            // on unchanged. An input of "15" opens employee 15 and cancels the
                            // default action.
                            if (int.TryParse(empIdInput, out empId) && empId > 0)
                            {
                                FormOpener.OpenEmployeeMasterData(empId);
                                this.SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { uds, ds });
                        }
                        break;
                    }
            }

            // Runs after the switch for every item pressed on this form, including items with no
            // case above, so the OK caption is refreshed on each press.
            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Opens employee master data from the EmpIDCol cell of the clicked row. Matrix rows are
        /// 1-based and DataTable rows are 0-based, so clicking row 3 reads table row 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "qtyMtx")
            {
                int row = itemEvent.Row;

                SAPbouiCOM.DataSource ds = itemEvent.CurrentForm.DataSources;
                SAPbouiCOM.DataTables dts = ds.DataTables;
                SAPbouiCOM.DataTable QtyTable = dts.Item("QtyTable");

                try
                {
                    // The value is dynamic, so the comparison with 0 and the call to
                    // OpenEmployeeMasterData are resolved at run time from whatever type GetValue
                    // returns.
                    dynamic obj = QtyTable.GetValue("EmpIDCol", row - 1);
                    if (obj > 0)
                    {
                        FormOpener.OpenEmployeeMasterData(obj);
                        this.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { QtyTable, dts, ds });
                }
            }

            // The base handler is called in every case, including after the press was cancelled
            // above.
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// On a status change, ClearHeaderDatasources runs before UpdateOKButtonCaption, so the
        /// caption is computed after the header call has finished.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form frm = menuEvent.CurrentForm;
            
            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(frm);
            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
        }

        #region Quantity registration form

        /// <summary>
        /// Handles presses after the UI has processed them: the order link, the OK button and the
        /// reason code column of the lines matrix.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            switch (itemEvent.ItemUID)
            {
                case "lnkOrder":
                    {
                        form = itemEvent.CurrentForm;

                        try
                        {
                            //Open the manufacturing order form
                            ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration);
                            // A fresh registration object is filled from the form only to read
                            // U_BaseEntry. A value of 0 or less means no order is chosen, and
                            // nothing opens.
                            item.LoadFromForm(form);
                            if (item.U_BaseEntry > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_6", item.U_BaseEntry.ToString(), ObjectTypes.ManufacturingOrder);
                            }
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Only the form wrapper is released here, whether or not the order
                            // form opened or an error was registered.
                            Memory.ReleaseComObject(form);
                        }

                        break;
                    }

                case "buttonOK":
                    {
                        //Onpress OK button
                        form = itemEvent.CurrentForm;

                        // The form stays frozen through the whole mode switch. The finally block
                        // below unfreezes it even when the add branch returns early after the
                        // message box.
                        form.Freeze(true);

                        try
                        {
                            switch (form.Mode)
                            {
                                case BoFormMode.fm_FIND_MODE:
                                    // Moves focus to the item "fakeTxt", away from whichever field
                                    // held it, before the header values are read by
                                    // LoadDataToForm.
                                    form.ActiveItem = "fakeTxt";

                                    // Hands the current event to the tools class through its
                                    // static itemEvent field. That field is shared by every call,
                                    // so it must be set before LoadDataToForm runs.
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.itemEvent = itemEvent;

                                    // A successful load switches to OK mode. A false result leaves
                                    // the form in find mode so the user can change the criteria.
                                    form.Mode = (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE);
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                                    // RefreshFind is set in OnDataSelectionAfter when
                                    // evargs.rowsCount is 1. The flag is cleared before the
                                    // programmatic Click, so the nested pass through this same
                                    // handler cannot click again and loop.
                                    if (form.Mode == BoFormMode.fm_FIND_MODE && Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RefreshFind)
                                    {
                                        Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RefreshFind = false;
                                        form.Items.Item("buttonOK").Click();
                                    }
                                    SetBubbleEvent(false);

                                    break;

                                case BoFormMode.fm_ADD_MODE:

                                    // ValidateValues shows its own status bar message and returns
                                    // false on the first missing value. In that case nothing is
                                    // saved and the form stays in add mode.
                                    if (ValidateValues(form))
                                    {
                                        try
                                        {
                                            // When lines lack reasons, the user is asked to
                                            // confirm with Yes as button 1. Any answer other than
                                            // 1 returns without saving, and the outer finally
                                            // still unfreezes the form.
                                            if (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.IsEmptyReasonsForSetLines(form))
                                            {
                                                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_QtyRegEmptyLines"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No")) != 1)
                                                    return;
                                            }

                                            // The mode switches to OK only after SaveData returns.
                                            // If SaveData throws, the form stays in add mode and
                                            // the catch below shows the error message instead of
                                            // the success one.
                                            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.SaveData(form);
                                            form.Mode = BoFormMode.fm_OK_MODE;
                                            SetBubbleEvent(false);
                                            form.Refresh();
                                            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OQTYAddSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                                        }
                                        catch (Exception ex)
                                        {
                                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OQTYAddError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        }
                                    }

                                    break;

                                default:
                                    // In any mode other than find or add, such as OK mode, the OK
                                    // button closes the form.
                                    form.Close();
                                    break;

                            }
                        }
                        finally
                        {
                            // Freeze(false) is wrapped in an empty catch, so an exception from
                            // unfreezing, for instance after the default branch has closed the
                            // form, does not propagate.
                            try
                            {
                                form.Freeze(false);
                            }
                            catch { }
                        }

                        break;
                    }

                case "qtyMtx":
                    
                    // Before the user picks a reason code, the column's choose-from-list is
                    // pointed at the rework or scrap list that matches the row's reason type.
                    if(itemEvent.ColUID == "rsnCCol")
                    {
                        form = itemEvent.CurrentForm;
                        SAPbouiCOM.Item oItem = form.Items.Item("qtyMtx");
                        SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oItem.Specific;
                        SAPbouiCOM.Columns oColumns = oMatrix.Columns;
                        SAPbouiCOM.Column OperationCol = oColumns.Item("rsnCCol");

                        SAPbouiCOM.DataSource ds = form.DataSources;
                        SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                        SAPbouiCOM.DataTables dts = ds.DataTables;
                        SAPbouiCOM.DataTable QtyTable = dts.Item("QtyTable");

                        try
                        {
                            form.Freeze(true);
                            // Flushing first makes QtyTable hold the latest on-screen value of
                            // RsnTypeL for the row being read.
                            oMatrix.FlushToDataSource();

                            // The matrix row is 1-based, so row 4 reads table row 3. A value that
                            // is not a string becomes null, matches no case and leaves the
                            // column's list unchanged.
                            var type = QtyTable.GetValue("RsnTypeL", itemEvent.Row-1) as string;
                            switch (type)
                            {
                                case "RW" :
                                    OperationCol.ChooseFromListUID = "CFL_ReworkReasonCode";
                                    OperationCol.ChooseFromListAlias = "Code";
                                    break;
                                case "SC" :
                                    OperationCol.ChooseFromListUID = "CFL_ScrapReasonCode";
                                    OperationCol.ChooseFromListAlias = "Code";
                                    break;

                            }

                            Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(form);
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new Object[] { QtyTable, dts, uds, ds, OperationCol, oColumns, oMatrix, oItem, oItem });
                            form.Freeze(false);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// When a line's reason type changes, the code and name picked from the old list no longer
        /// apply. The handler blanks both cells and switches the code column to the matching list.
        /// For example, changing matrix row 2 from RW to SC clears table row 1 and sets
        /// CFL_ScrapReasonCode.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "qtyMtx" && itemEvent.ColUID == "rsnTCol")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Item oItem = form.Items.Item("qtyMtx");
                SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oItem.Specific;
                SAPbouiCOM.Columns oColumns = oMatrix.Columns;
                SAPbouiCOM.Column OperationCol = oColumns.Item("rsnCCol");

                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.DataTables dts = ds.DataTables;
                SAPbouiCOM.DataTable QtyTable = dts.Item("QtyTable");

                try
                {
                    form.Freeze(true);
                    oMatrix.FlushToDataSource();

                    var currentValue = QtyTable.GetValue("RsnTypeL", itemEvent.Row - 1);
                    QtyTable.SetValue("RsnCodeL", itemEvent.Row - 1, "");
                    QtyTable.SetValue("RsnNameL", itemEvent.Row - 1, "");
                    // Reloads the matrix so the cleared code and name cells show on screen before
                    // the list is switched.
                    oMatrix.LoadFromDataSourceEx();

                    var type = currentValue as string;
                    switch (type)
                    {
                        case "RW":
                            OperationCol.ChooseFromListUID = "CFL_ReworkReasonCode";
                            OperationCol.ChooseFromListAlias = "Code";
                            break;
                        case "SC":
                            OperationCol.ChooseFromListUID = "CFL_ScrapReasonCode";
                            OperationCol.ChooseFromListAlias = "Code";
                            break;

                    }

                    // The total is recalculated after each reason type change, together with the
                    // cleared reason cells.
                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(form);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally{
                    Memory.ReleaseComObject(new Object[] { QtyTable, dts, uds, ds, OperationCol, oColumns, oMatrix, oItem, oItem });
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Writes one cell of QtyTable for a 1-based matrix row using the flush, set and reload
        /// sequence. Each call freezes, flushes and reloads on its own, so two calls in a row make
        /// two round trips. Exceptions are registered and not rethrown, so the caller carries on.
        /// </summary>
        private static void MatrixTableSetValue(Form form, string column, int row, object value)
        {
            SAPbouiCOM.Item oItem = form.Items.Item("qtyMtx");
            SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oItem.Specific;

            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable QtyTable = dts.Item("QtyTable");

            try
            {
                form.Freeze(true);
                oMatrix.FlushToDataSource();

                QtyTable.SetValue(column, row-1, value);
                oMatrix.LoadFromDataSourceEx();
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(new Object[] { QtyTable, dts, uds, ds, oMatrix, oItem, oItem });
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Cancels the built-in choose-from-list for the operation, resource and reason codes and
        /// opens DataSelectorForm instead. The selector's static settings must be in place before
        /// OpenForm is called.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event; ;
            switch (oCFLEvent.ChooseFromListUID)
            {
                case "CFL_OperationCode":
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration);
                        item.LoadFromForm(frm);

                        //Open operation CFL
                        if (item.U_BaseEntry > 0 && OpenOperationCFL(frm, item.U_BaseEntry))
                            DataSelectorForm.OpenForm(oCFLEvent.ChooseFromListUID, itemEvent, true);
                        this.SetBubbleEvent(false);

                        break;
                    }
                case "CFL_ResourceCode":
                    {
                        SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                        ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration);
                        item.LoadFromForm(frm);

                        SAPbouiCOM.DataSource ds = frm.DataSources;
                        SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                        SAPbouiCOM.UserDataSource oprLineNumDs = uds.Item("OprLineNum");

                        try
                        {

                        // OprLineNum is written in OnDataSelectionAfter when an operation is
                        // picked. OpenResourceCFL returns false while it is empty or "0", so no
                        // resource list opens before an operation is chosen.
                        if (item.U_BaseEntry > 0 && OpenResourceCFL(frm, item.U_BaseEntry, oprLineNumDs.Value))
                            DataSelectorForm.OpenForm(oCFLEvent.ChooseFromListUID, itemEvent, true);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new Object[] {oprLineNumDs, uds, ds });
                        }

                        this.SetBubbleEvent(false);

                        break;

                    }

                case "CFL_ReworkReasonCode":
                case "CFL_ScrapReasonCode":
                    {
                        // The pressed row is kept on the handler instance until
                        // OnDataSelectionAfter writes the chosen reason into that same row.
                        this.reasonScrapLineRowNumber = itemEvent.Row;
                        this.OpenResonsDataSelectorForm(oCFLEvent.ChooseFromListUID, FormUID);
                        DataSelectorForm.OpenForm(oCFLEvent.ChooseFromListUID, itemEvent, true);
                        this.SetBubbleEvent(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Configures the static DataSelectorForm settings for one of the two reason tables. An
        /// unknown list id leaves DataTable empty and Title unchanged. The two grid flags and
        /// captions line up with the two query columns: Code is hidden, yet its value is still read
        /// back as "Code" in OnDataSelectionAfter.
        /// </summary>
        private void OpenResonsDataSelectorForm(string chooseFromListUID, string frmUniqueID)
        {
            string dataTbl;

            switch (chooseFromListUID)
            {
                case "CFL_ReworkReasonCode":
                    dataTbl = "SELECT \"Code\", \"Name\" FROM \"@DORBEFEN_ORWRS\"";
                    DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ListOfReworkReasons");
                    break;
                case "CFL_ScrapReasonCode":
                    dataTbl = "SELECT \"Code\", \"Name\" FROM \"@DORBEFEN_OSCRS\"";
                    DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ListOfScrapReasons");
                    break;
                default:
                    dataTbl = string.Empty;
                    break;
            }

            DataSelectorForm.DataTable = dataTbl;
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frmUniqueID;
            DataSelectorForm.GridVisibles = new bool[] { false, true };
            DataSelectorForm.GridCaptions = new string[] { "Code", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_NAME_FIELD") };
        }

        /// <summary>
        /// Receives the rows picked in DataSelectorForm, with evargs.Type carrying the list id.
        /// Only the first selected row is used, read as a map from column name to value. An empty
        /// or null selection returns before any COM object is taken.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, global::CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (evargs.Values == null || evargs.Values.Count == 0)
                return;

            SAPbouiCOM.Form frm = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            SAPbouiCOM.Items oItems = frm.Items;
            SAPbouiCOM.Item oItem = oItems.Item("qtyMtx");
            SAPbouiCOM.Matrix mtrx = (SAPbouiCOM.Matrix)oItem.Specific;
            SAPbouiCOM.DataSource ds = frm.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;

            SAPbouiCOM.UserDataSource DocNumParam = uds.Item("DocNum");
            SAPbouiCOM.UserDataSource OprCode = uds.Item("OprCode");
            SAPbouiCOM.UserDataSource RscCode = uds.Item("RscCode");
            SAPbouiCOM.UserDataSource RscLine = uds.Item("RscLineNum");
            SAPbouiCOM.UserDataSource OprLine = uds.Item("OprLineNum");

            int docEntry = 0;
            try
            {
                frm.Freeze(true);
                switch (evargs.Type)
                {
                    case "CFL_OperationCode":
                        {
                            int lineNum = (int)evargs.Values.First().Value["U_LineNum"];
                            string oprCode = evargs.Values.First().Value["U_OprCode"] as string;
                            // Picking a new operation resets the resource code and resource line
                            // to "" and "0", because a resource chosen earlier belongs to the
                            // previous operation line.
                            OprCode.Value = oprCode;
                            OprLine.Value = lineNum.ToString();
                            RscCode.Value = "";
                            RscLine.Value = "0";
                            break;
                        }
                    case "CFL_ResourceCode":
                        {
                            int lineNum = (int)evargs.Values.First().Value["U_LineNum"];
                            string rscCode = evargs.Values.First().Value["U_RscCode"] as string;
                            RscCode.Value = rscCode;
                            RscLine.Value = lineNum.ToString();
                            // After a resource is picked, AddRow2Matrix writes the new header
                            // operation and resource into the last line or into a new one.
                            this.AddRow2Matrix(frm);
                            break;
                        }

                    case "CFL_ReworkReasonCode":
                    case "CFL_ScrapReasonCode":
                        {
                            string code = evargs.Values.First().Value["Code"] as string;
                            string name = evargs.Values.First().Value["Name"] as string;
                            // Code and name go into the row stored in OnChooseFromListBefore.
                            // AddRow2Matrix then finds a code in the last row and appends a new
                            // line. For example, if row 2 of 2 just got a code, the table grows to
                            // 3 rows.
                            MatrixTableSetValue(frm, "RsnCodeL", this.reasonScrapLineRowNumber, code);
                            MatrixTableSetValue(frm, "RsnNameL", this.reasonScrapLineRowNumber, name);
                            this.AddRow2Matrix(frm);
                            break;
                        }
                    // Stores the picked DocNum and looks up its DocEntry in @DORBEFEN_OMOR. The
                    // operation and then the resource are filled in automatically when each has
                    // exactly one candidate. The resource lookup is skipped when OprCode is "*".
                    case "ALL_MOR_CFL":
                        {
                            DocNumParam.Value = evargs.Values.First().Value["DocNum"].ToString();
                            docEntry = Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", DocNumParam.Value);
                            this.CheckOperationsForSelectedMOR(docEntry, OprCode);
                            if (!string.IsNullOrEmpty(OprCode.Value) && !OprCode.Value.Equals("*", StringComparison.InvariantCultureIgnoreCase))
                                this.CheckResourcesForSelectedOperation(docEntry, OprCode.Value, RscCode);
                            if (!string.IsNullOrEmpty(OprCode.Value) && !string.IsNullOrEmpty(RscCode.Value))
                            {
                                // With both codes filled, a rowsCount of 1 defers loading to the
                                // OK handler through RefreshFind. Any other count loads the form
                                // here directly.
                                if (evargs.rowsCount == 1)
                                {
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                                }
                                else
                                {
                                    frm.Mode = (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE);
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                                }
                                SetBubbleEvent(false);
                            }

                            break;
                        }
                    case "MOR_OPR_CFL":
                        {
                            // Only the operation changes here. DocEntry is looked up again from
                            // the DocNum already stored in the header.
                            OprCode.Value = evargs.Values.First().Value["U_OprCode"].ToString();
                            docEntry = Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", DocNumParam.Value);
                            this.CheckResourcesForSelectedOperation(docEntry, OprCode.Value, RscCode);
                            if (!string.IsNullOrEmpty(RscCode.Value))
                            {
                                if (evargs.rowsCount == 1)
                                {
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                                }
                                else
                                {
                                    frm.Mode = (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE);
                                    Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                                }
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // The resource is the last criterion, so loading follows at once, or is
                    // deferred through RefreshFind when rowsCount is 1.
                    case "MOR_OPR_RSC_CFL":
                        {
                            RscCode.Value = evargs.Values.First().Value["U_RscCode"].ToString();
                            if (evargs.rowsCount == 1) 
                                Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RefreshFind = true;
                            else
                            {
                                frm.Mode = (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(frm) ? BoFormMode.fm_OK_MODE : BoFormMode.fm_FIND_MODE);
                                Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(frm);
                            }
                            SetBubbleEvent(false);
                            break;
                        }
                }
            }
            finally{
                // DocNumParam is released together with the other data sources.
                Memory.ReleaseComObject(new Object[] {OprLine, RscLine, RscCode, OprCode, DocNumParam, uds, ds, mtrx, oItem, oItems });
                // The form is unfrozen last, after every data source and item wrapper taken above
                // has been released.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Fills RscCode only when RscQuery, formatted with the order's DocEntry as {0} and the
        /// operation code as {1}, returns exactly one row. Zero rows or several rows leave the data
        /// source as it was.
        /// </summary>
        private void CheckResourcesForSelectedOperation(int morDocEntry, string oprCode, SAPbouiCOM.UserDataSource rscCodeDs)
        {
            QueryManager query = new QueryManager();
            // Single quotes are doubled so a code such as O'1 goes into the SQL literal as O''1. A
            // null code becomes an empty string.
            query.CommandText = string.Format(Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RscQuery, morDocEntry.ToString(), (oprCode ?? string.Empty).Replace("'", "''"));
            using (CTRecordset recordset = query.Execute(string.Empty))
            {
                if (recordset.RecordCount == 1)
                    rscCodeDs.Value = recordset.Fields.Item("U_RscCode").Value;
            }
        }

        /// <summary>
        /// Fills OprCode only when OprQuery, formatted with the order's DocEntry as {0}, returns
        /// exactly one row. Zero rows or several rows leave the current value unchanged.
        /// </summary>
        private void CheckOperationsForSelectedMOR(int morDocEntry, SAPbouiCOM.UserDataSource oprCodeDs)
        {
            QueryManager query = new QueryManager();
            query.CommandText = string.Format(Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.OprQuery, morDocEntry.ToString());
            using (CTRecordset recordset = query.Execute(string.Empty))
            {
                if (recordset.RecordCount == 1)
                    oprCodeDs.Value = recordset.Fields.Item("U_OprCode").Value;
            }
        }

        /// <summary>
        /// Prepares the line that will receive the next reason. Flushing first keeps the user's
        /// unsaved matrix edits in QtyTable before rows are counted or changed.
        /// </summary>
        private void AddRow2Matrix(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items oItems = form.Items;
            SAPbouiCOM.Item oItem = oItems.Item("qtyMtx");
            SAPbouiCOM.Matrix mtrx = (SAPbouiCOM.Matrix)oItem.Specific;
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            SAPbouiCOM.UserDataSource OprCode = uds.Item("OprCode");
            SAPbouiCOM.UserDataSource RscCode = uds.Item("RscCode");
            SAPbouiCOM.UserDataSource type = uds.Item("Type");
            SAPbouiCOM.DataTables dbts = ds.DataTables;
            SAPbouiCOM.DataTable QtyTable = dbts.Item("QtyTable");
            SAPbouiCOM.DataRows dtrs = QtyTable.Rows;
            
            mtrx.FlushToDataSource();

            try
            {
                // The first line (an empty table) is added as well.
                if (dtrs.Count == 0 || !string.IsNullOrWhiteSpace(QtyTable.GetValue("RsnCodeL", dtrs.Count - 1)))
                    dtrs.Add();

                // The last row is filled whether it was just added or reused because it had no
                // reason code yet. RowNumDA gets the 1-based count, so an empty table gets row
                // index 0 with RowNumDA 1. Operation, resource and time type come from the header,
                // the reason type defaults to "RW" and the sequence to 0.
                QtyTable.SetValue("RowNumDA", dtrs.Count - 1, dtrs.Count);
                QtyTable.SetValue("OperationL", dtrs.Count - 1, OprCode.ValueEx);
                QtyTable.SetValue("ResourceL", dtrs.Count - 1, RscCode.ValueEx);
                QtyTable.SetValue("RsnTypeL", dtrs.Count - 1, "RW");
                QtyTable.SetValue("SequenceL", dtrs.Count - 1, 0);
                QtyTable.SetValue("TimeTypeL", dtrs.Count - 1, type.ValueEx);

                mtrx.LoadFromDataSourceEx();
            }
            finally{
                Memory.ReleaseComObject(new Object[] { dtrs, QtyTable, dbts, type, RscCode, OprCode, uds, ds, mtrx, oItem, oItems });
            }
        }

        /// <summary>
        /// Copies the picked order or employee into the registration, using only the first selected
        /// row. It then marks an existing record as changed by switching to update mode. Add mode
        /// is left as it is so a new record is not turned into an update.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event; ;
            switch (oCFLEvent.ChooseFromListUID)
            {
                case "CFL_MOR":
                    {
                        #region Choose from list for MOR

                        if (oCFLEvent.SelectedObjects != null && oCFLEvent.SelectedObjects.Rows.Count > 0)
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            SAPbouiCOM.DataSource ds = form.DataSources;
                            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                            SAPbouiCOM.UserDataSource DocNumDs = uds.Item("DocNum");

                            try
                            {
                                ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration) as ITimeQuantityRegistration;
                                item.LoadFromForm(form);
                                // U_BaseEntry takes the order's DocEntry, while the DocNum data
                                // source keeps the number shown to the user. LoadToForm then
                                // writes the registration back onto the form.
                                item.U_BaseEntry = oCFLEvent.SelectedObjects.GetValue("DocEntry", 0);
                                DocNumDs.Value = string.Format("{0}", oCFLEvent.SelectedObjects.GetValue("DocNum", 0));
                                item.LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new Object[] { DocNumDs, uds, ds });
                            }

                            
                        }
                        
                        break;
                        #endregion
                    }


                case "CFL_EmployeCode":
                    {
                        #region Choose from list for Employee

                        if (oCFLEvent.SelectedObjects != null && oCFLEvent.SelectedObjects.Rows.Count > 0)
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            SAPbouiCOM.DataSource ds = form.DataSources;
                            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                            SAPbouiCOM.UserDataSource empName = uds.Item("Emp");
                            SAPbouiCOM.UserDataSource empIdName = uds.Item("EmpID");

                            try
                            {
                                ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration) as ITimeQuantityRegistration;
                                item.LoadFromForm(form);
                                item.U_EmpID = oCFLEvent.SelectedObjects.GetValue("empID", 0);
                                empIdName.Value = oCFLEvent.SelectedObjects.GetValue("empID", 0).ToString();
                                // The display name joins first and last name with one space, so
                                // firstName "A" and lastName "B" give "A B".
                                string fullName = oCFLEvent.SelectedObjects.GetValue("firstName", 0) + " " + oCFLEvent.SelectedObjects.GetValue("lastName", 0);
                                empName.Value = fullName;
                                item.LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new Object[] { empIdName, empName, uds, ds });
                            }
                        }
                       
                        break;
                        #endregion
                     }
                    
            }
        }

        /// <summary>
        /// Checks the entry in a fixed order: order, operation, resource, time type, then
        /// quantities. The first failure shows its message, cancels the event and returns false.
        /// ValidateQuantity result 1 means a missing quantity and 2 a missing rework or scrap
        /// quantity. Any other result passes.
        /// </summary>
        private bool ValidateValues(SAPbouiCOM.Form form)
        {
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.UserDataSource OprCode = uds.Item("OprCode");
                SAPbouiCOM.UserDataSource RscCode = uds.Item("RscCode");
                SAPbouiCOM.UserDataSource type = uds.Item("Type");

                ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration) as ITimeQuantityRegistration;
                item.LoadFromForm(form, false);

                try
                {
                    if (item.U_BaseEntry == 0)
                    {
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectManufacturingOrder"), BoMessageTime.bmt_Medium, true);
                        this.SetBubbleEvent(false);
                        return false;
                    }

                    if (string.IsNullOrEmpty(OprCode.ValueEx))
                    {
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectOperation"), BoMessageTime.bmt_Medium, true);
                        this.SetBubbleEvent(false);
                        return false;
                    }

                    if (string.IsNullOrEmpty(RscCode.ValueEx))
                    {
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectResource"), BoMessageTime.bmt_Medium, true);
                        this.SetBubbleEvent(false);
                        return false;
                    }

                    if (string.IsNullOrEmpty(type.ValueEx))
                    {
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectTimeType"), BoMessageTime.bmt_Medium, true);
                        this.SetBubbleEvent(false);
                        return false;
                    }

                    switch (Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.ValidateQuantity(form))
                    {
                        case 1:
                            Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectQuantity"), BoMessageTime.bmt_Medium, true);
                            this.SetBubbleEvent(false);
                            return false;
                        case 2:
                            Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_TimeQuantity_PleaseSelectReworkOrScrapQuantity"), BoMessageTime.bmt_Medium, true);
                            this.SetBubbleEvent(false);
                            return false;
                    }


                
                }
                finally
                {
                    // The finally block releases the data sources on every return path, including
                    // the early returns above.
                    Memory.ReleaseComObject(new Object[] { type, RscCode, OprCode, uds, ds });
                }
            
                return true;
        }

        /// <summary>
        /// The total quantity is recalculated after the header quantity field tbxQt, or a cell of
        /// the matrix column qtCol, passes validation.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tbxQt" || (itemEvent.ItemUID == "qtyMtx" && itemEvent.ColUID == "qtCol"))
            {
                Forms.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistrationTools.RecalculateTotalQuantity(itemEvent.CurrentForm);
            }
        }

        #endregion

        #region Methods and functions

        private SAPbouiCOM.Conditions GetOperations(SAPbouiCOM.Form form)
        {
            try
            {
                ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration);
                item.LoadFromForm(form);

                //create strongly typed Conditions  
                SAPbouiCOM.Conditions oConditions = null;

                // The Conditions object is created by the client because the UI API gives
                // no constructor for a standalone Conditions collection.
                oConditions = (SAPbouiCOM.Conditions)Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_MOR12";
                // The simple query filters @DORBEFEN_MOR12 on DocEntry, which is bound to the
                // order's U_BaseEntry below, and returns each U_OprCode in turn.
                qm.SetSimpleWhereFields(new string[] { "DocEntry" });
                qm.SetSimpleResultFields(new string[] { "U_OprCode" });

                List<string> temporary = new List<string>();
                using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, new Object[] { item.U_BaseEntry.ToString() }))
                {
                    while (!rs.EoF)
                    {
                        temporary.Add(rs.Fields.Item("U_OprCode").Value);
                        rs.MoveNext();
                    }
                }

                for (var i = 0; i < temporary.Count; i++)
                {
                    SAPbouiCOM.Condition oCond = oConditions.Add();
                    //only the first condition opens the outer bracket
                    if (i == 0)
                    {
                        oCond.BracketOpenNum = 2;
                    }
                    else
                    {
                        oCond.BracketOpenNum = 1;
                    }

                    oCond.Alias = "U_OprCode";
                    oCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    oCond.CondVal = temporary[i];

                    //only the last condition closes the outer bracket
                    if (i != (temporary.Count - 1))
                    {
                        oCond.BracketCloseNum = 1;
                        oCond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                    else
                    {
                        oCond.BracketCloseNum = 2;
                    }
                }

                return oConditions;
            }
            catch (Exception ex)
            {
                // Any failure, including a query error, is rethrown wrapped with a message naming
                // the operation conditions.
                throw new Exception("Creation of CFL conditions for Operations has failed.", ex);
            }
        }

        private SAPbouiCOM.Conditions GetResourceCodes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            SAPbouiCOM.UserDataSource OprCode = uds.Item("OprCode");

            try
            {
                ITimeQuantityRegistration item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration);
                item.LoadFromForm(form);

                //create strongly typed Conditions  
                SAPbouiCOM.Conditions oConditions = null;

                oConditions = (SAPbouiCOM.Conditions)Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_MOR16";
                qm.SetSimpleWhereFields(new string[] { "DocEntry", "U_OprCode" });
                qm.SetSimpleResultFields(new string[] { "U_RscCode", "U_LineNum" });

                List<string> temporary = new List<string>();
                using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, new Object[] { item.U_BaseEntry.ToString(), OprCode.Value }))
                {
                    while (!rs.EoF)
                    {
                        temporary.Add(rs.Fields.Item("U_RscCode").Value.ToString());
                        rs.MoveNext();
                    }
                }

                for (var i = 0; i < temporary.Count; i++)
                {
                    SAPbouiCOM.Condition oCond = oConditions.Add();
                    //only the first condition opens the outer bracket
                    if (i == 0)
                    {
                        oCond.BracketOpenNum = 2;
                    }
                    else
                    {
                        oCond.BracketOpenNum = 1;
                    }

                    oCond.Alias = "U_RscCode";
                    oCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    oCond.CondVal = temporary[i];

                    //only the last condition closes the outer bracket
                    if (i != (temporary.Count - 1))
                    {
                        oCond.BracketCloseNum = 1;
                        oCond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                    else
                    {
                        oCond.BracketCloseNum = 2;
                    }
                }

                return oConditions;

            }
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Resource Codes has failed", ex);
            }
            finally
            {
                // The finally block runs after the return value is taken, so the OprCode wrappers
                // are released on success and on failure.
                Memory.ReleaseComObject(new Object[] { OprCode, uds, ds });
            }
        }

        /// <summary>
        /// Proceed Open Resource Data Selector
        /// </summary>
        private bool OpenResourceCFL(SAPbouiCOM.Form frm, int docentry, string operationlinenum)
        {
            // Without an operation line there is no resource list to offer. The event is cancelled
            // and false tells the caller not to open the selector.
            if (string.IsNullOrEmpty(operationlinenum) || operationlinenum == "0")
            {
                this.SetBubbleEvent(false);
                return false;
            }

            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ActivityyResourceCFL");

            // Lists the resources of the chosen operation line. Rows of @DORBEFEN_MOR16 are joined
            // to the order's operation line on operation code, routing operation code and
            // DocEntry, and names come from @DORBEFEN_ORSC. Both values pass through
            // Parameters.ParseParameter before formatting.
            DataSelectorForm.DataTable = string.Format("select t0.\"U_LineNum\",t0.\"U_RscCode\",t2.\"U_RscName\" from \"@DORBEFEN_MOR16\" t0 \r\n" +
                                                        "inner join \"@DORBEFEN_MOR12\" t1 on t0.\"U_OprCode\" = t1.\"U_OprCode\" and t0.\"U_RtgOprCode\" = t1.\"U_RtgOprCode\" and t0.\"DocEntry\" = t1.\"DocEntry\"\r\n" +
                                                        "inner join \"@DORBEFEN_ORSC\" t2 on t0.\"U_RscCode\" = t2.\"U_RscCode\"\r\n" +
                                                        "where t0.\"DocEntry\" = {0} and t1.\"U_LineNum\" = {1} ",
                Parameters.ParseParameter(docentry), Parameters.ParseParameter(operationlinenum));

            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frm.UniqueID;
            // The three grid flags match the three query columns. LineNum is hidden but is read
            // back as U_LineNum into RscLineNum when a row is picked.
            DataSelectorForm.GridVisibles = new bool[] { false, true, true };
            DataSelectorForm.GridCaptions = new string[] { "LineNum", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RscCode"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL") };

            return true;
        }


        /// <summary>
        /// Proceed Open Operation Data Selector
        /// </summary>
        private bool OpenOperationCFL(SAPbouiCOM.Form frm, int docentry)
        {
            // Always returns true, and the caller already checks the order. The query lists the
            // order's operation lines with name and sequence. The hidden LineNum comes back as
            // U_LineNum and is stored in OprLineNum, which the resource selector then requires.
            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ActivityyOperationCFL");

            DataSelectorForm.DataTable = string.Format("select t0.\"U_LineNum\",t0.\"U_OprCode\",t1.\"U_OprName\",t0.\"U_OprSequence\" from \"@DORBEFEN_MOR12\" t0 \r\n" +
                                                      "inner join \"@DORBEFEN_OOPR\" t1 on t0.\"U_OprCode\" = t1.\"U_OprCode\"\r\n" +
                                                      "where t0.\"DocEntry\" = {0}",
                Parameters.ParseParameter(docentry));

            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frm.UniqueID;
            DataSelectorForm.GridVisibles = new bool[] { false, true, true, true };
            DataSelectorForm.GridCaptions = new string[] { "LineNum", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSequence") };

            return true;
        }

        /// <summary>
        /// After each key press on the form, the operation, resource and time type fields are
        /// enabled only while tbxOrder holds text, and disabled as soon as it is empty again. The
        /// base handler runs afterwards.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Items oItems = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Items;
            SAPbouiCOM.Item mORItem = oItems.Item("tbxOrder");
            SAPbouiCOM.EditText mORDocEntry = (SAPbouiCOM.EditText)mORItem.Specific;
            SAPbouiCOM.Item operationItem = oItems.Item("tbxopr");
            SAPbouiCOM.Item resourceItem = oItems.Item("tbxrsc");
            SAPbouiCOM.Item timeTypeItem = oItems.Item("tbxTimeT");

            try
            {
                if (!string.IsNullOrEmpty(mORDocEntry.Value))
                {
                    operationItem.Enabled = true;
                    resourceItem.Enabled = true;
                    timeTypeItem.Enabled = true;
                }
                else
                {
                    operationItem.Enabled = false;
                    resourceItem.Enabled = false;
                    timeTypeItem.Enabled = false;
                }
            }
            finally
            {
                Memory.ReleaseComObject(new Object[] { timeTypeItem, resourceItem, operationItem, mORDocEntry, mORItem, oItems });
            }

            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }
        #endregion
    }
}
