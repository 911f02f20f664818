/*
 * Handles the "before" item-pressed event on the quality control test form, choosing its action
 * from the pressed item's UID. Most link cases load a quality control test document from the form,
 * turn one of its fields into a record key (often through QueryManager), open the related form
 * with FormOpener, and cancel the platform's default handling with SetBubbleEvent(false). The
 * attachment buttons work on the matrix "QctAttMtx" by clicking its column 5 cells from code. The
 * isDisplayAttachment flag, set by the display and browse buttons, decides whether the next press
 * on that matrix may pass. Errors in the link cases go to ExceptionHandler and are not rethrown.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the platform handles the press. Cases that reach SetBubbleEvent(false) stop
        /// the default action, and UIDs not listed fall through the switch untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "PoolNoLnk":
                    Form currentForm = itemEvent.CurrentForm;
                    IQualityControlTest2 test = null;
                    try
                    {
                        // Each case builds a new document with an empty key, and LoadFromForm
                        // fills it from the current form, so the link follows the values shown on
                        // the form.
                        test = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        test.LoadFromForm(currentForm);
                        // Bubbling is cancelled before the query, so an unmatched pool number or a
                        // failing query still suppresses the default link action. A failure in
                        // CreateDocument or LoadFromForm skips this call and leaves bubbling on.
                        SetBubbleEvent(false);

                        // Returns the DocEntry of the pool row whose U_QcTestPoolNo equals the
                        // test's U_QcPoolNo. A result of 0 or less is treated as no match and
                        // opens nothing.
                        var code = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OQCP", "DocEntry", "U_QcTestPoolNo", test.U_QcPoolNo);
                        if (code > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_QCPool", code.ToString(), ObjectTypes.DORBEFEN_OQCP);
                            // Menu "1304" is activated only after a pool form has been opened.
                            ConnectionHolder.Application.Menus.Item("1304").Activate();
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "MnfOCdLnk":
                    Form currentForm3 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface3 = null;
                    try
                    {
                        mwinterface3 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface3.LoadFromForm(currentForm3);
                        // Here bubbling is cancelled after the lookup and open, so if either
                        // throws, the catch runs and the default action still proceeds.
                        var oprCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", mwinterface3.U_MnfOprCode);
                        if (!string.IsNullOrEmpty(oprCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", oprCode, ObjectTypes.DORBEFEN_OOPR, false);
                        }
                        SetBubbleEvent(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "InsCodLnk":
                    Form currentForm4 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface4 = null;
                    try
                    {
                        mwinterface4 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface4.LoadFromForm(currentForm4);
                        SetBubbleEvent(false);
                        // Finds the Code of the inspection row whose U_InsCode matches the test's
                        // U_InsCode. An empty result skips opening the master data form.
                        var Code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OINS", "Code", "U_InsCode", mwinterface4.U_InsCode);
                        if (!string.IsNullOrEmpty(Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", Code, ObjectTypes.DORBEFEN_OINS, false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "NcInCdLnk":
                    Form currentForm5 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface5 = null;
                    try
                    {
                        mwinterface5 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface5.LoadFromForm(currentForm5);
                        SetBubbleEvent(false);
                        // The non-conformance inspection code is looked up in @DORBEFEN_OINN, but the
                        // form is opened with object type DORBEFEN_ONIN.
                        var Code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OINN", "Code", "U_InsCode", mwinterface5.U_NcmrInsCode);

                        // Only a non-empty Code opens the form, so an unmatched NCMR inspection
                        // code does nothing beyond cancelling bubbling.
                        if (!string.IsNullOrEmpty(Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", Code, ObjectTypes.DORBEFEN_ONIN, false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "NcmrNoLnk":
                    Form currentForm6 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface6 = null;
                    try
                    {
                        mwinterface6 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface6.LoadFromForm(currentForm6);
                        SetBubbleEvent(false);

                        // The NCMR number is used directly as the document key, with no lookup. A
                        // value of 0 or below means no linked report.
                        if (mwinterface6.U_NcmrNo > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_ONTR", mwinterface6.U_NcmrNo.ToString(), ObjectTypes.DORBEFEN_ONTR);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "MnfDcNLnk":
                    Form currentForm7 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface7 = null;
                    try
                    {
                        mwinterface7 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface7.LoadFromForm(currentForm7);
                        // Opening the manufacturing document is left to SetDocumentsLinkButtons,
                        // which gets the order number and transaction type. Which form opens
                        // depends on that helper.
                        QualityControlTestTools.SetDocumentsLinkButtons(mwinterface7.U_MnfOrder ,mwinterface7.U_TransType);
                        SetBubbleEvent(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "TstPrNLnk":
                    Form currentForm8 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface8 = null;
                    try
                    {
                        mwinterface8 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface8.LoadFromForm(currentForm8);
                        SetBubbleEvent(false);

                        // Maps the test's protocol number to the Code of the matching row in
                        // @DORBEFEN_OTCL. An empty result opens nothing.
                        var TestProtocolCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", mwinterface8.U_TestProtocolNo);
                        if (!string.IsNullOrEmpty(TestProtocolCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_51", TestProtocolCode, ObjectTypes.DORBEFEN_OTCL, false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "RevCodLnk":
                    Form currentForm9 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface9 = null;
                    try
                    {
                        mwinterface9 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface9.LoadFromForm(currentForm9);
                        SetBubbleEvent(false);

                        // This link opens the item details master data for the test's item code.
                        // An empty item code skips the lookup.
                        if (!string.IsNullOrEmpty(mwinterface9.U_ItemCode))
                        {
                            IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITM);
                            // GetByItemCode resolves the item details record. If its Code stays
                            // empty, no form is opened.
                            item.GetByItemCode(mwinterface9.U_ItemCode);
                            if (!string.IsNullOrEmpty(item.Code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, ObjectTypes.DORBEFEN_OITM, false);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "CplNoVLnk":
                    Form currentForm10 = itemEvent.CurrentForm;
                    IQualityControlTest2 mwinterface10 = null;
                    try
                    {
                        mwinterface10 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        mwinterface10.LoadFromForm(currentForm10);
                        SetBubbleEvent(false);

                        // The complaint number is checked before querying and then translated to
                        // the DocEntry of @DORBEFEN_OCPL. Both steps must give a value above 0
                        // before the complaint form opens.
                        if (mwinterface10.U_ComplaintNo > 0)
                        {
                            var code = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OCPL", "DocEntry", "U_ComplaintNo", mwinterface10.U_ComplaintNo);
                            if (code > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_CPL", code.ToString(), ObjectTypes.DORBEFEN_OCPL);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    break;
                case "QctAttMtx":
                    // Presses on the attachment matrix are cancelled unless isDisplayAttachment is
                    // true. The display button sets it just before its own cell click, so that
                    // click passes. This case does not reset the flag.
                    if (!isDisplayAttachment)
                        SetBubbleEvent(false);

                    break;
                case "AttBrwBtn":
                    Form form = itemEvent.CurrentForm;
                    // This case has no try block, so an exception from loading or from the matrix
                    // calls leaves the handler.
                    IQualityControlTest2 udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                    udo.LoadFromForm(form);
                    // Matrix rows are addressed from 1, so with 3 attachments it focuses and
                    // double-clicks row 3, column 5. The flag is cleared first so a later matrix
                    // press from this path is blocked by the "QctAttMtx" case.
                    Matrix m = form.Items.Item("QctAttMtx").Specific as Matrix;
                    isDisplayAttachment = false;
                    m.SetCellFocus(udo.Attachments.Count, 5);
                    m.Columns.Item(5).Cells.Item(udo.Attachments.Count).Click(BoCellClickType.ct_Double);
                    break;
                case "AttDspBtn":
                    Form formDispBtn = itemEvent.CurrentForm;
                    IQualityControlTest2 udoDispBtn = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                    udoDispBtn.LoadFromForm(formDispBtn);

                    int selectedRow = QualityControlTestTools.GetSelectedRow(formDispBtn, "QctAttMtx");
                    if (selectedRow != -1 && selectedRow - 1 < udoDispBtn.Attachments.Count)
                    {
                        udoDispBtn.Attachments.SetCurrentLine(selectedRow - 1);
                        // Only a line with a full path is displayed. Otherwise the flag stays
                        // unchanged and no click is made.
                        if (!string.IsNullOrEmpty(udoDispBtn.Attachments.U_FullPath))
                        {
                            //Change bool varaiable for handle change from SBO events
                            isDisplayAttachment = true;

                            (formDispBtn.Items.Item("QctAttMtx").Specific as Matrix).Columns.Item(5).Cells.Item(selectedRow).Click();
                        }
                    }
                    break;
                case "AttDelBtn":
                    Form formDelBtn = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while the document is reloaded.
                        // The finally block unfreezes it even when a step throws, and that
                        // exception is not caught here.
                        formDelBtn.Freeze(true);
                        IQualityControlTest2 udoDelBtn = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT);
                        // Unlike the other cases, this load passes a second argument of true.
                        udoDelBtn.LoadFromForm(formDelBtn, true);

                        int selRow = QualityControlTestTools.GetSelectedRow(formDelBtn, "QctAttMtx");
                        if (selRow != -1 && selRow - 1 < udoDelBtn.Attachments.Count)
                        {
                            udoDelBtn.Attachments.SetCurrentLine(selRow - 1);
                            if (!string.IsNullOrEmpty(udoDelBtn.Attachments.U_FullPath))
                            {
                                // DelRowAtPos takes the same zero-based position. LoadToForm then
                                // writes the changed document back, which refreshes the matrix
                                // without the removed line.
                                udoDelBtn.Attachments.DelRowAtPos(selRow - 1);
                                udoDelBtn.LoadToForm(formDelBtn);
                            }
                        }
                        // A form in any mode other than add is set to update mode, even when no
                        // line was deleted.
                        if (formDelBtn.Mode != BoFormMode.fm_ADD_MODE)
                            formDelBtn.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        formDelBtn.Freeze(false);
                    }
                    break;
            }
        }
    }
}
