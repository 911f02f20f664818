/*
 * Handles item presses on the quality control test form before they are processed. Each link
 * button creates a new test document from the factory, fills it from the current form, reads one
 * field, turns it into a key by a single-column query or an item details lookup, and opens the
 * target master data or document form once a key is found. The attachment matrix and its three
 * buttons pass their work to the Attachments helper, always with matrix QctAttMtx and the test
 * object type. Errors inside link cases are registered through ExceptionHandler and do not leave
 * the method. No state is kept between presses, so every case builds its own objects.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    /// <summary>
    /// The handler holds no fields, so each press is handled from scratch with objects created
    /// inside its switch case.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The switch picks one branch by item identifier, and identifiers not listed reach the
        /// default branch and do nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "QctAttMtx":
                    // The helper reports whether the click hit one of the two path columns,
                    // attPthCol or fpathCol, and bubbling is switched off only when it returns
                    // true, so clicks on other columns never reach SetBubbleEvent.
                    if (Attachments.AttachmentsMatrixPathColumnsClicked("QctAttMtx", new List<string>() { "attPthCol", "fpathCol" }, itemEvent))
                    {
                        SetBubbleEvent(false);
                    }
                    break;

                case "TstPrNLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        // Every link case repeats this pattern: a new test document is created
                        // with an empty first argument and loaded from the current form, so the
                        // field read next comes from what the form holds at the moment of the
                        // press.
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        // SetBubbleEvent(false) comes before the query, so it is already set even
                        // when the lookup finds nothing or throws afterwards.
                        SetBubbleEvent(false);
                        // Looks up Code in @DORBEFEN_OTCL where U_TestPrclCode equals the test's
                        // protocol number, and that Code becomes the key of the protocol master
                        // data form.
                        string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", qualityControlTest.U_TestProtocolNo);

                        // A null or empty code means no matching protocol row, and no form opens.
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_51", code, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTestProtocol, false);
                        }

                    }
                    catch (System.Exception exception1)
                    {
                        // Any failure in the branch is registered with its message and the
                        // exception itself, then the case breaks, so the error does not propagate
                        // out of this method.
                        ExceptionHandler.RegisterError(exception1.Message, true, exception1);
                    }
                    break;

                case "RevCodLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);

                        // The item link resolves in two steps: the test's item code must be
                        // non-empty, then an item details object is loaded by that item code.
                        if (!string.IsNullOrEmpty(qualityControlTest.U_ItemCode))
                        {
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.MasterData_ItemDetails);
                            itemDetails.GetByItemCode(qualityControlTest.U_ItemCode);
                            if (!string.IsNullOrEmpty(itemDetails.Code))
                            {
                                // The key passed to the item details form is the details record's
                                // own Code, not the item code read from the test.
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, CylaLia.ProcessForce.API.Core.ObjectTypes.MasterData_ItemDetails, false);
                            }
                        }
                    }
                    catch (System.Exception exception2)
                    {
                        ExceptionHandler.RegisterError(exception2.Message, true, exception2);
                    }
                    break;

                case "PoolNoLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);
                        // Finds the pool's DocEntry in @DORBEFEN_OQCP by U_QcTestPoolNo; for
                        // example, a result of 42 opens the pool document form with the key "42".
                        int docEntry = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OQCP", "DocEntry", "U_QcTestPoolNo", qualityControlTest.U_QcPoolNo);

                        // Only a positive DocEntry opens the form, so a zero or negative result is
                        // ignored.
                        if (docEntry > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_QCPool", docEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTestPool);
                            // Menu item 1304 is activated right after the pool form opens, and
                            // only on this path.
                            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();
                        }
                    }
                    catch (System.Exception exception3)
                    {
                        ExceptionHandler.RegisterError(exception3.Message, true, exception3);
                    }
                    break;

                case "CplNoVLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);
                        // The complaint number must be positive before any query runs, so a zero
                        // number skips the database call entirely.
                        if (qualityControlTest.U_ComplaintNo > 0)
                        {
                            // Maps the complaint number to the complaint document's DocEntry
                            // through @DORBEFEN_OCPL, and again only a positive entry opens the
                            // form.
                            int docEntry = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OCPL", "DocEntry", "U_ComplaintNo", qualityControlTest.U_ComplaintNo);

                            if (docEntry > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_CPL", docEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.Complaint);
                            }
                        }
                    }
                    catch (System.Exception exception4)
                    {
                        ExceptionHandler.RegisterError(exception4.Message, true, exception4);
                    }
                    break;

                case "InsCodLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);
                        // Inspection link: the test's inspection code is matched against U_InsCode
                        // in @DORBEFEN_OINS to get the master data Code.
                        string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OINS", "Code", "U_InsCode", qualityControlTest.U_InsCode);

                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", code, CylaLia.ProcessForce.API.Core.ObjectTypes.Inspection, false);
                        }

                    }
                    catch (System.Exception exception5)
                    {
                        ExceptionHandler.RegisterError(exception5.Message, true, exception5);
                    }
                    break;

                case "NcInCdLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);
                        // The non-conformity link uses the same U_InsCode column name, but in
                        // table @DORBEFEN_OINN and with the test's NCMR inspection code as the
                        // value.
                        string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OINN", "Code", "U_InsCode", qualityControlTest.U_NcmrInsCode);

                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", code, CylaLia.ProcessForce.API.Core.ObjectTypes.NonConformity, false);
                        }

                    }
                    catch (System.Exception exception6)
                    {
                        ExceptionHandler.RegisterError(exception6.Message, true, exception6);
                    }
                    break;

                case "NcmrNoLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        SetBubbleEvent(false);
                        // No lookup here: the NCMR number itself becomes the document key, so 17
                        // is passed as "17", and only positive numbers are used.
                        if (qualityControlTest.U_NcmrNo > 0)
                            FormOpener.OpenDocumentForm("DORBEFEN_ONTR", (qualityControlTest.U_NcmrNo).ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.NonConformityMaterialReview);
                    }
                    catch (System.Exception exception7)
                    {
                        ExceptionHandler.RegisterError(exception7.Message, true, exception7);
                    }
                    break;

                case "MnfDcNLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        // This case opens no form itself but hands the manufacturing order and
                        // transaction type to SetDocumentsLinkButtons, and SetBubbleEvent(false)
                        // is reached only if that call does not throw.
                        QualityControlTestTools.SetDocumentsLinkButtons(qualityControlTest.U_MnfOrder, qualityControlTest.U_TransType);
                        SetBubbleEvent(false);
                    }
                    catch (System.Exception exception8)
                    {
                        ExceptionHandler.RegisterError(exception8.Message, true, exception8);
                    }
                    break;

                case "MnfOCdLnk":
                    try
                    {
                        var tableCodeForm = itemEvent.CurrentForm;
                        IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                        (qualityControlTest as UIUDOBean).LoadFromForm(tableCodeForm);
                        // The operation link queries @DORBEFEN_OOPR by U_OprCode with the test's
                        // manufacturing operation code.
                        string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OOPR", "Code", "U_OprCode", qualityControlTest.U_MnfOprCode);

                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", code, CylaLia.ProcessForce.API.Core.ObjectTypes.Operation, false);
                        }
                        // Here SetBubbleEvent(false) follows the form opening, so an exception in
                        // the query or the opening skips it.
                        SetBubbleEvent(false);
                    }
                    catch (System.Exception exception9)
                    {
                        ExceptionHandler.RegisterError(exception9.Message, true, exception9);
                    }
                    break;

                case "AttBrwBtn":
                    // The attachment buttons have no try/catch, so exceptions from the Attachments
                    // helper leave this method; browse and display both work on the fpathCol
                    // column of QctAttMtx.
                    Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "QctAttMtx", "fpathCol", CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                    break;

                case "AttDspBtn":
                    Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "QctAttMtx", "fpathCol", CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                    break;

                case "AttDelBtn":
                    // Delete passes only the matrix and the object type, without a column name.
                    Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "QctAttMtx", CylaLia.ProcessForce.API.Core.ObjectTypes.TEST);
                    break;

                // Other items need no handling before the press.
                default:
                    break;
            }
        }

    }
}
