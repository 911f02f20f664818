/*
 * Reacts after a combo box, or a combo column in a matrix, changes on the quality control test
 * form, and picks its work by the item's UID. Most branches make the same round trip. They freeze
 * the form, create an IQualityControlTest2 through the factory and fill it with LoadFromForm. They
 * then change fields or item states, write the bean back with LoadToForm and unfreeze in a finally
 * block. Status combos stamp the matching date with the company date and time, and matrix columns
 * recompute pass/fail state or range fields. The series, transaction type and "You can also"
 * combos handle document numbering, reset dependent manufacturing fields, start an NCMR, open the
 * scan form or create transfers to or from the QC warehouse. Most branches catch their own errors
 * and pass them to ExceptionHandler rather than letting them leave the event.
 */
using SAPbouiCOM;
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using static CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        #region ItemEvents
        /// <summary>
        /// Runs after the selection has already been applied to the item, so the branches read the
        /// new value back from the form or the bean instead of from the event. Item UIDs not listed
        /// in the switch are ignored.
        /// </summary>
        public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
        {

            var itemUid = itemEvent.ItemUID;

            switch (itemUid)
            {
                #region StatusCombo
                // Each status enables only its own date field, disables the other four and stamps
                // the matching date. For example, picking "OH" leaves only OnHDatTbx enabled and
                // sets U_OnHold to the current company date and time. A status other than the five
                // listed changes no item state and stamps nothing, but the bean is still written
                // back to the form.
                case "StatusCmb":
                    Form form = itemEvent.CurrentForm;
                    IQualityControlTest2 udoBean;
                    try
                    {
                        // Freezing suspends redrawing while several items change. The finally
                        // block unfreezes even when loading fails; otherwise the form would stay
                        // frozen.
                        form.Freeze(true);
                        udoBean = UdoFactoryClass.CreateDocument<IQualityControlTest2>();

                        // The bean is filled from the form so that U_Status holds the value just
                        // selected in the combo.
                        udoBean.LoadFromForm(form, true);

                        string status = udoBean.U_Status;

                        switch (status)
                        {
                            case "CR":
                                form.Items.Item("CrdDatTbx").Enabled = true;
                                form.Items.Item("StrDatTbx").Enabled = false;
                                form.Items.Item("OnHDatTbx").Enabled = false;
                                form.Items.Item("WtNDatTbx").Enabled = false;
                                form.Items.Item("CldDatTbx").Enabled = false;
                                // The company date and time is used, not the local clock.
                                // Selecting the same status again replaces the earlier stamp with
                                // a new one.
                                udoBean.U_Created = ConnectionHolder.GetCompanyDateTime();
                                break;

                            case "ST":
                                form.Items.Item("CrdDatTbx").Enabled = false;
                                form.Items.Item("StrDatTbx").Enabled = true;
                                form.Items.Item("OnHDatTbx").Enabled = false;
                                form.Items.Item("WtNDatTbx").Enabled = false;
                                form.Items.Item("CldDatTbx").Enabled = false;
                                udoBean.U_Start = ConnectionHolder.GetCompanyDateTime();
                                break;

                            case "OH":
                                form.Items.Item("CrdDatTbx").Enabled = false;
                                form.Items.Item("StrDatTbx").Enabled = false;
                                form.Items.Item("OnHDatTbx").Enabled = true;
                                form.Items.Item("WtNDatTbx").Enabled = false;
                                form.Items.Item("CldDatTbx").Enabled = false;
                                udoBean.U_OnHold = ConnectionHolder.GetCompanyDateTime();
                                break;

                            case "WN":
                                form.Items.Item("CrdDatTbx").Enabled = false;
                                form.Items.Item("StrDatTbx").Enabled = false;
                                form.Items.Item("OnHDatTbx").Enabled = false;
                                form.Items.Item("WtNDatTbx").Enabled = true;
                                form.Items.Item("CldDatTbx").Enabled = false;
                                udoBean.U_WaitingNcmr = ConnectionHolder.GetCompanyDateTime();
                                break;

                            case "CL":
                                form.Items.Item("CrdDatTbx").Enabled = false;
                                form.Items.Item("StrDatTbx").Enabled = false;
                                form.Items.Item("OnHDatTbx").Enabled = false;
                                form.Items.Item("WtNDatTbx").Enabled = false;
                                form.Items.Item("CldDatTbx").Enabled = true;
                                udoBean.U_Closed = ConnectionHolder.GetCompanyDateTime();
                                break;
                        }

                        // Without this write-back the new date would stay in the bean and never
                        // reach the form.
                        udoBean.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;
                #endregion

                #region TestStatusCombo
                // Only "PS" and "FL" stamp U_PassFailDate. Any other test status just writes the
                // loaded bean back unchanged.
                case "TstStsCmb":
                    Form form1 = itemEvent.CurrentForm;
                    IQualityControlTest2 udoBean1;
                    try
                    {
                        form1.Freeze(true);
                        udoBean1 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();

                        udoBean1.LoadFromForm(form1, true);

                        // itemUid is reused to hold the test status. The outer switch has already
                        // been decided, so this does not affect which branch runs.
                        itemUid = udoBean1.U_TestStatus;

                        switch (itemUid)
                        {
                            case "PS":
                            case "FL":
                                udoBean1.U_PassFailDate = ConnectionHolder.GetCompanyDateTime();
                                break;
                        }

                        udoBean1.LoadToForm(form1);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form1.Freeze(false);
                    }
                    break;
                #endregion

                #region TestResults
                // In the test result matrix the changed column decides the work. Columns other
                // than the two handled fall through to RefreshDataForm.
                case "QctTsRMtx":
                    Form form2;
                    string colUid = itemEvent.ColUID;

                    switch (colUid)
                    {
                        case "pasFalCol":
                            //Update pass/fail
                            form2 = itemEvent.CurrentForm;
                            try
                            {
                                IQualityControlTest2 udoBean2 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                                udoBean2.LoadFromForm(form2, true);

                                // SetQCTestsStatus works on the data just loaded from the form, so
                                // it must run after LoadFromForm and before the row is coloured
                                // and the bean is written back.
                                udoBean2.SetQCTestsStatus();


                                // Only the changed row, itemEvent.Row, is passed for colouring.
                                FormTools.ColorQCTestFormTestPropertyMatrix(form2, udoBean2, itemEvent.Row);

                                udoBean2.LoadToForm(form2);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            break;
                        case "exprCol":
                            //-----------Update value to into and from------------
                            form2 = itemEvent.CurrentForm;
                            try
                            {
                                form2.Freeze(true);
                                IQualityControlTest2 udoBean2 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                                udoBean2.LoadFromForm(form2, true);

                                // Matrix rows start at 1 while bean lines are addressed from zero,
                                // so row 3 selects line index 2.
                                udoBean2.TestResults.SetCurrentLine(itemEvent.Row - 1);
                                // Only a Between expression uses an upper bound. For any other
                                // expression U_RangeValueTo is set to 0, so a value left from an
                                // earlier Between choice is not kept.
                                if (udoBean2.TestResults.U_Expression != ConditionType.Between)
                                {
                                    udoBean2.TestResults.U_RangeValueTo = 0;
                                }

                                // The helper receives the matrix UID, the line's expression, a
                                // numeric argument (6 for this matrix, 8 for item properties) and
                                // the row, and sets which cells of that row can be edited.
                                QualityControlTools.SetExpressionEditableState(form2, "QctTsRMtx", udoBean2.TestResults.U_Expression, 6, itemEvent.Row);

                                udoBean2.LoadToForm(form2);

                                // Takes only the form and row, and runs after LoadToForm, so it
                                // sees the cleared upper bound rather than the old one.
                                QualityControlTestTools.SetTestPropertiesLineResultStatus(form2, itemEvent.Row);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                form2.Freeze(false);
                            }
                            break;
                        default:
                            QualityControlTestTools.RefreshDataForm(itemEvent);
                            break;
                    }
                    break;
                #endregion

                #region ItemProperties
                // form2 and colUid are declared in the test results section. C# switch sections
                // share one scope, so here they are reassigned rather than redeclared. The
                // handling mirrors the test result matrix but uses the ItemProperties lines and
                // the item-property colouring and status helpers.
                case "QctIPrMtx":
                    //Update pass/fail
                    form2 = itemEvent.CurrentForm;
                    colUid = itemEvent.ColUID;

                    switch (colUid)
                    {
                        case "pasFalCol":
                            try
                            {
                                form2.Freeze(true);

                                IQualityControlTest2 udoBean2 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                                udoBean2.LoadFromForm(form2, true);

                                // As in the test result matrix, the status is recalculated on the
                                // loaded bean before the changed row is coloured and the bean is
                                // written back.
                                udoBean2.SetQCTestsStatus();

                                FormTools.ColorQCTestFormItemPropertyMatrix(form2, udoBean2, itemEvent.Row);

                                udoBean2.LoadToForm(form2);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                form2.Freeze(false);
                            }
                            break;
                        case "iprExpCol":
                            //-----------Update value to into and from------------
                            form2 = itemEvent.CurrentForm;
                            try
                            {
                                form2.Freeze(true);
                                IQualityControlTest2 udoBean2 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                                udoBean2.LoadFromForm(form2, true);

                                // Applies the same shift from the 1-based matrix row to a
                                // zero-based line, here on the ItemProperties lines.
                                udoBean2.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                if (udoBean2.ItemProperties.U_Expression != ConditionType.Between)
                                {
                                    udoBean2.ItemProperties.U_RangeValueTo = 0;
                                }

                                QualityControlTools.SetExpressionEditableState(form2, "QctIPrMtx", udoBean2.ItemProperties.U_Expression, 8, itemEvent.Row);

                                udoBean2.LoadToForm(form2);

                                // Runs last, on the form after LoadToForm, so the line status
                                // reflects any cleared upper bound.
                                QualityControlTestTools.SetItemPropertiesLineResultStatus(form2, itemEvent.Row);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                form2.Freeze(false);
                            }
                            break;
                        default:
                            QualityControlTestTools.RefreshDataForm(itemEvent);
                            break;
                    }
                    break;
                #endregion

                #region Resources
                // The resource and work order matrices have no column-specific logic. Every combo
                // change in them only calls RefreshDataForm. The column UID is read but is not
                // passed on.
                case "QctRscMtx":
                    colUid = itemEvent.ColUID;
                    QualityControlTestTools.RefreshDataForm(itemEvent);
                    break;
                #endregion

                #region WorkOrders
                case "QctItmMtx":
                    colUid = itemEvent.ColUID;
                    QualityControlTestTools.RefreshDataForm(itemEvent);
                    break;
                #endregion

                #region DocumentSeries
                // Fills the document number text box with the next number for the chosen series.
                // In find mode the branch exits before freezing and generates no number.
                case "SeriesCmb":
                    Form form3 = itemEvent.CurrentForm;
                    IQualityControlTest2 udoBean3;

                    if (form3.Mode == BoFormMode.fm_FIND_MODE)
                        break;

                    try
                    {
                        form3.Freeze(true);
                        udoBean3 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                        // Unlike the other branches, LoadFromForm is called without the second
                        // argument. Only Series is then used: the number GetNextDocumentNumber
                        // returns for it is written to SeriesTbx as text, not through the bean.
                        udoBean3.LoadFromForm(form3);

                        ((EditText)form3.Items.Item("SeriesTbx").Specific).Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_QCTest", udoBean3.Series).ToString();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form3.Freeze(false);
                    }
                    break;
                #endregion

                #region YouCanAlsoButtonCombo
                // Events without ItemChanged set are ignored, so only an actual new selection in
                // the button combo triggers an action.
                case "YoCnAlBtn":
                    if (itemEvent.ItemChanged != true)
                        break;

                    Form form4 = itemEvent.CurrentForm;
                    ButtonCombo buttonCombo = ((ButtonCombo)form4.Items.Item("YoCnAlBtn").Specific);
                    try
                    {

                        // The selected option's value is trimmed before matching, and itemUid is
                        // reused to hold it.
                        itemUid = buttonCombo.Selected.Value.Trim();

                        switch (itemUid)
                        {
                            // An NCMR is started only when none exists yet (U_NcmrNo <= 0), U_Ncmr
                            // is "Y" and an inspector code is set. Otherwise a translated status
                            // bar message names the failed condition. When all three hold but the
                            // form is in add or update mode, nothing happens and no message is
                            // shown.
                            case "NC":

                                try
                                {
                                    //Create the UDO
                                    udoBean = UdoFactoryClass.CreateDocument<IQualityControlTest2>();

                                    //Reade the documemt from form.
                                    udoBean.LoadFromForm(form4);
                                    //If the NCMR is not created then open NCMR form.
                                    if (udoBean.U_NcmrNo <= 0)
                                    {
                                        //get the document number and the form uid
                                        //Send the parameter to the NCMRForm
                                        if (udoBean.U_Ncmr == "Y" && !string.IsNullOrEmpty(udoBean.U_NcmrInsCode))
                                        {
                                            if (form4.Mode != BoFormMode.fm_ADD_MODE && form4.Mode != BoFormMode.fm_UPDATE_MODE)
                                            {
                                                // The NCMR context goes through static members of
                                                // QualityControlTestForm, all set before the
                                                // dispatch call. Series is set to an empty string,
                                                // and FormUid records which QC test form started the
                                                // request.
                                                QualityControlTestForm.IsTriggeredFromQcTest = true;
                                                QualityControlTestForm.QcTestDocumentEntry = udoBean.DocEntry;
                                                QualityControlTestForm.Series = string.Empty;
                                                QualityControlTestForm.NcmrInspectorCode = udoBean.U_NcmrInsCode;
                                                QualityControlTestForm.FormUid = form4.UniqueID;
                                                FormDispatcher.Dispatch("DORBEFEN_ONTR").LoadForm();
                                            }
                                        }
                                        else
                                            StatusBarTools.DisplayMessage("DORBEFEN_QCTest_CreateNCMRError");
                                    }
                                    else
                                    {
                                        StatusBarTools.DisplayMessage("DORBEFEN_QCTest_AlreadyCreatedNCMRError");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                }
                                break;
                            // All four scan options call the same CallScanForm with no arguments,
                            // so the chosen type and direction are not passed on from here.
                            case "STA->QcWhs":
                                    QualityControlTestScanForm.CallScanForm(); //Scan
                                break;
                            case "TRA->QcWhs":
                                 QualityControlTestScanForm.CallScanForm(); //Scan
                            break;
                            case "STA<-QcWhs":
                                 QualityControlTestScanForm.CallScanForm(); //Scan
                            break;
                            case "TRA<-QcWhs":
                                    QualityControlTestScanForm.CallScanForm(); //Scan
                            break;
                            // Each transfer option first requires a selected document series.
                            // Without one, a translated exception is thrown, caught by the general
                            // catch below and displayed. The four options differ only in document
                            // type (stock taking or transfer) and direction (to or from the QC
                            // warehouse), and all use the manufacturing transfer type.
                            case "ST->QcWhs":
                                    if (string.IsNullOrEmpty(((ComboBox)form4.Items.Item("SeriesCmb").Specific).Selected.Value))
                                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_QCTest_SelectSeriesForTransactionError")); 
                                CreateTransfer(itemEvent, DocumentType.StockTaking, TransferDirection.ToQCWarehouse, TransferType.Manufacturing);
                                break;
                            case "TR->QcWhs":
                                    if (string.IsNullOrEmpty(((ComboBox)form4.Items.Item("SeriesCmb").Specific).Selected.Value))
                                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_QCTest_SelectSeriesForTransactionError")); 

                                    CreateTransfer(itemEvent, DocumentType.Transfer, TransferDirection.ToQCWarehouse, TransferType.Manufacturing);
                                break;
                            case "ST<-QcWhs":
                                    if (string.IsNullOrEmpty(((ComboBox)form4.Items.Item("SeriesCmb").Specific).Selected.Value))
                                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_QCTest_SelectSeriesForTransactionError")); 

                                    CreateTransfer(itemEvent, DocumentType.StockTaking, TransferDirection.FromQCWarehouse, TransferType.Manufacturing);
                                    break;
                            case "TR<-QcWhs":
                                    if (string.IsNullOrEmpty(((ComboBox)form4.Items.Item("SeriesCmb").Specific).Selected.Value))
                                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_QCTest_SelectSeriesForTransactionError")); 

                                CreateTransfer(itemEvent, DocumentType.Transfer, TransferDirection.FromQCWarehouse, TransferType.Manufacturing);
                                break;
                        }
                    }
                    //Created for displaying error message
                    catch (CylaLia.ProcessForce.API.Core.UDOException udoException)
                    {
                        // UDOException is caught before the general handler, so its message goes
                        // straight to the status bar as a medium-length error and skips
                        // RegisterErrorAndDisplay.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(udoException.Message, BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        // All other errors, including the missing-series exceptions above, are
                        // registered and displayed.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The caption is restored in finally, so the combo shows its translated
                        // label again instead of the chosen option, whether or not the action
                        // succeeded.
                        buttonCombo.Caption =
                            Translation.GetTranslatedMessage("DORBEFEN_QCTest_YouCanAlso");
                    }
                    break;
                #endregion

                #region TransactionTypeCombo

                // Changing the transaction type reconfigures the manufacturing fields, and the
                // series, link and choose-from-list settings, for the selected type.
                case "TrsTypCmb":
                    Form form5 = itemEvent.CurrentForm;
                    IQualityControlTest2 udoBean5;
                    try
                    {
                        form5.Freeze(true);

                        udoBean5 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                        udoBean5.LoadFromForm(form5, true);

                        // The manufacturing series combo and document number box are always
                        // enabled, but the operation code box only when the type is "MO".
                        form5.Items.Item("MnfSerCmb").Enabled = true;
                        form5.Items.Item("MnfDcNTbx").Enabled = true;
                        form5.Items.Item("MnfOCdTbx").Enabled = udoBean5.U_TransType == "MO";

                        // Dependent values are cleared only on a real change, so an order,
                        // operation or business partner chosen under the previous type is not
                        // kept. Without a change the bean is not written back and the form keeps
                        // its values.
                        if (itemEvent.ItemChanged)
                        {
                            udoBean5.U_MnfOrder = 0;
                            udoBean5.U_MnfOprCode = "";
                            udoBean5.U_BpCode = "";
                            udoBean5.DS_ManufacturingDocNum = "";
                            udoBean5.DS_ManufacturingOperationName = "";
                            udoBean5.DS_ManufacturingOperationStatus = "";
                            udoBean5.DS_ManufacturingOperationTableCode = "";
                            udoBean5.DS_ManufacturingSeries = "";

                            udoBean5.LoadToForm(form5);
                        }

                        // These four helpers run on every selection, changed or not, and each is
                        // keyed on U_TransType. The default series is set only after the series
                        // combo has been refreshed for that type.
                        QualityControlTestTools.RefreshDocumentSeriesComboBox(form5, udoBean5.U_TransType);
                        QualityControlTestTools.SetDefaultSeriesForTransactionDocument(form5, udoBean5.U_TransType);
                        QualityControlTestTools.SetLinkObjectTransactionDocument(form5, udoBean5.U_TransType);
                        QualityControlTestTools.SetChooseFromListTransactionDocument(form5, udoBean5.U_TransType);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form5.Freeze(false);
                    }
                    break;
                #endregion
                #region ManufacturingSeriesComboBox

                // Picking a manufacturing series clears the order, the operation and the display
                // fields, but unlike the transaction type branch it keeps U_BpCode. Nothing is
                // cleared unless ItemChanged is set.
                case "MnfSerCmb":
                    Form form6 = itemEvent.CurrentForm;

                    try
                    {
                        form6.Freeze(true);

                        IQualityControlTest2 udoBean6 = UdoFactoryClass.CreateDocument<IQualityControlTest2>();

                        udoBean6.LoadFromForm(form6, true);

                        // The selection is captured before LoadToForm so that it can be put back
                        // afterwards.
                        var selectedSeries = ((ComboBox)form6.Items.Item(itemEvent.ItemUID).Specific).Selected.Value;

                        if (itemEvent.ItemChanged)
                        {
                            udoBean6.U_MnfOrder = 0;
                            udoBean6.U_MnfOprCode = "";

                            udoBean6.DS_ManufacturingDocNum = "";
                            udoBean6.DS_ManufacturingOperationName = "";
                            udoBean6.DS_ManufacturingOperationStatus = "";
                            udoBean6.DS_ManufacturingOperationTableCode = "";

                            udoBean6.DS_ManufacturingSeries = "";

                            udoBean6.LoadToForm(form6);

                            // Set after LoadToForm, so whatever the reload writes, TrMfSerDs ends
                            // up holding the captured selection while the bean's
                            // DS_ManufacturingSeries stays empty.
                            form6.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = selectedSeries;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form6.Freeze(false);
                    }
                    break;
                    #endregion
            }
        }

        #endregion

    }
}
