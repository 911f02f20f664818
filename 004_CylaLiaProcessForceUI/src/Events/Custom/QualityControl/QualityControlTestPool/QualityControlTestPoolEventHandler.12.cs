/*
 * Handles the UI events of forms of type "DORBEFEN_QCPool". Nearly every handler creates a fresh
 * IQualityControlTestPool through UdoFactoryClass, fills it with LoadFromForm, changes fields and
 * writes them back with LoadToForm, so the form's data sources are the only state carried between
 * events. Link buttons and grid links resolve a code and open the related form. Choose-from-list
 * "before" handlers narrow each list from the pool's current values, and "after" handlers copy the
 * chosen row back and mark the form as edited. Combo handlers stamp status dates and reset fields
 * that depend on the transaction type, while a separate data selector returns revision codes
 * through OnDataSelectionAfter.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Forms;
using System.Collections;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    /// <summary>
    /// The same form type string is checked again by HandleEvent, so events from any other form
    /// type never reach the handlers below.
    /// </summary>
    [EnableEvent("DORBEFEN_QCPool")]
    class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the resize layout before any resize event arrives and creates the helper that
        /// OnFormResizeAfter asks whether to skip its work; both fields must be set here, because
        /// OnFormResizeAfter uses them without checking for null.
        /// </summary>
        public QualityControlTestPoolEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        /// <summary>
        /// Handles the arrow buttons beside header fields. Each case rebuilds the pool from the
        /// form, cancels the platform's own link action with SetBubbleEvent(false), and opens a
        /// form only when a key was resolved. Errors are registered, not rethrown; if one occurs
        /// before SetBubbleEvent runs, the default link action still goes ahead.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                // The test protocol number shown on the form is not the key of the protocol
                // record, so it is first translated into that record's Code.
                case "TstPrNLnk":
                    try
                    {
                        // The pool is rebuilt from the form on each click because this handler
                        // keeps no document object between events.
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        // Bubbling is canceled before the lookup, so even when no protocol is
                        // found the platform's default link does not run.
                        SetBubbleEvent(false);
                        // Looks up the Code of the "@DORBEFEN_OTCL" row whose U_TestPrclCode
                        // equals the pool's protocol number; an empty result means no such row,
                        // and nothing opens.
                        string qualityTestProtocol = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", qualityTestPoolControl.U_TestProtocolNo);
                        if (!String.IsNullOrEmpty(qualityTestProtocol))
                        {
                            // The protocol opens in form type "DORBEFEN_51" as
                            // ObjectTypes.QualityPlan, the same pairing the grid link uses for its
                            // protocol column.
                            FormOpener.OpenMasterDataForm("DORBEFEN_51", qualityTestProtocol, ObjectTypes.QualityPlan);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // Opens the item details record for the pool's item; the revision field itself is
                // not used to choose the record.
                case "RevCodLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        SetBubbleEvent(false);
                        // With no item code there is nothing to look up, so the click only cancels
                        // the default link.
                        if (!String.IsNullOrEmpty(qualityTestPoolControl.U_ItemCode))
                        {
                            IItemDetails itemDetailsControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            // GetByItemCode fills the details object for the given item; a blank
                            // Code afterwards means the item has no details record.
                            itemDetailsControl.GetByItemCode(qualityTestPoolControl.U_ItemCode);
                            if (!String.IsNullOrEmpty(itemDetailsControl.Code))
                            { 
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetailsControl.Code, ObjectTypes.ItemDetails);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // The complaint number is used directly as the key of the document form, with no
                // lookup.
                case "CplNoVLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        SetBubbleEvent(false);
                        // A complaint number of zero or below counts as not set, so nothing opens.
                        if (qualityTestPoolControl.U_ComplaintNo > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_CPL", qualityTestPoolControl.U_ComplaintNo.ToString(), ObjectTypes.Complaint);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // Same pattern as the protocol link: the inspector code is mapped to a table Code
                // first.
                case "InsCodLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        SetBubbleEvent(false);
                        // Finds the Code of the "@DORBEFEN_OINS" row whose U_InsCode matches the
                        // pool's inspector code; an empty result stops the open.
                        string inspectorCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OINS", "Code", "U_InsCode", qualityTestPoolControl.U_InsCode);
                        if (!String.IsNullOrEmpty(inspectorCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", inspectorCode, ObjectTypes.QualityControlInspector);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // No form is opened here directly; the manufacturing order entry and the
                // transaction type are handed to QualityControlTestTools.SetDocumentsLinkButtons.
                case "MnfDcNLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        QualityControlTestTools.SetDocumentsLinkButtons(qualityTestPoolControl.U_MnfOrder, qualityTestPoolControl.U_TransType);
                        // Bubbling is canceled only after the helper returns, so an exception in
                        // the helper leaves the default link action running.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // Resolves the manufacturing operation code to a Code in "@DORBEFEN_OOPR" and
                // opens it as ObjectTypes.Technology in form "DORBEFEN_14".
                case "MnfOCdLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        string mnfOperCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", qualityTestPoolControl.U_MnfOprCode);
                        if (!String.IsNullOrEmpty(mnfOperCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", mnfOperCode, ObjectTypes.Technology);
                        }
                        // Placed after the open, so an exception in the query or the open skips
                        // this line and the default link is not canceled.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // The quality plan code on the pool is already the record key, so it is passed
                // straight to the form opener.
                case "QPlanLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        string qualityPlanCode = qualityTestPoolControl.U_QualityPlanCode;
                        if (!String.IsNullOrEmpty(qualityPlanCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_OQPL", qualityPlanCode, ObjectTypes.QualityControlPlan);
                        }
                        // Same placement as in the operation link: bubbling is canceled only when
                        // no exception came earlier.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
                // The additional batch details record is keyed by both item and batch, so both
                // values are passed to the lookup.
                case "MnfBtchLnk":
                    try
                    {
                        var currentForm = itemEvent.CurrentForm;
                        IQualityControlTestPool qualityTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        qualityTestPoolControl.LoadFromForm(currentForm);
                        // Without a batch number the lookup is skipped entirely, although the
                        // default link is still canceled below.
                        if (!String.IsNullOrEmpty(qualityTestPoolControl.U_BatchNumber))
                        {
                            // An empty result means no additional details exist for that item and
                            // batch pair, and nothing opens.
                            string additionalBatchDetailsCode = QualityControlTools.GetAdditionalBatchDetailsCode(String.Empty, qualityTestPoolControl.U_ItemCode, qualityTestPoolControl.U_BatchNumber);
                            if (!String.IsNullOrEmpty(additionalBatchDetailsCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", additionalBatchDetailsCode, ObjectTypes.BatchAdditionalDetails);
                            }
                        }

                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    break;
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress. For example
        /// "2" cancels this load and stores "1", the next load is canceled and stores "0", and from
        /// then on loads run normally. An empty or non-numeric value fails TryParse, so the load
        /// goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Any error, such as a missing "Load" data source, is swallowed, and the load then
            // proceeds as if no counter existed.
            try
            {
                int count = 0;
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out count) && count > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles link clicks in the "QctTsRMtx" grid, whose rows come from the "SamplesDataTable"
        /// data table; clicks in other items or other columns fall through without any action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("QctTsRMtx"))
            {
                String matrixColumnUID = itemEvent.ColUID;
                switch (matrixColumnUID)
                {
                    case "U_TestProtocolNo":
                        {
                            // Each COM wrapper is held in its own variable so that the finally
                            // block can release every one of them, whatever happens in between.
                            Form _Form = itemEvent.CurrentForm;
                            DataSource _DataSource = _Form.DataSources;
                            DataTables _DataTables = _DataSource.DataTables;
                            Items _Items = _Form.Items;
                            DataTable _DataTable = _DataTables.Item("SamplesDataTable");
                            Item _Item = _Items.Item("QctTsRMtx");
                            Grid _Grid = _Item.Specific as Grid;

                            try
                            {
                                String _ColumnUID = itemEvent.ColUID;
                                // The grid row number is converted with GetDataTableRowIndex
                                // because a sorted or grouped grid row need not match the data
                                // table row at the same index.
                                int _DataTableRowIndex = _Grid.GetDataTableRowIndex(itemEvent.Row);

                                // Reads the protocol number from the clicked column of that data
                                // table row; the value is dynamic, so its type is only known at
                                // run time.
                                dynamic testProtocolNoValue = _DataTable.GetValue(_ColumnUID, _DataTableRowIndex);

                                // testProtocolNoValue is dynamic, so this call binds at run time.
                                // A non-string cell value throws, and the catch below registers
                                // it.
                                if (!String.IsNullOrEmpty(testProtocolNoValue))
                                {
                                    // The same "@DORBEFEN_OTCL" lookup as the header protocol
                                    // link, here run with the value taken from the grid row.
                                    string qualityTestProtocol = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", testProtocolNoValue);
                                    if (!String.IsNullOrEmpty(qualityTestProtocol))
                                    {
                                        FormOpener.OpenMasterDataForm("DORBEFEN_51", qualityTestProtocol, ObjectTypes.QualityPlan);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                // The default link is canceled whether or not the lookup
                                // succeeded, so the platform never follows this column's own link.
                                SetBubbleEvent(false);
                                // Releases the COM objects from the grid outward to the form, in
                                // the reverse order they were obtained.
                                Memory.ReleaseComObject(new object[] { _Grid, _Item, _DataTable, _Items, _DataTables, _DataSource, _Form });
                            }
                        }
                        break;
                    // A click in any of these three columns opens the quality control test of that
                    // row, always read from the "U_QcTestNo" column rather than from the clicked
                    // one.
                    case "U_SampleId":
                    case "DocNum":
                    case "U_TestStatus":
                    {
                            Form _Form = itemEvent.CurrentForm;
                            DataSource _DataSource = _Form.DataSources;
                            DataTables _DataTables = _DataSource.DataTables;
                            Items _Items = _Form.Items;
                            DataTable _DataTable = _DataTables.Item("SamplesDataTable");
                            Item _Item = _Items.Item("QctTsRMtx");
                            Grid _Grid = _Item.Specific as Grid;

                            try
                            {
                                String _ColumnUID = "U_QcTestNo";
                                int _DataTableRowIndex = _Grid.GetDataTableRowIndex(itemEvent.Row);
                                int qcTestNo = 0;
                                // An empty data table leaves qcTestNo at 0, which leads to the
                                // warning below instead of an out-of-range read.
                                if (_DataTable.Rows.Count > 0)
                                {
                                    dynamic qcTestNoValue = _DataTable.GetValue(_ColumnUID, _DataTableRowIndex);
                                    // Converts the cell to text and parses it, so numeric and
                                    // string cells both work; "15" gives 15, while "" or "abc"
                                    // leave 0.
                                    int.TryParse((string)qcTestNoValue.ToString(), out qcTestNo);
                                }

                                if (qcTestNo > 0)
                                {
                                    // Maps the test number to the DocEntry of "@DORBEFEN_OQCT"; a
                                    // result of 0 means no test, and nothing opens without any
                                    // message.
                                    int qcTestDocEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OQCT", "DocEntry", "U_QcTestNo", qcTestNo.ToString());
                                    if (qcTestDocEntry > 0)
                                    {
                                        FormOpener.OpenDocumentForm("DORBEFEN_OQCT", qcTestDocEntry.ToString(), ObjectTypes.QualityControlTest);
                                    }
                                }
                                else
                                {
                                    // Shown when the row has no positive test number or the table
                                    // is empty, telling the user there is no sample test to open.
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCPoolLackOfQCSamples"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                // As in the protocol column, the default link is always canceled
                                // and every COM object is released, even after an error.
                                SetBubbleEvent(false);
                                Memory.ReleaseComObject(new object[] { _Grid, _Item, _DataTable, _Items, _DataTables, _DataSource, _Form });
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Runs before a choose-from-list opens and sets its conditions from the pool's current
        /// values. "CFL_Batch" is checked on its own; every other list goes through the else-if
        /// chain, so at most one further branch runs. Exceptions not caught inside a branch are
        /// registered by the outer catch, and the list then opens without the new conditions.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;

                // The pool is loaded once here and read by every branch below, so all filters
                // reflect the form as it is at the moment of the click.
                IQualityControlTestPool qualityControlTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                qualityControlTestPoolControl.LoadFromForm(form);

                if (cfl_Event.ChooseFromListUID == "CFL_Batch")
                {
                    // The batch list is restricted to batches of the pool's item code.
                    Conditions conditions = QualityControlTestTools.GetBatchConditions(qualityControlTestPoolControl.U_ItemCode);
                    form.ChooseFromLists.Item("CFL_Batch").SetConditions(conditions);
                }

                if (cfl_Event.ChooseFromListUID == "CFL_TestProtocolNo")
                {
                    // Test protocols are filtered by the pool's U_Created value, so the protocols
                    // offered depend on the pool's creation date.
                    Conditions conditions = QualityControlTestTools.GetTestProtocolConditionsForPool(qualityControlTestPoolControl.U_Created);
                    form.ChooseFromLists.Item("CFL_TestProtocolNo").SetConditions(conditions);
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_SerialNo")
                {
                    Conditions conditions = QualityControlTestTools.GetSerialNumberConditions(qualityControlTestPoolControl.U_ItemCode);
                    form.ChooseFromLists.Item("CFL_SerialNo").SetConditions(conditions);
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_RevisionCode")
                {
                    // Revision codes use the custom data selector instead of the standard list.
                    // Its static settings must be filled before LoadForm, the standard list is
                    // canceled afterwards, and the chosen row returns in OnDataSelectionAfter for
                    // the form recorded in FormUid.
                    DataSelectorForm.FormUid = FormUID;
                    // Chooses bracket syntax for MSSQL and quoted identifiers otherwise; both
                    // forms return revisions from "@DORBEFEN_IDT1" for the pool's item whose Code
                    // belongs to an "@DORBEFEN_OIDT" row of that item. Quotes in the item code are
                    // doubled, so A'B becomes A''B, and a null item code becomes an empty string.
                    DataSelectorForm.DataTable = String.Format(ConnectionHolder.DbType == DatabaseType.Mssql ?
                    "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" :
                    "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')", (qualityControlTestPoolControl.U_ItemCode ?? String.Empty).Replace("'", "''"));

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                    // The five captions follow the order of the five selected columns: code,
                    // description, status, valid from, valid to.
                    DataSelectorForm.GridCaptions = new string[]
                            {
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")
                            };
                    // Opens the selector form; this list's own window is then suppressed by
                    // canceling the event on the next line.
                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                    this.SetBubbleEvent(false);
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_ComplaintNo")
                {
                    // A complaint can only be picked once both a protocol and an item are set;
                    // they are checked in that order, and either gap cancels the list and shows a
                    // message.
                    if (String.IsNullOrEmpty(qualityControlTestPoolControl.U_TestProtocolNo))
                    {
                        this.SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_TestProtocolIsNotSelected");
                        return;
                    }
                    else if (String.IsNullOrEmpty(qualityControlTestPoolControl.U_ItemCode))
                    {
                        this.SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsNotSelected");
                        return;
                    }
                    try
                    {
                        // Complaints are narrowed to those matching the pool's item code.
                        Conditions _Conditions = QualityControlTestTools.GetComplaintConditions(qualityControlTestPoolControl.U_ItemCode);
                        form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(_Conditions);
                    }
                    catch (Exception ex)
                    {
                        // If building the conditions fails, the list is canceled and the exception
                        // text is shown on the status bar.
                        this.SetBubbleEvent(false);
                        ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                    }
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_BinCode")
                {

                    try
                    {
                        // Freezing the form while the conditions are replaced avoids repaints; the
                        // finally block unfreezes it even when the call fails.
                        form.Freeze(true);
                        // Bins are limited to the pool's warehouse through
                        // GetBinLocationConditions at the end of this class.
                        form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(GetBinLocationConditions(qualityControlTestPoolControl.U_WhsCode));
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }

                else if (cfl_Event.ChooseFromListUID == "CFL_BusinessPartnerCode")
                {
                    // "TrMfSerDs" holds the series id chosen in MnfSerCmb, stored there by
                    // OnComboSelectAfter, and the partner filter combines it with the transaction
                    // type and item code.
                    string trMfSeriesID = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                    form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetBusinessPartnerConditions(trMfSeriesID, qualityControlTestPoolControl.U_TransType, qualityControlTestPoolControl.U_ItemCode));
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_ManOrderDocNum")
                {
                    try
                    {
                        // Conditions are set only for transaction types "MN" and "MO"; for any
                        // other type this branch leaves the list's conditions untouched.
                        if (qualityControlTestPoolControl.U_TransType == "MN" ||
                            qualityControlTestPoolControl.U_TransType == "MO")
                        {
                            string trMfSeriesID = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                            // The order list is filtered by transaction type, item code and the
                            // stored series id.
                            form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetManufacturingOrderDocNumConditions(qualityControlTestPoolControl.U_TransType, qualityControlTestPoolControl.U_ItemCode, trMfSeriesID));

                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_GoodsReceiptPO" ||
                    cfl_Event.ChooseFromListUID == "CFL_PurchaseOrder" ||
                    cfl_Event.ChooseFromListUID == "CFL_APInvoice" ||
                    cfl_Event.ChooseFromListUID == "CFL_SalesOrder" ||
                    cfl_Event.ChooseFromListUID == "CFL_Delivery" ||
                    cfl_Event.ChooseFromListUID == "CFL_ARInvoice")
                {
                    try
                    {
                        // Transaction documents need an item and a business partner; the item is
                        // checked first, and a missing value cancels the list with a message
                        // naming that field.
                        if (String.IsNullOrEmpty(qualityControlTestPoolControl.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                            this.SetBubbleEvent(false);
                            return;
                        }
                        else if (String.IsNullOrEmpty(qualityControlTestPoolControl.U_BpCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_BusinessPartnerIsEmpty");
                            this.SetBubbleEvent(false);
                            return;
                        }

                        string trMfSeriesID = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                        ChooseFromList chooseFromList = form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID);
                        // The helper combines transaction type, partner, item and stored series
                        // into one filter.
                        Conditions conditions = QualityControlTestTools.GetTransactionDocumentConditions(qualityControlTestPoolControl.U_TransType, qualityControlTestPoolControl.U_BpCode, qualityControlTestPoolControl.U_ItemCode, trMfSeriesID);
                        // A null result from the helper is treated as "no matching documents", so
                        // the list is canceled instead of opening empty or unfiltered.
                        if (conditions == null)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                            this.SetBubbleEvent(false);
                            return;
                        }
                        chooseFromList.SetConditions(conditions);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
                else if (cfl_Event.ChooseFromListUID == "CFL_MnfOper")
                {
                    try
                    {
                        // Operations belong to a manufacturing order, so with no order entry (0 or
                        // below) the list is canceled and the user is told to pick an order first.
                        if (qualityControlTestPoolControl.U_MnfOrder <= 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_NoManufacturingOrderIsSelected");
                            this.SetBubbleEvent(false);
                            return;
                        }
                        // Operations are limited to those of the selected manufacturing order
                        // entry.
                        form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetManufacturingOrderOperationConditions(qualityControlTestPoolControl.U_MnfOrder));
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// After a successful press of button "1", a pool whose status is "CL" is put into view
        /// mode so that it can no longer be edited. Any error while reading the pool is ignored,
        /// and the form is unfrozen in every case.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                    testPool.LoadFromForm(itemEvent.CurrentForm);

                    if (testPool.U_Status == "CL")
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Reacts to combo box selections on the pool form; each case loads the pool, adjusts
        /// fields or controls, and writes the pool back while the form is frozen.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                // Changing the status enables only the date box that belongs to the new status and
                // stamps the current company date and time into the matching field.
                case "StatusCmb":
                    Form statusForm = itemEvent.CurrentForm;
                    try
                    {
                        statusForm.Freeze(true);
                        IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        testPool.LoadFromForm(statusForm);
                        String status = testPool.U_Status;
                        // Values other than the five listed leave all date boxes and dates as they
                        // were. For example, choosing "OH" enables OnHDatTbx only and sets
                        // U_OnHold to the company's current date and time.
                        switch (status)
                        {
                            case "CR":
                                statusForm.Items.Item("CrdDatTbx").Enabled = true;
                                statusForm.Items.Item("StrDatTbx").Enabled = false;
                                statusForm.Items.Item("OnHDatTbx").Enabled = false;
                                statusForm.Items.Item("WtNDatTbx").Enabled = false;
                                statusForm.Items.Item("CldDatTbx").Enabled = false;
                                testPool.U_Created = ConnectionHolder.GetCompanyDateTime();
                                break;
                            case "ST":
                                statusForm.Items.Item("CrdDatTbx").Enabled = false;
                                statusForm.Items.Item("StrDatTbx").Enabled = true;
                                statusForm.Items.Item("OnHDatTbx").Enabled = false;
                                statusForm.Items.Item("WtNDatTbx").Enabled = false;
                                statusForm.Items.Item("CldDatTbx").Enabled = false;
                                testPool.U_Start = ConnectionHolder.GetCompanyDateTime();
                                break;
                            case "OH":
                                statusForm.Items.Item("CrdDatTbx").Enabled = false;
                                statusForm.Items.Item("StrDatTbx").Enabled = false;
                                statusForm.Items.Item("OnHDatTbx").Enabled = true;
                                statusForm.Items.Item("WtNDatTbx").Enabled = false;
                                statusForm.Items.Item("CldDatTbx").Enabled = false;
                                testPool.U_OnHold = ConnectionHolder.GetCompanyDateTime();
                                break;
                            case "WN":
                                statusForm.Items.Item("CrdDatTbx").Enabled = false;
                                statusForm.Items.Item("StrDatTbx").Enabled = false;
                                statusForm.Items.Item("OnHDatTbx").Enabled = false;
                                statusForm.Items.Item("WtNDatTbx").Enabled = true;
                                statusForm.Items.Item("CldDatTbx").Enabled = false;
                                testPool.U_WaitingNcmr = ConnectionHolder.GetCompanyDateTime();
                                break;
                            case "CL":
                                statusForm.Items.Item("CrdDatTbx").Enabled = false;
                                statusForm.Items.Item("StrDatTbx").Enabled = false;
                                statusForm.Items.Item("OnHDatTbx").Enabled = false;
                                statusForm.Items.Item("WtNDatTbx").Enabled = false;
                                statusForm.Items.Item("CldDatTbx").Enabled = true;
                                testPool.U_Closed = ConnectionHolder.GetCompanyDateTime();
                                break;
                        }

                        // Writing the pool back is what makes the newly stamped date appear on the
                        // form.
                        testPool.LoadToForm(statusForm);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        statusForm.Freeze(false);
                    }
                    break;
                // Choosing test status "FL" or "PS" stamps the pass/fail date; any other test
                // status leaves that date as it was.
                case "TstStsCmb":
                    Form testStatusForm = itemEvent.CurrentForm;
                    try
                    {
                        testStatusForm.Freeze(true);
                        IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        testPool.LoadFromForm(testStatusForm);
                        String testStatus = testPool.U_TestStatus;
                        if (testStatus == "FL" || testStatus == "PS")
                        {
                            testPool.U_PassFailDate = ConnectionHolder.GetCompanyDateTime();
                        }
                        testPool.LoadToForm(testStatusForm);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        testStatusForm.Freeze(false);
                    }
                    break;
                // Picking a document series fills SeriesTbx with the next number of that series
                // for object "DORBEFEN_QCPool".
                case "SeriesCmb":
                    {
                        Form addItemForm = itemEvent.CurrentForm;
                        // In find mode the series field is left alone, so no number is generated
                        // while the user is searching.
                        if (addItemForm.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            try
                            {
                                addItemForm.Freeze(true);
                                IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                                pool.LoadFromForm(itemEvent.CurrentForm);
                                (addItemForm.Items.Item("SeriesTbx").Specific as EditText).Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_QCPool", pool.Series).ToString();
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                addItemForm.Freeze(false);
                            }
                        }
                    }
                    break;
                // Changing the transaction type reconfigures the manufacturing controls;
                // TransactionTypeComboBoxSelectedAfter at the end of this class performs the same
                // steps for a form passed in directly.
                case "TrsTypCmb":
                    {
                        Form trsTypForm = itemEvent.CurrentForm;
                        try
                        {
                            trsTypForm.Freeze(true);
                            IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            testPool.LoadFromForm(itemEvent.CurrentForm);
                            // The order series and number fields are always enabled, but the
                            // operation field only for transaction type "MO".
                            trsTypForm.Items.Item("MnfSerCmb").Enabled = true;
                            trsTypForm.Items.Item("MnfDcNTbx").Enabled = true;
                            trsTypForm.Items.Item("MnfOCdTbx").Enabled = testPool.U_TransType == "MO";

                            // Only when the value really changed are the order, operation, partner
                            // and display fields cleared, since they belonged to the previous
                            // type; reselecting the same type keeps them.
                            if (itemEvent.ItemChanged)
                            {
                                testPool.U_MnfOrder = 0;
                                testPool.U_MnfOprCode = string.Empty;
                                testPool.U_BpCode = string.Empty;
                                testPool.DS_ManufacturingDocNum = string.Empty;
                                testPool.DS_ManufacturingOperationName = string.Empty;
                                testPool.DS_ManufacturingOperationStatus = string.Empty;
                                testPool.DS_ManufacturingOperationTableCode = string.Empty;
                                testPool.DS_ManufacturingSeries = string.Empty;
                                ((global::CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool)testPool).CalculateParametersFromQualityPlan();
                                testPool.LoadToForm(trsTypForm);
                                // When U_ParamsFromQPlan is Yes, the form's controls are set from
                                // the recalculated pool.
                                if (testPool.U_ParamsFromQPlan == YesNoType.Yes)
                                {
                                    FormTools.SetControlsOnQCTestPoolForm(trsTypForm, testPool);
                                }
                            }
                            // These four calls run on every selection, changed or not, so the
                            // series list, default series, link object and document list always
                            // follow the current transaction type.
                            QualityControlTestTools.RefreshDocumentSeriesComboBox(trsTypForm, testPool.U_TransType);
                            QualityControlTestTools.SetDefaultSeriesForTransactionDocument(trsTypForm, testPool.U_TransType);
                            QualityControlTestTools.SetLinkObjectTransactionDocument(trsTypForm, testPool.U_TransType);
                            QualityControlTestTools.SetChooseFromListTransactionDocument(trsTypForm, testPool.U_TransType);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            trsTypForm.Freeze(false);
                        }
                    }
                    break;
                // Picking a manufacturing series clears the order and operation chosen under the
                // previous series, but unlike the transaction type case it keeps U_BpCode and does
                // not recalculate the plan parameters.
                case "MnfSerCmb":
                    {
                        Form mnfSerForm = itemEvent.CurrentForm;
                        try
                        {
                            mnfSerForm.Freeze(true);
                            IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            testPool.LoadFromForm(itemEvent.CurrentForm);
                            // The chosen series id is read from the combo itself, because the pool
                            // fields written back below do not carry it.
                            string mnfSerieId = (mnfSerForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value;

                            if (itemEvent.ItemChanged)
                            {
                                testPool.U_MnfOrder = 0;
                                testPool.U_MnfOprCode = string.Empty;
                                testPool.DS_ManufacturingDocNum = string.Empty;
                                testPool.DS_ManufacturingOperationName = string.Empty;
                                testPool.DS_ManufacturingOperationStatus = string.Empty;
                                testPool.DS_ManufacturingOperationTableCode = string.Empty;
                                testPool.DS_ManufacturingSeries = string.Empty;

                                testPool.LoadToForm(mnfSerForm);
                                // Stores the series id for the list filters in
                                // OnChooseFromListBefore; it is written after LoadToForm and only
                                // when the selection changed.
                                mnfSerForm.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = mnfSerieId;
                                if (testPool.U_ParamsFromQPlan == YesNoType.Yes)
                                {
                                    FormTools.SetControlsOnQCTestPoolForm(mnfSerForm, testPool);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            mnfSerForm.Freeze(false);
                        }
                    }
                    break;
                // Picking a batch or lot recalculates the quality plan parameters on every
                // selection, whether the value changed or not.
                case "MnfBtchCmb":
                case "MnfLotCmb":
                    Form mnfForm = itemEvent.CurrentForm;
                    try
                    {
                        mnfForm.Freeze(true);
                        IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                        testPool.LoadFromForm(itemEvent.CurrentForm);
                        ((global::CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool)testPool).CalculateParametersFromQualityPlan();
                        testPool.LoadToForm(mnfForm);
                        if (testPool.U_ParamsFromQPlan == YesNoType.Yes)
                        {
                            FormTools.SetControlsOnQCTestPoolForm(mnfForm, testPool);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        mnfForm.Freeze(false);
                    }
                    break;

            }
        }
        /// <summary>
        /// Responds to validation of the protocol number and warehouse fields; other items are
        /// ignored.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Runs only when the protocol number text actually changed, not on every validation of
            // that field.
            if (itemEvent.ItemUID == "TstPrNTbx" && itemEvent.ItemChanged)
            {
                IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                try
                {
                    form.Freeze(true);
                    testPool.LoadFromForm(form);
                    string qualityTestProtocol = testPool.U_TestProtocolNo;
                    // The protocol number is set to empty and then back to itself, so the property
                    // setter runs again with the typed value even though it did not change.
                    testPool.U_TestProtocolNo = "";
                    testPool.U_TestProtocolNo = qualityTestProtocol;

                    // Fills defaults only where fields are still empty: status "CR" with today's
                    // company date, test status "TD" and transaction type "PG"; values already on
                    // the form are kept.
                    if (String.IsNullOrEmpty(testPool.U_Status))
                    {
                        testPool.U_Status = "CR";
                        // GetCompanyDate is used here, while the status combo stamps U_Created
                        // with GetCompanyDateTime.
                        testPool.U_Created = ConnectionHolder.GetCompanyDate();
                    }

                    if (String.IsNullOrEmpty(testPool.U_TestStatus))
                    {
                        testPool.U_TestStatus = "TD";
                    }

                    if (String.IsNullOrEmpty(testPool.U_TransType))
                    {
                        testPool.U_TransType = "PG";
                    }

                    testPool.LoadToForm(form);
                    // After the pool is written back, the form's controls are adjusted to the
                    // chosen protocol.
                    FormTools.SetControlsOnQCTestPoolForm(form, testPool);
                }
                catch (Exception ex)
                {
                    // The user sees a refresh error on the status bar in addition to the
                    // registered error.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "WhsCodTbx")
            {
                IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                testPool.LoadFromForm(form);
                try
                {
                    form.Freeze(true);
                    // The bin field is enabled only when ItemUtils.CkeckBinEbabledWarehouse
                    // returns true for the pool's warehouse.
                    form.Items.Item("BinCodTbx").Enabled = ItemUtils.CkeckBinEbabledWarehouse(String.Empty, testPool.U_WhsCode);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Re-lays out the form after a resize and then places buttons "1" and "2" below the
        /// "rectangle" item.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper flags the event to be skipped, nothing is moved.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The layout resizer runs only for a visible form; the button placement below runs
            // either way.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }

            Items items = form.Items;
            Item Item_1 = items.Item("1");
            Item Item_2 = items.Item("2");
            Item RectItem = items.Item("rectangle");
            try
            {
                form.Freeze(true);
                // The buttons sit 23 units under the rectangle's bottom edge: with Top 300 and
                // Height 100 both buttons get Top 423.
                int SpaceBetweenMtemAndRectangle = 23;
                int top_value = RectItem.Top + RectItem.Height + SpaceBetweenMtemAndRectangle;
                Item_1.Top = top_value;
                Item_2.Top = top_value;
            }
            finally
            {
                // The form is unfrozen first and the item wrappers are then released in the
                // reverse order they were obtained.
                form.Freeze(false);
                Memory.ReleaseComObject(RectItem);
                Memory.ReleaseComObject(Item_2);
                Memory.ReleaseComObject(Item_1);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// Copies the first selected row (index 0) of a closed choose-from-list into the pool.
        /// Nothing happens when the list returned no selection or zero rows. After writing back, a
        /// form not in add mode is switched to update mode so the change is treated as an unsaved
        /// edit.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                if (cfl_Event.SelectedObjects != null)
                {
                    if (cfl_Event.SelectedObjects.Rows.Count > 0)
                    {
                        if (cfl_Event.ChooseFromListUID == "CFL_TestProtocolNo")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            // The protocol comes from column "U_TestPrclCode", and the same
                            // defaults as in OnValidateAfter are applied when status, test status
                            // or transaction type are empty.
                            pool.U_TestProtocolNo = cfl_Event.SelectedObjects.GetValue("U_TestPrclCode", 0);
                            if (String.IsNullOrEmpty(pool.U_Status))
                            {
                                pool.U_Status = "CR";
                                pool.U_Created = ConnectionHolder.GetCompanyDate();
                            }

                            if (String.IsNullOrEmpty(pool.U_TestStatus))
                            {
                                pool.U_TestStatus = "TD";
                            }

                            if (String.IsNullOrEmpty(pool.U_TransType))
                            {
                                pool.U_TransType = "PG";
                            }

                            pool.LoadToForm(form);
                            // Controls are adjusted to the newly chosen protocol, just as after a
                            // typed protocol number.
                            FormTools.SetControlsOnQCTestPoolForm(form, pool);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_ItemCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            // Only the item code is copied; other item-dependent fields on the
                            // pool are left as they were.
                            pool.U_ItemCode = cfl_Event.SelectedObjects.GetValue("ItemCode", 0);
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_WarehouseCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            pool.U_WhsCode = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                            // The current bin is kept only if it exists in the new warehouse; for
                            // example a bin that is not found in the chosen warehouse is cleared
                            // to "".
                            if (!ItemUtils.BinLocationExists(string.Empty, pool.U_WhsCode, pool.U_BinCode))
                                pool.U_BinCode = "";
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_BinCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            pool.U_BinCode = cfl_Event.SelectedObjects.GetValue("BinCode", 0);
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_ComplaintNo")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            // Besides the complaint number, its DocEntry, DocNum and series name
                            // are copied into the display fields of the pool.
                            pool.U_ComplaintNo = cfl_Event.SelectedObjects.GetValue("U_ComplaintNo", 0);
                            pool.DS_ComplaintDocEntry = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            pool.DS_ComplaintDocNo = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // The complaint series name is looked up by series id under object
                            // code "DORBEFEN_Complaint".
                            pool.DS_ComplaintSeries = this.GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), "DORBEFEN_Complaint");
                            // DS_ComplaintNo holds the text form of the stored complaint number,
                            // so a number of 42 shows as "42".
                            pool.DS_ComplaintNo = pool.U_ComplaintNo.ToString();
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_ProjectCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            pool.U_PrjCode = cfl_Event.SelectedObjects.GetValue("PrjCode", 0);
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_InspectorCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            // The inspector code and the table Code of the chosen row are both
                            // stored; the Code is what the display field DS_InspectorTableCode
                            // holds.
                            pool.U_InsCode = cfl_Event.SelectedObjects.GetValue("U_InsCode", 0);
                            pool.DS_InspectorTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_BusinessPartnerCode")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool pool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            pool.LoadFromForm(form);
                            // A new partner clears the selected order and operation, because the
                            // transaction document list is filtered by U_BpCode and the previous
                            // choice may not belong to this partner.
                            pool.U_BpCode = cfl_Event.SelectedObjects.GetValue("CardCode", 0);
                            pool.U_MnfOrder = 0;
                            pool.U_MnfOprCode = string.Empty;
                            pool.DS_ManufacturingDocNum = string.Empty;
                            pool.DS_ManufacturingOperationName = string.Empty;
                            pool.DS_ManufacturingOperationStatus = string.Empty;
                            pool.DS_ManufacturingOperationTableCode = string.Empty;
                            pool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_ManOrderDocNum")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool qualityControlTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            qualityControlTestPoolControl.LoadFromForm(form);
                            // The order's DocEntry is the stored key; DocNum and the series name,
                            // looked up under object code "DORBEFEN_ManufacOrd", are only for
                            // display.
                            qualityControlTestPoolControl.U_MnfOrder = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            qualityControlTestPoolControl.DS_ManufacturingDocNum = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            qualityControlTestPoolControl.DS_ManufacturingSeries = GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), "DORBEFEN_ManufacOrd");
                            // The operation is cleared only when the field reports a change.
                            if (itemEvent.ItemChanged)
                            {
                                qualityControlTestPoolControl.U_MnfOprCode = String.Empty;
                            }
                            // Batch and lot belong to the previous order, so they are cleared and
                            // the batch and lot combos are rebuilt for the new one.
                            qualityControlTestPoolControl.U_BatchNumber = "";
                            qualityControlTestPoolControl.U_LotNumber = "";
                            qualityControlTestPoolControl.LoadToForm(form);
                            QualityControlTestPoolTools.RefreshDocumentBatchLotComboBoxes(form);
                            if (qualityControlTestPoolControl.U_ParamsFromQPlan == YesNoType.Yes)
                            {
                                FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPoolControl);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_GoodsReceiptPO" ||
                        cfl_Event.ChooseFromListUID == "CFL_GoodsReceipt" ||
                        cfl_Event.ChooseFromListUID == "CFL_PickReceipt" ||
                        cfl_Event.ChooseFromListUID == "CFL_PurchaseOrder" ||
                        cfl_Event.ChooseFromListUID == "CFL_APInvoice" ||
                        cfl_Event.ChooseFromListUID == "CFL_SalesOrder" ||
                        cfl_Event.ChooseFromListUID == "CFL_Delivery" ||
                        cfl_Event.ChooseFromListUID == "CFL_ARInvoice" ||
                        cfl_Event.ChooseFromListUID == "CFL_StockTransfer")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool qualityControlTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            qualityControlTestPoolControl.LoadFromForm(form);
                            qualityControlTestPoolControl.U_MnfOrder = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            qualityControlTestPoolControl.DS_ManufacturingDocNum = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            qualityControlTestPoolControl.DS_ManufacturingSeries = this.GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(qualityControlTestPoolControl.U_TransType).DocumentType);
                            // The operation code is cleared unconditionally here, so a new
                            // transaction document always drops the previous operation.
                            qualityControlTestPoolControl.U_MnfOprCode = String.Empty;
                            if (itemEvent.ItemChanged)
                            {
                                qualityControlTestPoolControl.U_MnfOprCode = String.Empty;
                            }
                            // As with manufacturing orders, batch and lot are cleared and their
                            // combos refreshed for the chosen document.
                            qualityControlTestPoolControl.U_BatchNumber = "";
                            qualityControlTestPoolControl.U_LotNumber = "";
                            qualityControlTestPoolControl.LoadToForm(form);
                            QualityControlTestPoolTools.RefreshDocumentBatchLotComboBoxes(form);
                            if (qualityControlTestPoolControl.U_ParamsFromQPlan == YesNoType.Yes)
                            {
                                FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPoolControl);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_MnfOper")
                        {
                            Form form = itemEvent.CurrentForm;
                            IQualityControlTestPool qualityControlTestPoolControl = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            qualityControlTestPoolControl.LoadFromForm(form);
                            // The operation code is stored and its name is resolved through
                            // Technology.GetOperationName for display.
                            qualityControlTestPoolControl.U_MnfOprCode = cfl_Event.SelectedObjects.GetValue("U_OprCode", 0);
                            qualityControlTestPoolControl.DS_ManufacturingOperationName = Technology.GetOperationName(string.Empty, cfl_Event.SelectedObjects.GetValue("U_OprCode", 0));
                            qualityControlTestPoolControl.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// When the form's status changes, these display-only user data sources are emptied so that
        /// values from the previous record do not stay on screen.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // Any error is ignored; if one data source is missing, the ones after it in this list
            // are not cleared.
            try
            {
                var form = menuEvent.CurrentForm;
                form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("UsdCntDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TPrlTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("CmplNoDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("InspTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NInsTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NcSerDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfDNmDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfONmDs").ValueEx = string.Empty;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Receives the row picked in the revision data selector opened by OnChooseFromListBefore
        /// and writes it to the pool's revision code.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {

            // Acts only if a selection is pending in DataSelectorHolder and the target form is a
            // pool form.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_QCPool")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    if (data.Count > 0)
                    {
                        // Only the entry under the first key is used, and its "U_Code" value
                        // becomes U_RevCode; an empty result changes nothing.
                        if (data[data.Keys[0]].Count > 0)
                        {
                            IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                            testPool.LoadFromForm(form);
                            testPool.U_RevCode = (string)data[data.Keys[0]]["U_Code"];
                            testPool.LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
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
                finally
                {
                    // The selector and its holder are disposed in every case, even when nothing
                    // was chosen, so the next selection starts with cleared state.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }
        /// <summary>
        /// Lets BusinessPartnerRelationsForm react to the activation first, then checks the
        /// "ChildUID" user data source.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            try
            {
                string formActivateChildM = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").ValueEx;
                // When a child form UID is recorded, activation of this form is canceled and that
                // child is selected instead, which keeps it in front.
                if (!string.IsNullOrEmpty(formActivateChildM))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(formActivateChildM).Select();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only events from forms of type "DORBEFEN_QCPool" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCPool";
        }
        /// <summary>
        /// Returns the series name from table "NNM1" for the given object code and series id, or an
        /// empty string when no row matches; for example id 12 with "DORBEFEN_Complaint" gives that
        /// complaint series' name.
        /// </summary>
        private string GetSeriesName(int id, string type)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "NNM1";
            queryManager.SetSimpleResultFields(new String[] { "SeriesName" });
            queryManager.SetSimpleWhereFields(new String[] { "ObjectCode", "Series" });


            // The using block disposes the recordset on both return paths.
            using (CTRecordset rst = queryManager.ExecuteSimpleParameters(String.Empty, type, id))
            {
                if (rst.RecordCount == 0)
                    return string.Empty;

                return rst.Fields.Item("SeriesName").Value;
            }
        }
        /// <summary>
        /// Builds a single condition "WhsCode equals whsCode", wrapped in one opening and one
        /// closing bracket, for the bin location list.
        /// </summary>
        private static Conditions GetBinLocationConditions(string whsCode)
        {
            Conditions conditions = new Conditions();

            Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "WhsCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = whsCode;
            condition.BracketCloseNum = 1;

            return conditions;
        }
        /// <summary>
        /// The layout file path is built from the current working directory, so the resize
        /// information depends on the directory the process runs in.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityControlTestPool\DORBEFEN_QualityControlTestPoolForm.xml");
        }

        /// <summary>
        /// Static form of the TrsTypCmb branch for callers that hold only the form. itemChanged
        /// defaults to true, so the order, operation, partner and display fields are reset unless
        /// the caller passes false.
        /// </summary>
        internal static void TransactionTypeComboBoxSelectedAfter(Form form, bool itemChanged = true)
        {
            try
            {
                form.Freeze(true);
                // The pool is created from ObjectTypes.DORBEFEN_OQCPOL and loaded through
                // UIUDOBean rather than through the interface.
                IQualityControlTestPool qualityControlTestPool =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCPOL);
                ((ProcessForce.API.Core.UIUDOBean) qualityControlTestPool).LoadFromForm(form);
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                form.Items.Item("MnfOCdTbx").Enabled =
                    qualityControlTestPool.U_TransType == "MO";
                if (itemChanged)
                {
                    qualityControlTestPool.U_MnfOrder = 0;
                    qualityControlTestPool.U_MnfOprCode = "";
                    qualityControlTestPool.U_BpCode = "";
                    qualityControlTestPool.DS_ManufacturingDocNum = "";
                    qualityControlTestPool.DS_ManufacturingOperationName = "";
                    qualityControlTestPool.DS_ManufacturingOperationStatus = "";
                    qualityControlTestPool.DS_ManufacturingOperationTableCode = "";
                    qualityControlTestPool.DS_ManufacturingSeries = "";
                    ((ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPool) qualityControlTestPool)
                        .CalculateParametersFromQualityPlan();
                    ((ProcessForce.API.Core.UIUDOBean) qualityControlTestPool).LoadToForm(form);
                    if (qualityControlTestPool.U_ParamsFromQPlan == YesNoType.Yes)
                    {
                        FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPool);
                    }
                }

                // As in the combo handler, the series list, default series, link object and
                // document list are refreshed whether or not the type changed.
                QualityControlTestTools.RefreshDocumentSeriesComboBox(form, qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetDefaultSeriesForTransactionDocument(form,
                    qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetLinkObjectTransactionDocument(form, qualityControlTestPool.U_TransType);
                QualityControlTestTools.SetChooseFromListTransactionDocument(form, qualityControlTestPool.U_TransType);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
