/*
 * Prepares choose-from-list lookups and handles the main button on the quality control test pool
 * form. Before a lookup opens, it rebuilds the pool document from the form's current values and
 * narrows that lookup with conditions built from those values, such as item code, transaction
 * type, manufacturing order, warehouse or business partner. When a required value is missing, it
 * cancels the lookup with SetBubbleEvent(false) and shows a status bar message. Revision codes use
 * a DataSelector form filled by a query instead of the standard list. After a successful button
 * press, a document whose status is "CL" puts the form into view mode.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    internal class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each handled lookup UID either gets new conditions on the list that raised the event, or
        /// is cancelled so the list never opens. Any other UID matches no case and opens unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFL_event = itemEvent.CFL_Event;
                Form FS1_CurentForm = itemEvent.CurrentForm;
                // A new document is created and filled from the form on every event, so the
                // conditions use values the user has typed but not yet saved.
                IQualityControlTestPool oProduction = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QualityControlTestPool);
                (oProduction as UIUDOBean).LoadFromForm(FS1_CurentForm);

                switch (CFL_event.ChooseFromListUID)
                {
                    case "CFL_Batch":
                        // Batches are filtered by item, transaction type and manufacturing order
                        // together.
                        FS1_CurentForm.ChooseFromLists.Item("CFL_Batch").SetConditions(QualityControlTestTools.GetBatchConditions(

                            oProduction.U_ItemCode, oProduction.U_TransType, oProduction.U_MnfOrder));

                        break;

                    case "CFL_TestProtocolNo":
                        // Test protocols are filtered only by the pool's U_Created value.
                        FS1_CurentForm.ChooseFromLists.Item("CFL_TestProtocolNo").SetConditions(QualityControlTestTools.GetTestProtocolConditionsForPool(oProduction.U_Created));

                        break;

                    case "CFL_SerialNo":
                        FS1_CurentForm.ChooseFromLists.Item("CFL_SerialNo").SetConditions(QualityControlTestTools.GetSerialNumberConditions(oProduction.U_ItemCode));

                        break;

                    case "CFL_RevisionCode":
                        // The DataSelector settings are static and are assigned before the
                        // selector form is loaded below.
                        DataSelectorForm.FormUid = FormUID;
                        // The query lists IDT1 rows whose parent item is the pool's item and whose
                        // Code also appears in an OIDT row for that same item. The SQL dialect
                        // uses bracketed names and N'' literals, while the other database type
                        // uses double-quoted names. A null item code becomes an empty string, and
                        // single quotes are doubled, so O'Ring becomes O''Ring inside the literal.
                        DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQL
                            ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')"
                            : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')"
                            , (oProduction.U_ItemCode ?? string.Empty).Replace("'", "''"));
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                        // The five captions follow the order of the five selected columns.
                        DataSelectorForm.GridCaptions = new string[] {
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")};
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // The standard list is cancelled so that only the DataSelector form
                        // appears.
                        SetBubbleEvent(false);

                        break;

                    case "CFL_ComplaintNo":
                        // A complaint lookup needs both a test protocol and an item. The checks
                        // run in that order, so when both are empty only the protocol message is
                        // shown.
                        if (string.IsNullOrEmpty(oProduction.U_TestProtocolNo))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_TestProtocolIsNotSelected");
                            break;
                        }

                        if (string.IsNullOrEmpty(oProduction.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsNotSelected");
                            break;
                        }

                        try
                        {
                            // If building the complaint conditions throws, the lookup is blocked
                            // and the raw exception text is shown.
                            FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID).SetConditions(QualityControlTestTools.

                                GetComplaintConditions(oProduction.U_ItemCode));
                        }
                        catch (Exception ex)
                        {
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.SetStatusBarMessage(ex.Message, BoMessageTime.bmt_Medium, true);
                        }

                        break;

                    case "CFL_BinCode":

                        try
                        {
                            // The form stays frozen while its conditions change. The finally block
                            // unfreezes it even if building them throws. That exception then
                            // reaches the outer catch, which does not cancel the lookup.
                            FS1_CurentForm.Freeze(true);
                            FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID).SetConditions(GetBinLocationConditions(oProduction.U_WhsCode));
                        }
                        finally
                        {
                            FS1_CurentForm.Freeze(false);
                        }

                        break;

                    case "CFL_BusinessPartnerCode":
                        // The TrMfSerDs value is passed here as a string, while the order and
                        // document cases parse it as a number.
                        string type = FS1_CurentForm.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx;
                        FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID).SetConditions(QualityControlTestTools.GetBusinessPartnerConditions(type, oProduction.U_TransType, oProduction.U_ItemCode));

                        break;

                    case "CFL_ManOrderDocNum":
                        try
                        {
                            // Only transaction types MN and MO filter this list. Any other type
                            // lets the list open without new conditions.
                            if (oProduction.U_TransType == "MN" || oProduction.U_TransType == "MO")
                            {
                                if (string.IsNullOrEmpty(oProduction.U_ItemCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                                    SetBubbleEvent(false);
                                    break;
                                }
                                int trSeq = 0;

                                // TryParse leaves trSeq at 0 when the value is empty or not
                                // numeric. For example, "" gives 0 and "3" gives 3.
                                int.TryParse(FS1_CurentForm.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx, out trSeq);
                                ChooseFromList list = FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID);
                                Conditions conditions = QualityControlTestTools.GetManufacturingOrderDocNumConditions(oProduction.U_TransType, oProduction.U_ItemCode, trSeq);

                                // A null result means there are no matching documents, so the
                                // lookup is cancelled instead of opening empty.
                                if (conditions == null)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                                    SetBubbleEvent(false);
                                    break;
                                }
                                list.SetConditions(conditions);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is recorded and shown, but the event is not cancelled. The
                            // list then opens with whatever conditions it already had.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }

                        break;

                    // All nine document lookups share one path. Their conditions come from the
                    // transaction type, business partner, item and sequence, not from which list
                    // raised the event.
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
                            if (string.IsNullOrEmpty(oProduction.U_ItemCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ItemCodeIsEmpty");
                                SetBubbleEvent(false);
                                break;
                            }

                            // Pick receipts, goods receipts and stock transfers need no business
                            // partner. Every other list in this group does, and is cancelled
                            // without one.
                            if (!(new[] { "CFL_PickReceipt", "CFL_GoodsReceipt", "CFL_StockTransfer" }).Contains(CFL_event.ChooseFromListUID))
                            {
                                if (string.IsNullOrEmpty(oProduction.U_BpCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_BusinessPartnerIsEmpty");
                                    SetBubbleEvent(false);
                                    break;
                                }
                            }

                            int trSeq = 0;
                            int.TryParse(FS1_CurentForm.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx, out trSeq);
                            ChooseFromList list = FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID);
                            // U_BpCode may be empty here for the three lists exempted above.
                            Conditions conditions = QualityControlTestTools.GetTransactionDocumentConditions(oProduction.U_TransType, oProduction.U_BpCode, oProduction.U_ItemCode, trSeq);

                            if (conditions == null)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_ThereAreNoDocuments");
                                SetBubbleEvent(false);
                                break;
                            }
                            list.SetConditions(conditions);
                        }
                        catch (Exception ex)
                        {
                            // Errors are registered and displayed, but the lookup is not
                            // cancelled.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }

                        break;

                    case "CFL_MnfOper":

                        try
                        {
                            // A manufacturing order of zero or below counts as none selected, so
                            // operations cannot be listed.
                            if (oProduction.U_MnfOrder <= 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_QualityControlTest_NoManufacturingOrderIsSelected");
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                FS1_CurentForm.ChooseFromLists.Item(CFL_event.ChooseFromListUID).SetConditions(

                                    QualityControlTestTools.GetManufacturingOrderOperationConditions(oProduction.U_MnfOrder));
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner handlers, such as loading the document or a bin
                // condition error, are only registered. No message is shown and the lookup is not
                // cancelled.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs only when item "1", the form's main action button, was pressed and its action
        /// succeeded.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && itemEvent.ActionSuccess)
            {
                Form FS1_CurentForm = itemEvent.CurrentForm;
                try
                {
                    // The document is reloaded from the form so that the status check sees the
                    // values just saved.
                    IQualityControlTestPool oProduction = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QualityControlTestPool);
                    (oProduction as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    if (oProduction.U_Status == "CL")
                    {
                        // View mode keeps a pool with status "CL" from being edited on this form.
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                    }
                }
                catch (Exception) { }
                finally
                {
                    // The form is unfrozen whether or not loading the document succeeded.
                    FS1_CurentForm.Freeze(false);
                }
            }
        }
    }
}
