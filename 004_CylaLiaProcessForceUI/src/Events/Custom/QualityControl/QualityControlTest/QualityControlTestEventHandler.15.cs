/*
 * Handles "before" item events on the quality control test form: double-clicks on the attachment
 * path column, link arrows in the result, property, defect, batch and serial matrices, matrix
 * loads, and choose-from-list openings. Most handlers start the same way: they create a fresh
 * IQualityControlTest2 bean, fill it from the form with LoadFromForm, and select the clicked
 * matrix line by converting the 1-based row to a 0-based index. A handler cancels SAP's default
 * behaviour with SetBubbleEvent(false) when it has done the work itself or when a prerequisite is
 * missing. State is shared with other code through QualityControlTestForm.IsFileDialogDisplayed,
 * the static DataSelectorForm settings, and the form's user data sources "Load" and "TrMfSerDs".
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.UserObjects;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API;
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only on the fpathCol column of QctAttMtx. For a test whose U_Status is not "CL", a
        /// line with a stored full path is rebuilt from U_Path and U_FileName and written back to
        /// the form. A blank full path only sets the static IsFileDialogDisplayed flag, which other
        /// code reads. There is no catch here, so an exception reaches the caller once the finally
        /// block has unfrozen the form.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "QctAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form sapform = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from repainting while the bean reads it and writes
                    // it back. The finally block below unfreezes it even when LoadFromForm or
                    // LoadToForm throws.
                    sapform.Freeze(true);
                    // A new bean is built on each event, so nothing carries over between clicks;
                    // the form is the only source of the data.
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    if (!qualityControlTest.U_Status.Equals("CL"))
                    {
                        qualityControlTest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(qualityControlTest.Attachments.U_FullPath))
                        {
                            // An attachment that already has a full path gets its folder and file
                            // name joined into U_FullPath, and the form is reloaded from the bean.
                            // Only a blank full path falls through to the file dialog.
                            qualityControlTest.Attachments.U_FullPath = Path.Combine(qualityControlTest.Attachments.U_Path, qualityControlTest.Attachments.U_FileName);
                            (qualityControlTest as UIUDOBean).LoadToForm(sapform);
                        }
                        else
                            QualityControlTestForm.IsFileDialogDisplayed = true;
                    }
                    else
                    {
                        // For a test with status "CL", the flag is cleared and the double-click is
                        // cancelled, so nothing on the attachment line changes.
                        QualityControlTestForm.IsFileDialogDisplayed = false;
                        SetBubbleEvent(false);
                    }

                }
                finally
                {
                    sapform.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Finds the master-data record behind the linked cell and opens its form. Each lookup
        /// calls ExecuteSimpleQuery with a table, the column to return ("Code"), the column to
        /// match and the line's value. If a code is found, the matching form opens and the default
        /// link action is cancelled. If the result is empty, the event bubbles on unchanged.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "QctTsRMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    // The test-results line is selected before the column checks, so every branch
                    // below reads values from the clicked row.
                    qualityControlTest.TestResults.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        // Matches the line's U_PrpCode against U_TestPrpCode in @DORBEFEN_OTPR and
                        // returns that record's Code, which is the key OpenMasterDataForm needs.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", qualityControlTest.TestResults.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.ttTestProperty_Line, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "refCodCol")
                    {
                        // Reference codes and tested reference codes both resolve through
                        // @DORBEFEN_OWRD by U_WordCode and open the same form type. Only the bean
                        // field they read differs.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.TestResults.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "rsnCodCol")
                    {
                        // The reason-code column is handled the same way in the results matrix and
                        // in the item-properties matrix, each reading its own line's U_RsnCode.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSN", "Code", "U_RsnCode", qualityControlTest.TestResults.U_RsnCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_44", code, ObjectTypes.ttNote, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "tstRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.TestResults.U_TestedRefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Lookup or form-opening errors are registered. The link event itself is not
                    // cancelled here.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctIPrMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    // Item-property links mirror the test-result links, but they read from the
                    // ItemProperties child collection and look the property up in @DORBEFEN_OIPR
                    // by U_PrpCode.
                    qualityControlTest.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "iprCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIPR", "Code", "U_PrpCode", qualityControlTest.ItemProperties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_33", code, ObjectTypes.ttItemProperty, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "iprRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.ItemProperties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "rsnCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSN", "Code", "U_RsnCode", qualityControlTest.ItemProperties.U_RsnCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_44", code, ObjectTypes.ttNote, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "tstRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.ItemProperties.U_TestedRefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctDefMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    // Only the defect-code column has a link handler; other columns in QctDefMtx
                    // keep their default link behaviour.
                    qualityControlTest.Defects.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "defCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ODEF", "Code", "U_DefCode", qualityControlTest.Defects.U_DefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_42", code, ObjectTypes.ttDefect, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctBnMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    qualityControlTest.Batches.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "bnCol")
                    {
                        // An empty batch number skips the lookup entirely. The batch details code
                        // is resolved from the header item code together with the line's batch
                        // number.
                        if (!string.IsNullOrEmpty(qualityControlTest.Batches.U_Batch))
                        {
                            string code = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, qualityControlTest.U_ItemCode, qualityControlTest.Batches.U_Batch);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", code, ObjectTypes.ttAdditionalBatchInformation, false);
                            }
                        }
                        // This runs for every bnCol link, whether or not a details code was found,
                        // so the default link action never runs for this column.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            // This test is a separate if rather than part of the else-if chain above, and it has
            // no try/catch, so its exceptions are not registered here.
            if (itemEvent.ItemUID == "QctSnMtx")
            {
                Form sapform = itemEvent.CurrentForm;
                IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                // Serial details open only when U_TransType is not "PR". For "PR", the event
                // bubbles to the default link handling.
                if (qualityControlTest.U_TransType != "PR")
                {
                    qualityControlTest.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);
                    // Looks up AbsEntry in OSRN by matching both ItemCode and SysNumber, using the
                    // header item code and the line's system number. The result is passed as the
                    // key of the serial-number details form.
                    int docentry = QueryManager.ExecuteSimpleQuery<int>("", "OSRN", "AbsEntry", new string[] { "ItemCode", "SysNumber" }, qualityControlTest.U_ItemCode, qualityControlTest.SerialNumbers.U_SysNumber);
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_SerialNumbersDetails, "", docentry.ToString());
                    SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to suppress. If it
        /// holds "2", the next two loads are cancelled and it drops to "1" and then "0", so the
        /// third load goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int c = 0;
                // A non-numeric value fails TryParse and lets the load proceed. Zero or a negative
                // value also lets it proceed and leaves the counter as it is.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out c) && c > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (c - 1).ToString();
                }
            }
            catch { }
        }

        /// <summary>
        /// Prepares each choose-from-list before it opens. Most cases narrow the list with
        /// conditions built from the header fields already on the form. Some check that those
        /// fields are filled and cancel with a status-bar message when they are not. The
        /// revision-code list is replaced entirely by the DataSelector form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var CFL_Event = itemEvent.CFL_Event;
                var Form = itemEvent.CurrentForm;
                // This uses the overload that takes an object type; the bean is then filled from
                // the current form like the beans above.
                IQualityControlTest2 cdt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                (cdt as UIUDOBean).LoadFromForm(Form);
                switch (CFL_Event.ChooseFromListUID)
                {
                    case "CFL_Batch":
                        // Batch choices depend on the item code, the transaction type and the
                        // manufacturing order together, so changing any of these header fields
                        // changes the list.
                        Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetBatchConditions(cdt.U_ItemCode, cdt.U_TransType, cdt.U_MnfOrder));
                        break;

                    case "CFL_TestProtocolNo":
                        var cflTestBean = Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID);
                        break;

                    case "CFL_SerialNo":
                    case "CFL_SerialSS":
                    case "CFL_SerialIS":
                    case "CFL_SerialBI":
                        // Reads the text of the QctSnMtx cell in the column and row that raised
                        // the list, then passes it to OpenDataSelectorForSerials with the event
                        // and the loaded bean.
                        var itemCode = (Form.Items.Item("QctSnMtx").Specific as Matrix).Columns.Item(CFL_Event.ColUID).Cells.Item(CFL_Event.Row).Specific as EditText;
                        OpenDataSelectorForSerials(FormUID, itemEvent, CFL_Event, cdt, itemCode.Value);
                        break;

                    case "CFL_RscRscCode":
                        // Resource and item conditions are built from the form's UniqueID rather
                        // than from the bean.
                        Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetQcResourceConditions(Form.UniqueID));
                        break;

                    case "CFL_ItmItmCode":
                        Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetQcItemConditions(Form.UniqueID));
                        break;

                    case "CFL_RevisionCode":
                        // The revision code is chosen in the DataSelector form instead of the
                        // standard list. The list type, the 0-based target row and this form's UID
                        // are stored first, so the selection can be routed back to the right
                        // matrix line.
                        DataSelectorType = CFL_Event.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        DataSelectorForm.FormUid = FormUID;
                        // SQL Server gets bracket-quoted identifiers and every other database type
                        // gets double-quoted ones. Single quotes in the item code are doubled, so
                        // an item code of A'1 becomes A''1 in both {0} slots. A null item code is
                        // formatted as an empty string.
                        DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.SqlServer
                            ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')"
                            : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')",
                            cdt.U_ItemCode?.Replace("'", "''"));
                        // Only one revision can be picked.
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_Title");
                        // The five captions line up, in order, with the five columns the query
                        // selects.
                        DataSelectorForm.GridCaptions = new string[] {
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_CodeColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_DescriptionColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_StatusColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_ValidFromColumn"),
                            Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_RevisionCode_ValidToColumn")
                        };
                        // The selector is dispatched only after all of its static settings are
                        // assigned. The standard list is then cancelled so only the selector
                        // appears.
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        SetBubbleEvent(false);
                        break;

                    case "CFL_ItemCode":
                        // Item choices are limited by the test protocol already chosen on the
                        // header.
                        Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(GetItemCodeConditions(cdt.U_TestProtocolNo));
                        break;

                    case "CFL_ComplaintNo":
                        // A complaint can be chosen only after both the test protocol and the item
                        // code are filled. The protocol is checked first, so when both are empty
                        // only the protocol message is shown.
                        if (string.IsNullOrEmpty(cdt.U_TestProtocolNo))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_TestProtocolIsNotSelected");
                        }
                        else if (string.IsNullOrEmpty(cdt.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsNotSelected");
                        }
                        else
                        {
                            try
                            {
                                Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(
                                    QualityControlTestTools.GetComplaintConditions(cdt.U_ItemCode));
                            }
                            catch (Exception ex)
                            {
                                // If building the complaint conditions fails, the list is
                                // cancelled and the error text goes to the status bar, so the list
                                // never opens without its conditions.
                                SetBubbleEvent(false);
                                ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                            }
                        }
                        break;

                    case "CFL_WarehouseCode":
                        try
                        {
                            // The form stays frozen while the warehouse conditions are applied,
                            // and the finally block unfreezes it even if SetConditions throws.
                            Form.Freeze(true);
                            Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(GetWarehouseConditions(cdt.U_ItemCode));
                        }
                        finally { Form.Freeze(false); }
                        break;

                    case "CFL_BinCode":
                        try
                        {
                            Form.Freeze(true);
                            // Bin choices are filtered by the header warehouse code, so the
                            // warehouse should be chosen before the bin.
                            Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(GetBinLocationConditions(cdt.U_WhsCode));
                        }
                        finally { Form.Freeze(false); }
                        break;

                    case "CFL_ReferenceCode":
                        try
                        {
                            (cdt.TestResults as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            // A row without a test property cannot have a reference code. The list
                            // is cancelled with a message until a property is chosen.
                            if (string.IsNullOrEmpty(cdt.TestResults.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_SelectTestPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                // The conditions builder receives the form and the same 0-based
                                // row rather than the bean, so it reads the row's values itself.
                                Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetTestPropertyReferenceCodeConditions(Form, itemEvent.Row - 1));
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is registered and shown, but the event is not cancelled
                            // here, so the list can still open with its previous conditions.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }
                        break;

                    case "CFL_TestTestedRefCode":
                        try
                        {
                            (cdt.TestResults as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            // The tested reference code follows exactly the same rule and
                            // conditions as the reference code: a test property must be chosen on
                            // the row first.
                            if (string.IsNullOrEmpty(cdt.TestResults.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_SelectTestPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetTestPropertyReferenceCodeConditions(Form, itemEvent.Row - 1));
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }
                        break;

                    case "CFL_ItemPropsReferenceCode":
                        try
                        {
                            (cdt.ItemProperties as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            // Item-property reference lists need U_PrpCode on the ItemProperties
                            // line and use GetReferenceCodeConditions instead of the test-property
                            // version.
                            if (string.IsNullOrEmpty(cdt.ItemProperties.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_SelectItemPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetReferenceCodeConditions(Form, itemEvent.Row - 1));
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }
                        break;

                    case "CFL_ItemTestedRefCode":
                        try
                        {
                            (cdt.ItemProperties as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(cdt.ItemProperties.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_SelectItemPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetReferenceCodeConditions(Form, itemEvent.Row - 1));
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }
                        break;

                    case "CFL_BusinessPartnerCode":
                        // The value is passed as the raw ValueEx string from "TrMfSerDs", together
                        // with the transaction type and item code, to decide which business
                        // partners may be chosen.
                        var parentType = Form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                        Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetBusinessPartnerConditions(parentType, cdt.U_TransType, cdt.U_ItemCode));
                        break;

                    case "CFL_ManOrderDocNum":
                        try
                        {
                            // Conditions are set only for transaction types "MN" and "MO". For any
                            // other type the list opens unchanged.
                            if (cdt.U_TransType == "MN" || cdt.U_TransType == "MO")
                            {
                                if (string.IsNullOrEmpty(cdt.U_ItemCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                                    SetBubbleEvent(false);
                                    // This break leaves the switch, so the list is cancelled and
                                    // no conditions are set.
                                    break;
                                }
                                // If "TrMfSerDs" does not parse as a number, mfSer stays 0 and
                                // that 0 is passed to the conditions builder.
                                int.TryParse(Form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx, out int mfSer);

                                var cfl = Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID);
                                var conds = QualityControlTestTools.GetManufacturingOrderDocNumConditions(cdt.U_TransType, cdt.U_ItemCode, mfSer);
                                // A null condition set means no matching documents. The list is
                                // cancelled instead of opening empty or unfiltered.
                                if (conds == null)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                                    SetBubbleEvent(false);
                                    break;
                                }
                                cfl.SetConditions(conds);
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                            StatusBarTools.DisplayErrorMessage(exc.Message);
                        }
                        break;

                    case "CFL_GoodsReceiptPO":
                    case "CFL_PurchaseOrder":
                    case "CFL_APInvoice":
                    case "CFL_SalesOrder":
                    case "CFL_Delivery":
                    case "CFL_ARInvoice":
                    case "CFL_GoodsReceipt":
                    case "CFL_PickReceipt":
                    case "CFL_StockTransfer":
                        try
                        {
                            // Every transaction-document list requires an item code.
                            if (string.IsNullOrEmpty(cdt.U_ItemCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }
                            // Pick receipts, goods receipts and stock transfers need no business
                            // partner. For example, CFL_Delivery with an empty U_BpCode is
                            // cancelled, while CFL_StockTransfer with an empty U_BpCode goes on.
                            if (!new[] { "CFL_PickReceipt", "CFL_GoodsReceipt", "CFL_StockTransfer" }.Contains(CFL_Event.ChooseFromListUID) && string.IsNullOrEmpty(cdt.U_BpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_BusinessPartnerIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }
                            int.TryParse(Form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx, out int mfSer);

                            var cfl = Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID);
                            // The same builder serves all nine lists. It chooses the document kind
                            // from U_TransType, not from the list UID.
                            var conds = QualityControlTestTools.GetTransactionDocumentConditions(cdt.U_TransType, cdt.U_BpCode, cdt.U_ItemCode, mfSer);
                            if (conds == null)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                                SetBubbleEvent(false);
                                break;
                            }
                            cfl.SetConditions(conds);
                        }
                        catch (Exception exc)
                        {
                            // Registers the error and displays it in one call. The list is not
                            // cancelled.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        break;

                    case "CFL_MnfOper":
                        try
                        {
                            // Zero or a negative manufacturing order counts as none selected, so
                            // the operation list is blocked until an order is chosen.
                            if (cdt.U_MnfOrder <= 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_NoManufacturingOrderIsSelected");
                                SetBubbleEvent(false);
                                break;
                            }
                            Form.ChooseFromLists.Item(CFL_Event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetManufacturingOrderOperationConditions(cdt.U_MnfOrder));
                        }
                        catch (Exception exc)
                        {
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                            StatusBarTools.DisplayErrorMessage(exc.Message);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // Errors reaching this outer handler are only registered. Unless a case had
                // already cancelled the event, the list opens.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
