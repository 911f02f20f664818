/*
 * Before a choose-from-list window opens on the quality-control test pool form, the handler reads
 * the pool document from the form and narrows that list's conditions using the document's item,
 * warehouse, transaction type, business partner or manufacturing order. Each list is recognised by
 * its ChooseFromListUID. Several branches cancel the event with SetBubbleEvent(false) and show a
 * status message when a field they depend on is empty. The revision-code list is replaced by a
 * DataSelector form. After item 1 is pressed successfully, the form is put into view mode when the
 * document's status is "CL".
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCPool")]
    internal partial class QualityControlTestPoolEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The event's ChooseFromListUID decides which branch below runs; a UID that
                // matches none of them leaves the list's conditions unchanged.
                var pEvent = itemEvent.CFL_Event;

                var form = itemEvent.CurrentForm;
                // A document created with an empty key and then filled by LoadFromForm gives each
                // branch the values currently shown on the form.
                IQualityControlTestPool qualityControlTestPool = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.dt_QualityControlTestPool);
                qualityControlTestPool.LoadFromForm(form);

                // CFL_Batch is tested by its own if rather than as part of the else-if chain, but
                // a UID can equal only one string, so at most one branch still runs.
                if (pEvent.ChooseFromListUID == "CFL_Batch")
                {
                    form.ChooseFromLists.Item("CFL_Batch").SetConditions(QualityControlTestTools.GetBatchConditions(qualityControlTestPool.U_ItemCode));
                }
                if (pEvent.ChooseFromListUID == "CFL_TestProtocolNo")
                {
                    form.ChooseFromLists.Item("CFL_TestProtocolNo").SetConditions(QualityControlTestTools.GetTestProtocolConditionsForPool(qualityControlTestPool.U_Created));
                }
                else if (pEvent.ChooseFromListUID == "CFL_SerialNo")
                {
                    form.ChooseFromLists.Item("CFL_SerialNo").SetConditions(QualityControlTestTools.GetSerialNumberConditions(qualityControlTestPool.U_ItemCode));
                }
                else if (pEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    // The DataSelector is configured through static properties, so all of them are
                    // set before LoadForm is called for "DataSelector".
                    DataSelectorForm.FormUid = FormUID;
                    // The query uses bracketed identifiers on MSSQL and quoted identifiers
                    // otherwise. Single quotes in the item code are doubled, so A'1 becomes A''1
                    // inside the literal. A null item code passes through ?. as null, and
                    // string.Format then inserts an empty string.
                    DataSelectorForm.DataTable = string.Format(Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')", qualityControlTestPool.U_ItemCode?.Replace("'", "''"));
                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new[]
                    {
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")
                    };
                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();

                    // Cancels the standard choose-from-list so that only the DataSelector is
                    // shown.
                    SetBubbleEvent(false);
                }
                else if (pEvent.ChooseFromListUID == "CFL_ComplaintNo")
                {
                    // A complaint can only be chosen once both a test protocol and an item code
                    // are set. Each missing value cancels the event, shows its own message, and
                    // returns before any conditions are built.
                    if (string.IsNullOrEmpty(qualityControlTestPool.U_TestProtocolNo))
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_TestProtocolIsNotSelected");
                        return;
                    }
                    if (string.IsNullOrEmpty(qualityControlTestPool.U_ItemCode))
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsNotSelected");
                        return;
                    }
                    // If building or applying the complaint conditions throws, the list is
                    // cancelled and the exception text goes to the status bar instead of reaching
                    // the outer handler.
                    try
                    {
                        form.ChooseFromLists.Item(pEvent.ChooseFromListUID).SetConditions(QualityControlTestTools.GetComplaintConditions(qualityControlTestPool.U_ItemCode));
                    }
                    catch (Exception ex)
                    {
                        SetBubbleEvent(false);
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                    }
                }
                else if (pEvent.ChooseFromListUID == "CFL_BinCode")
                {
                    // The form is frozen while the bin-location conditions for the document's
                    // warehouse are applied. The finally block unfreezes it even if that call
                    // throws.
                    try {
                        form.Freeze(true);
                        form.ChooseFromLists.Item(pEvent.ChooseFromListUID).SetConditions(GetBinLocationConditions(qualityControlTestPool.U_WhsCode));
                    } finally {
                        form.Freeze(false);
                    }
                }
                else if (pEvent.ChooseFromListUID == "CFL_BusinessPartnerCode")
                {
                    // The value of the "TrMfSerDs" user data source is passed as the business
                    // partner type, together with the transaction type and item code.
                    var businessPartnerType = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                    form.ChooseFromLists.Item(pEvent.ChooseFromListUID).SetConditions(QualityControlTestTools.GetBusinessPartnerConditions(businessPartnerType, qualityControlTestPool.U_TransType, qualityControlTestPool.U_ItemCode));
                }
                else if (pEvent.ChooseFromListUID == "CFL_ManOrderDocNum")
                {
                    try
                    {
                        // Conditions are set only for the transaction types "MN" and "MO"; for any
                        // other type the list opens with whatever conditions it already has.
                        if (qualityControlTestPool.U_TransType == "MN" ||
                            qualityControlTestPool.U_TransType == "MO")
                        {
                            var trMfSerialType = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                            form.ChooseFromLists.Item(pEvent.ChooseFromListUID).SetConditions(QualityControlTestTools
                                .GetManufacturingOrderDocNumConditions(qualityControlTestPool.U_TransType,
                                    qualityControlTestPool.U_ItemCode, trMfSerialType));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and shown, but the event is not cancelled, so the list
                        // still opens.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                }
                else if (pEvent.ChooseFromListUID == "CFL_GoodsReceiptPO" || pEvent.ChooseFromListUID == "CFL_PurchaseOrder"
                    || pEvent.ChooseFromListUID == "CFL_APInvoice" || pEvent.ChooseFromListUID == "CFL_SalesOrder"
                    || pEvent.ChooseFromListUID == "CFL_Delivery" || pEvent.ChooseFromListUID == "CFL_ARInvoice")
                {
                    try
                    {
                        // These six document lists need both an item code and a business partner
                        // code. Each one that is missing cancels the event with its own message.
                        if (String.IsNullOrEmpty(qualityControlTestPool.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                            SetBubbleEvent(false);
                            return;
                        }
                        if (String.IsNullOrEmpty(qualityControlTestPool.U_BpCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_BusinessPartnerIsEmpty");
                            SetBubbleEvent(false);
                            return;
                        }
                        var trMfSerialType = form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                        var chooseFromList = form.ChooseFromLists.Item(pEvent.ChooseFromListUID);
                        var conditions =
                            QualityControlTestTools.GetTransactionDocumentConditions(
                                qualityControlTestPool.U_TransType, qualityControlTestPool.U_BpCode,
                                qualityControlTestPool.U_ItemCode, trMfSerialType);
                        // A null result from GetTransactionDocumentConditions means there are no
                        // matching documents, so the list is cancelled instead of being opened
                        // without a filter.
                        if (conditions == null)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                            SetBubbleEvent(false);
                            return;
                        }
                        chooseFromList.SetConditions(conditions);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the earlier checks, an exception here does not cancel the event.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
                else if (pEvent.ChooseFromListUID == "CFL_MnfOper")
                {
                    try
                    {
                        // A manufacturing order value of zero or less counts as no order selected.
                        // The else branch makes a return unnecessary.
                        if (qualityControlTestPool.U_MnfOrder <= 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_NoManufacturingOrderIsSelected");
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            form.ChooseFromLists.Item(pEvent.ChooseFromListUID).SetConditions(
                                QualityControlTestTools.GetManufacturingOrderOperationConditions(
                                    qualityControlTestPool.U_MnfOrder));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and displayed without cancelling the event.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch only logs. Whether the list still opens depends on whether a branch
                // called SetBubbleEvent(false) before the exception was thrown.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when item 1 was pressed and SAP reports the action as successful.
            if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    IQualityControlTestPool qualityControlTestPool = UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.dt_QualityControlTestPool);
                    qualityControlTestPool.LoadFromForm(itemEvent.CurrentForm);
                    // A document with status "CL" switches the form to view mode; any other status
                    // leaves the form mode unchanged.
                    if (qualityControlTestPool.U_Status == "CL")
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                catch (Exception) { }
                finally
                {
                    // Unfreezes the form whether or not loading the document succeeded.
                    form.Freeze(false);
                }
            }
        }
    }
}
