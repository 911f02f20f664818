/*
 * Reacts to combo box selections on the "DORBEFEN_QCTest" form after the new value is applied.
 * Most branches follow one pattern: freeze the form, create a quality control test document
 * through the factory, fill it from the form, change fields or recompute statuses, write it back
 * to the form, and unfreeze in a finally block. Status combos stamp the company date into a
 * matching date field. Matrix expression and pass/fail columns recompute result status and font
 * colour for the edited row. The action button combo opens an NCMR form or starts stock transfers,
 * and the series combos refresh a document number or clear manufacturing links. Inside the try
 * blocks, errors are reported through ExceptionHandler or the status bar rather than rethrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Utilities;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbouiCOM;

using System;

using DocumentType = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools.DocumentType;
using TransferDirection = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools.TransferDirection;
using TransferType = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools.TransferType;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCTest")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Dispatches first on the item that raised the event and, for the test result and item
        /// property matrices, then on the column. Unmatched items fall through the outer switch and
        /// nothing happens.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "StatusCmb":
                    {
                        // The form is taken before the try so the finally block can always
                        // unfreeze it, even when loading or saving the document throws.
                        Form uiForm = itemEvent.CurrentForm;
                        try
                        {
                            uiForm.Freeze(true);
                            // The new document carries no data of its own; the next line copies
                            // the form's current values into it, including the status the user
                            // just picked.
                            IQualityControlTest2 statusChanged = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            ((UIUDOBean)statusChanged).LoadFromForm(uiForm);

                            // Only the date field matching the new status is stamped, and the
                            // others keep their values. For example, choosing Start sets U_Start
                            // to the company date and leaves an earlier U_Created untouched. A
                            // status not listed here changes no date.
                            switch (statusChanged.U_Status)
                            {
                                #region Date

                                case QCDocumentStatus.Created:
                                    statusChanged.U_Created = ConnectionHolder.GetCompanyDateTime();
                                    break;

                                case QCDocumentStatus.Start:
                                    statusChanged.U_Start = ConnectionHolder.GetCompanyDateTime();
                                    break;

                                case QCDocumentStatus.OnHold:
                                    statusChanged.U_OnHold = ConnectionHolder.GetCompanyDateTime();
                                    break;

                                case QCDocumentStatus.WaitingNcmr:
                                    statusChanged.U_WaitingNcmr = ConnectionHolder.GetCompanyDateTime();
                                    break;

                                case QCDocumentStatus.Closed:
                                    statusChanged.U_Closed = ConnectionHolder.GetCompanyDateTime();
                                    break;

                                    #endregion Date
                            }

                            ((UIUDOBean)statusChanged).LoadToForm(uiForm);
                            // Runs after the values are written back, so date availability is set
                            // on a form that already shows the new date.
                            FormTools.SetDatesAvailability(uiForm, statusChanged);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                        }
                        finally
                        {
                            uiForm.Freeze(false);
                        }
                        break;
                    }

                // Handles the test status combo with the same load, change and write-back pattern
                // as the status combo above.
                case "TstStsCmb":
                    {
                        Form uiForm = itemEvent.CurrentForm;
                        try
                        {
                            uiForm.Freeze(true);
                            IQualityControlTest2 teststatusChanged = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            ((UIUDOBean)teststatusChanged).LoadFromForm(uiForm);
                            // Pass and Fail both stamp the same U_PassFailDate. Any other test
                            // status leaves it unchanged, so moving away from Pass keeps the
                            // earlier date.
                            switch (teststatusChanged.U_TestStatus)
                            {
                                #region Date

                                case QCTestStatus.Pass:
                                case QCTestStatus.Fail:
                                    teststatusChanged.U_PassFailDate = ConnectionHolder.GetCompanyDateTime();
                                    break;
                            }

                            ((UIUDOBean)teststatusChanged).LoadToForm(uiForm);

                            #endregion Date

                            // This break leaves the case after a successful write-back; the
                            // finally block still runs, so the form is unfrozen. The later break
                            // is reached only after a caught exception.
                            break;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                        }
                        finally
                        {
                            uiForm.Freeze(false);
                        }
                        break;
                    }

                // Covers the test results matrix. The pass/fail and expression columns get their
                // own handling, and every other column only refreshes form data.
                case "QctTsRMtx":
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "pasFalCol":
                                {
                                    try
                                    {
                                        var uiForm = itemEvent.CurrentForm;
                                        // The whole document is loaded from the form, so statuses
                                        // are recomputed from every result line and not just the
                                        // edited row.
                                        IQualityControlTest2 qcSerieTests = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                        ((UIUDOBean)qcSerieTests).LoadFromForm(uiForm);
                                        // Statuses are recomputed on the loaded document before
                                        // the font colour of the edited row is set from them and
                                        // the values are written back.
                                        qcSerieTests.SetQCTestsStatus();
                                        FormTools.SetFontColorInMatrix(uiForm, qcSerieTests, FormTools.QCMatrixKind.Results, itemEvent.Row);

                                        ((UIUDOBean)qcSerieTests).LoadToForm(uiForm);

                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                                        break;
                                    }
                                }
                            case "exprCol":
                                {
                                    Form uiForm = itemEvent.CurrentForm;
                                    try
                                    {
                                        uiForm.Freeze(true);
                                        IQualityControlTest2 qcSerieTests = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                        ((UIUDOBean)qcSerieTests).LoadFromForm(uiForm);
                                        ((IUDOChildBean)qcSerieTests.TestResults).SetCurrentLine(itemEvent.Row - 1);
                                        // Any expression other than CTIN resets U_RangeValueTo to
                                        // 0, so only a CTIN line keeps a RangeValueTo value.
                                        if (!(qcSerieTests.TestResults.U_Expression == ConditionType.CTIN))
                                        {
                                            qcSerieTests.TestResults.U_RangeValueTo = 0;
                                        }
                                        (qcSerieTests.TestResults as QualityControlTestTestResults).SetResultStatus();
                                        // Editability of the value-to column and the font colour
                                        // are set for the edited row before the values go back to
                                        // the form.
                                        FormTools.Set_ValueTo_ColumnAsEditable(uiForm, qcSerieTests, FormTools.QCMatrixKind.Results, itemEvent.Row);
                                        FormTools.SetFontColorInMatrix(uiForm, qcSerieTests, FormTools.QCMatrixKind.Results, itemEvent.Row);
                                        ((UIUDOBean)qcSerieTests).LoadToForm(uiForm);
                                        break;
                                    }
                                    catch (Exception exc)
                                    {
                                        ExceptionHandler.RegisterError(exc.Message, showMessageBox: true, exc);
                                        break;
                                    }
                                    finally
                                    {
                                        uiForm.Freeze(false);
                                    }
                                }
                            default:
                                // Every column of this matrix other than pasFalCol and exprCol
                                // only triggers a data refresh.
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                    }

                // Mirrors the results matrix for the item properties matrix, using the
                // ItemProperties child lines and the QctProperties matrix kind.
                case "QctIPrMtx":
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "pasFalCol":
                                {
                                    Form uiForm = itemEvent.CurrentForm;
                                    try
                                    {
                                        uiForm.Freeze(true);
                                        IQualityControlTest2 qcSerieTests = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                        ((UIUDOBean)qcSerieTests).LoadFromForm(uiForm);
                                        qcSerieTests.SetQCTestsStatus();
                                        FormTools.SetFontColorInMatrix(uiForm, qcSerieTests, FormTools.QCMatrixKind.QctProperties, itemEvent.Row);

                                        ((UIUDOBean)qcSerieTests).LoadToForm(uiForm);
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                                        break;
                                    }
                                    finally
                                    {
                                        uiForm.Freeze(false);
                                    }
                                }
                            case "iprExpCol":
                                {
                                    Form uiForm = itemEvent.CurrentForm;
                                    try
                                    {
                                        uiForm.Freeze(true);
                                        IQualityControlTest2 qcSerieTests = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                        ((UIUDOBean)qcSerieTests).LoadFromForm(uiForm);
                                        ((IUDOChildBean)qcSerieTests.ItemProperties).SetCurrentLine(itemEvent.Row - 1);
                                        // A non-CTIN expression clears U_RangeValueTo to 0 before
                                        // the line's result status is recomputed.
                                        if (!(qcSerieTests.ItemProperties.U_Expression == ConditionType.CTIN))
                                        {
                                            qcSerieTests.ItemProperties.U_RangeValueTo = 0;
                                        }
                                        (qcSerieTests.ItemProperties as QualityControlTestItemProperties).SetResultStatus();
                                        FormTools.Set_ValueTo_ColumnAsEditable(uiForm, qcSerieTests, FormTools.QCMatrixKind.QctProperties, itemEvent.Row);
                                        FormTools.SetFontColorInMatrix(uiForm, qcSerieTests, FormTools.QCMatrixKind.QctProperties, itemEvent.Row);
                                        ((UIUDOBean)qcSerieTests).LoadToForm(uiForm);
                                        break;
                                    }
                                    catch (Exception exc)
                                    {
                                        ExceptionHandler.RegisterError(exc.Message, showMessageBox: true, exc);
                                        break;
                                    }
                                    finally
                                    {
                                        uiForm.Freeze(false);
                                    }
                                }
                            default:
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                    }

                // The switch on the column has no cases, so every column of this matrix reaches
                // the refresh call.
                case "QctRscMtx":
                    switch (itemEvent.ColUID)
                    {
                    }
                    QualityControlTestTools.RefreshDataForm(itemEvent);

                    break;

                // Handled the same way as the previous matrix: any column leads straight to a data
                // refresh.
                case "QctItmMtx":

                    switch (itemEvent.ColUID)
                    {
                    }
                    QualityControlTestTools.RefreshDataForm(itemEvent);

                    break;

                // Fills in the next document number for the chosen series.
                case "SeriesCmb":
                    {
                        Form uiForm = itemEvent.CurrentForm;
                        // In find mode the branch stops before touching the number box or freezing
                        // the form.
                        if (uiForm.Mode == BoFormMode.fm_FIND_MODE)
                            break;
                        try
                        {
                            uiForm.Freeze(true);
                            IQualityControlTest2 series = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            ((UIUDOBean)series).LoadFromForm(uiForm);

                            var docId = uiForm.Items.Item("SeriesTbx").Specific as EditText;
                            // The series comes from the document just loaded from the form, so it
                            // is the one the user just selected. If the tool returns 1045, the
                            // SeriesTbx box shows "1045".
                            int newDocNum = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_QCTest", series.Series);
                            docId.Value = newDocNum.ToString();
                            break;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                            break;
                        }
                        finally
                        {
                            uiForm.Freeze(false);
                        }
                    }

                // Acts only when the selection actually changed.
                case "YoCnAlBtn":
                    if (!itemEvent.ItemChanged)
                        break;
                    Form uiForm2 = itemEvent.CurrentForm;
                    // The button combo is fetched before the try so the finally block can reset
                    // its caption whatever path the code takes.
                    ButtonCombo cmb = uiForm2.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                    try
                    {
                        // The selected value is trimmed and then compared exactly with the action
                        // codes below. A value that matches no case does nothing.
                        string toDo = cmb.Selected.Value.Trim();
                        switch (toDo)
                        {
                            case "NC":
                                try
                                {
                                    IQualityControlTest2 qcSerieTests = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                    ((UIUDOBean)qcSerieTests).LoadFromForm(uiForm2);
                                    // A positive NCMR number means one already exists for this
                                    // test, so a message is shown and nothing more happens.
                                    if (qcSerieTests.U_NcmrNo > 0)
                                    {
                                        StatusBarTools.DisplayMessage("DORBEFEN_QCTest_AlreadyCreatedNCMRError");
                                        break;
                                    }
                                    // All of these must hold to open the NCMR form: U_Ncmr is "Y",
                                    // an NCMR inspector code is set, and the form is neither in
                                    // add nor in update mode. Otherwise the create error message
                                    // is shown.
                                    if (qcSerieTests.U_Ncmr == "Y" && !string.IsNullOrEmpty(qcSerieTests.U_NcmrInsCode) && uiForm2.Mode != BoFormMode.fm_ADD_MODE && uiForm2.Mode != BoFormMode.fm_UPDATE_MODE)
                                    {
                                        // These static values on QualityControlTestForm are all
                                        // set before the dispatch, so they are already in place
                                        // when the "DORBEFEN_ONTR" form is loaded with a null
                                        // argument.
                                        Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsTriggeredFromQcTest = true;
                                        Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.QcTestDocumentEntry = qcSerieTests.DocEntry;
                                        Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.Series = string.Empty;
                                        Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.NcmrInspectorCode = qcSerieTests.U_NcmrInsCode;
                                        Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid = uiForm2.UniqueID;

                                        FormDispatcher.Dispatch("DORBEFEN_ONTR").LoadForm(null);
                                    }
                                    else
                                    {
                                        StatusBarTools.DisplayMessage("DORBEFEN_QCTest_CreateNCMRError");
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                                    break;
                                }
                            // The code picks the transfer arguments. A three-letter prefix (STA,
                            // TRA) gives SIMPLE and a two-letter prefix (ST, TR) gives
                            // MANUFACTURING. ST or STA maps to DocumentType.ST and TR or TRA to
                            // TR. "->QcWhs" means SOURCE and "<-QcWhs" means DESTINATION. For
                            // example, "TR<-QcWhs" becomes TR, DESTINATION, MANUFACTURING.
                            case "STA->QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.ST, TransferDirection.SOURCE, TransferType.SIMPLE);
                                break;

                            case "TRA->QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.TR, TransferDirection.SOURCE, TransferType.SIMPLE);
                                break;

                            case "STA<-QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.ST, TransferDirection.DESTINATION, TransferType.SIMPLE);
                                break;

                            case "TRA<-QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.TR, TransferDirection.DESTINATION, TransferType.SIMPLE);
                                break;

                            case "ST->QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.ST, TransferDirection.SOURCE, TransferType.MANUFACTURING);
                                break;

                            case "TR->QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.TR, TransferDirection.SOURCE, TransferType.MANUFACTURING);
                                break;

                            case "ST<-QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.ST, TransferDirection.DESTINATION, TransferType.MANUFACTURING);
                                break;

                            case "TR<-QcWhs":
                                CreateTransfer(itemEvent, toDo, DocumentType.TR, TransferDirection.DESTINATION, TransferType.MANUFACTURING);
                                break;
                        }
                        break;
                    }
                    catch (API.Core.UDOException udo)
                    {
                        // The UDOException catch comes before the general Exception catch, so its
                        // message goes only to the status bar as a medium-length error, without
                        // the message box shown for other exceptions.
                        ConnectionHolder.Application.StatusBar.SetText(udo.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        break;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showMessageBox: true, ex);
                        break;
                    }
                    finally
                    {
                        // The caption is restored to the translated "DORBEFEN_QCTest_YouCanAlso"
                        // text after every action, success or failure, so the button does not keep
                        // showing the chosen action.
                        cmb.Caption = Translation.GetTranslatedMessage("DORBEFEN_QCTest_YouCanAlso");
                    }
                case "TrsTypCmb":
                    // Passes the current form and whether the value changed. This branch has no
                    // try block of its own, so any exception from the call is not caught here.
                    TransactionTypeComboBoxSelectedAfter(itemEvent.CurrentForm, itemEvent.ItemChanged);
                    break;

                // Handles the manufacturing series combo, clearing the old manufacturing links
                // when a different series is chosen.
                case "MnfSerCmb":
                    {
                        Form uiForm = itemEvent.CurrentForm;
                        try
                        {
                            uiForm.Freeze(true);
                            IQualityControlTest2 manufacturingSerie = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            ((UIUDOBean)manufacturingSerie).LoadFromForm(uiForm);
                            // The selected series is read before the reset, because the write-back
                            // below does not carry it; it is stored separately afterwards.
                            string seriesStr = (uiForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value;
                            // Nothing changes unless the selection changed. When it did, the
                            // manufacturing order becomes 0 and the operation code and
                            // manufacturing display fields become empty, so no order from the
                            // previous series stays linked.
                            if ((itemEvent.ItemChanged))
                            {
                                manufacturingSerie.U_MnfOrder = 0;
                                manufacturingSerie.U_MnfOprCode = "";
                                manufacturingSerie.DS_ManufacturingDocNum = "";
                                manufacturingSerie.DS_ManufacturingOperationName = "";
                                manufacturingSerie.DS_ManufacturingOperationStatus = "";
                                manufacturingSerie.DS_ManufacturingOperationTableCode = "";
                                manufacturingSerie.DS_ManufacturingSeries = "";
                                ((UIUDOBean)manufacturingSerie).LoadToForm(uiForm);
                                // The chosen series goes into the TrMfSerDs user data source only
                                // after the cleared values are written back, so it is the last
                                // value stored for this selection.
                                uiForm.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = seriesStr;
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                            break;
                        }
                        finally
                        {
                            uiForm.Freeze(false);
                        }
                    }
            }
        }
    }
}
