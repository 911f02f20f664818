/*
 * Handles item-pressed events on the quality control test pool form by turning presses on link
 * buttons into opening the related master data or document form. Each handled case creates a fresh
 * test pool document from the factory, fills it from the current form, derives the target key from
 * a field, a single-value query or a helper, and opens the target form only when that key is
 * non-empty or positive. Every handled case calls SetBubbleEvent(false), and exceptions are
 * reported through the exception handler instead of propagating to the caller. The constructor
 * prepares resize information and creates a FormRestoreAdjustHelper.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Controls;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.MRPBase;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
/// <summary>
/// This handler receives events only for forms of type DORBEFEN_QCPool.
/// </summary>
[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCPool")]
internal partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
{
    public QualityControlTestPoolEventHandler() : base()
    {
        // Resize information is prepared once, when the handler is constructed, rather than on
        // each event.
        InitializeFormResizeInfo();
        formRestoreAdjHelper = new FormRestoreAdjustHelper();
    }


    /// <summary>
    /// Runs before the platform processes a press; item UIDs that match no case fall through
    /// untouched, so their default behaviour continues.
    /// </summary>
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
        switch (itemEvent.ItemUID)
        {
            // Test protocol link: the form holds a protocol number, so the record key has to be
            // looked up before the protocol form can be opened.
            case "TstPrNLnk":
                try
                {
                    // The document is rebuilt from the form on every press, so it reflects unsaved
                    // values currently shown rather than stored data.
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    // Cancelling the bubble here, before the lookup, stops default link handling
                    // even if the lookup or open later fails.
                    SetBubbleEvent(false);
                    // The arguments give the table, the returned column Code, the filter column
                    // U_TestPrclCode and the pool's protocol number as the filter value.
                    var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", qualityControlTestPool.U_TestProtocolNo);
                    // An empty or null result means no matching protocol, and nothing is opened.
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_51", code, ObjectTypes.DORBEFEN_OTCL, false);
                    }                    
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;


            // Revision link: opens the item details record for the pool's item, found by item code
            // rather than by a stored key.
            case "RevCodLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!string.IsNullOrEmpty(qualityControlTestPool.U_ItemCode))
                    {
                        IItemDetails ProductionOperation = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPDT);
                        // Code stays empty when no item details record exists for the item, which
                        // the next check relies on.
                        ProductionOperation.GetByItemCode(qualityControlTestPool.U_ItemCode);
                        if (!string.IsNullOrEmpty(ProductionOperation.Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", ProductionOperation.Code, ObjectTypes.DORBEFEN_OPDT, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;

            // Complaint link: the complaint number is numeric, so zero or a negative value counts
            // as no complaint.
            case "CplNoVLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (qualityControlTestPool.U_ComplaintNo > 0)
                    {
                        // The number is formatted into the key string, e.g. complaint 17 opens key
                        // "17".
                        FormOpener.OpenDocumentForm("DORBEFEN_CPL", $"{qualityControlTestPool.U_ComplaintNo}", ObjectTypes.DORBEFEN_ODQC);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;

            // Inspection link: same lookup pattern as the protocol link, matching U_InsCode in
            // @DORBEFEN_OINS.
            case "InsCodLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    SetBubbleEvent(false);
                    var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OINS", "Code", "U_InsCode", qualityControlTestPool.U_InsCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_46", code, ObjectTypes.DORBEFEN_OINS, false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                break;
            // Manufacturing document link: no form is opened here directly; the manufacturing
            // order and transaction type go to SetDocumentsLinkButtons without any emptiness
            // check.
            case "MnfDcNLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    // The order and transaction type are passed as loaded from the form, so an
                    // empty order reaches the helper unchanged.
                    QualityControlTestTools.SetDocumentsLinkButtons(qualityControlTestPool.U_MnfOrder,qualityControlTestPool.U_TransType);
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;

            // Operation link: resolves the operation record key through U_OprCode in
            // @DORBEFEN_OOPR.
            case "MnfOCdLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OOPR", "Code", "U_OprCode", qualityControlTestPool.U_MnfOprCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", code, ObjectTypes.DORBEFEN_OOPR, false);
                    }
                    // Here cancellation comes after the lookup and open, so if either throws, the
                    // catch runs without the bubble having been cancelled.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;
            // Quality plan link: the stored plan code is already the record key, so no query is
            // needed.
            case "QPlanLnk":
                try
                {

                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);

                    var systemCode = qualityControlTestPool.U_QualityPlanCode;
                    if (!string.IsNullOrEmpty(systemCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_OQPL", systemCode, ObjectTypes.DORBEFEN_OQPL, false);
                    // As in the operation link, an exception while opening skips this call.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;
            // Batch link: additional batch details are keyed by item and batch together, so a
            // helper resolves the record code.
            case "MnfBtchLnk":
                try
                {
                    var form = itemEvent.CurrentForm;
                    IQualityControlTestPool qualityControlTestPool = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQTP);
                    qualityControlTestPool.LoadFromForm(form);
                    // Only the batch number is checked for emptiness; the item code is passed to
                    // the helper even when it is empty.
                    if (!string.IsNullOrEmpty(qualityControlTestPool.U_BatchNumber))
                    {
                        var abdCode = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, qualityControlTestPool.U_ItemCode, qualityControlTestPool.U_BatchNumber);
                        // An empty result means no additional batch details record exists for this
                        // item and batch pair, and nothing is opened.
                        if (!string.IsNullOrEmpty(abdCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_85", abdCode, ObjectTypes.DORBEFEN_OABD, false);
                        }                        
                    }
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                break;
        }
    }
}
}
