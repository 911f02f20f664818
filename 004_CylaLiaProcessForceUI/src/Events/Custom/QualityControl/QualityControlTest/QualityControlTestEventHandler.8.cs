/*
 * Drives the quality control test form's item events. It handles a transaction type change, starts
 * inventory transfers, handles double-clicks on the attachment and result matrices, and validates
 * tested values. Each handler creates a fresh quality control test document and fills it from the
 * form with LoadFromForm, so decisions use the values currently on screen. CreateTransfer passes
 * its prepared data to the transfer selector manager through FormDataHolder, keyed by this form's
 * unique ID. OnValidateBefore reports its outcome through the itemChanged member rather than a
 * return value.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;
using QualityControlTools = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;
using CylaLia.ProcessForce.Tools.InventoryTransferSelectors;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        #region Functions

        /// <summary>
        /// Re-applies the form state for the selected transaction type. Passing itemChanged as
        /// false keeps the current order, operation and partner values and only refreshes enabling,
        /// series, link and choose-from-list settings.
        /// </summary>
        internal static void TransactionTypeComboBoxSelectedAfter(Form form, bool itemChanged = true)
        {
            try
            {
                // Freezing stops the form redrawing while many items change; the finally block
                // unfreezes it even when a step throws.
                form.Freeze(true);

                IQualityControlTest2 qualityControl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                (qualityControl as UIUDOBean).LoadFromForm(form);
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                // Only the "MO" transaction type makes the operation code box editable; any other
                // type, including an empty one, disables it.
                form.Items.Item("MnfOCdTbx").Enabled = qualityControl.U_TransType == "MO";
                // A changed type clears the manufacturing order, operation, business partner code
                // and the derived display fields, so a selection made for the old type is not
                // kept; LoadToForm then writes these blanks back to the form.
                if (itemChanged)
                {
                    qualityControl.U_MnfOrder = 0;
                    qualityControl.U_MnfOprCode = string.Empty;
                    qualityControl.U_BpCode = string.Empty;
                    qualityControl.DS_ManufacturingDocNum = string.Empty;
                    qualityControl.DS_ManufacturingOperationName = string.Empty;
                    qualityControl.DS_ManufacturingOperationStatus = string.Empty;
                    qualityControl.DS_ManufacturingOperationTableCode = string.Empty;
                    qualityControl.DS_ManufacturingSeries = string.Empty;
                    (qualityControl as UIUDOBean).LoadToForm(form);
                }
                // These four calls all receive the transaction type read from the form before the
                // reset, which the reset does not change.
                QualityControlTestTools.RefreshDocumentSeriesComboBox(form, qualityControl.U_TransType);
                QualityControlTestTools.SetDefaultSeriesForTransactionDocument(form, qualityControl.U_TransType);
                QualityControlTestTools.SetLinkObjectTransactionDocument(form, qualityControl.U_TransType);
                QualityControlTestTools.SetChooseFromListTransactionDocument(form, qualityControl.U_TransType);
            }
            catch (Exception ex)
            {
                // Errors are registered through ExceptionHandler instead of being rethrown, so the
                // caller continues and the finally block still unfreezes the form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Functions

        #region Create Transfers

        /// <summary>
        /// Collects everything the transfer selector needs from the current form into one
        /// InventoryTransferData object. It then either opens a selection form, creates the
        /// transfer directly, or refuses when nothing was selected.
        /// </summary>
        void CreateTransfer(PItemEvent itemEvent, string youCanAlsoItemId,
            QualityControlTools.DocumentType documentType,
            QualityControlTools.TransferDirection transferDirection,
            QualityControlTools.TransferType transferType)
        {
            IQualityControlTest2 qualityControl = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTest);
            (qualityControl as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
            InventoryTransferData inventoryTransferData = new InventoryTransferData();
            inventoryTransferData.QualityControlTestFormId = itemEvent.CurrentForm.UniqueID;
            inventoryTransferData.QualityControlTest2Udo = qualityControl;
            inventoryTransferData.DocumentType = documentType;
            inventoryTransferData.TransferDirection = transferDirection;
            inventoryTransferData.TransferType = transferType;
            inventoryTransferData.ManageType = QualityControlTools.GetItemManageType(qualityControl);
            // The default warehouse is read from the DfltWH column of OITM for the document's item
            // code.
            inventoryTransferData.DefaultItemWarehouse = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OITM",
                "DfltWH", "ItemCode", qualityControl.U_ItemCode);
            inventoryTransferData.FormTitle = FormTools.GetYouCanAlsoButtonItemsTranslation(youCanAlsoItemId);

            // The data is stored under this form's unique ID before the switch, so it is already
            // in place when the manager is called with that same ID.
            FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "BatchInventoryTransferSelector", inventoryTransferData);
            // There is no default branch, so any other manage type leaves the stored data in place
            // and does nothing more.
            switch (inventoryTransferData.ManageType)
            {
                case QualityControlTools.ManageType.ByBatches:
                case QualityControlTools.ManageType.BySerialNumbers:
                    new InventoryTransferSelectorsManager().DisplaySelectionForm(itemEvent.CurrentForm.UniqueID);
                    break;
                case QualityControlTools.ManageType.NoSpecificSelection:
                    new InventoryTransferSelectorsManager().CreateTransfer(itemEvent.CurrentForm.UniqueID);
                    break;
                case QualityControlTools.ManageType.BatchItemNotSelected:
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptyBatchesListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    // Setting BubbleEvent to false stops the triggering event from going on after
                    // the warning is shown.
                    base.SetBubbleEvent(false);
                    break;
                case QualityControlTools.ManageType.SerialItemNotSelected:
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptySerialNumberListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    base.SetBubbleEvent(false);
                    break;
            }
        }

        #endregion Create Transfers

        #region Events Handling

        /// <summary>
        /// Double-clicks on the attachment matrix open file handling, and double-clicks on a header
        /// of either result matrix sort that matrix.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "QctAttMtx":
                    // The static flag is copied into a local because a property cannot be passed
                    // by ref, and the updated value is copied back afterwards.
                    bool isFileDialogDisplayed = QualityControlTestForm.IsFileDialogDisplayed;
                    Attachments.AttachmentsMatrixOnDoubleClickAfter("QctAttMtx", "fpathCol", ObjectTypes.QualityControlTest, itemEvent,
                        ref isFileDialogDisplayed);
                    QualityControlTestForm.IsFileDialogDisplayed = isFileDialogDisplayed;
                    break;

                case "QctTsRMtx":
                    // Row 0 is the column header, so only header double-clicks sort. The sort
                    // state field is passed by ref so the next click can use the direction chosen
                    // now.
                    if (itemEvent.Row == 0)
                        FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, FormTools.QualityControlTestFormConst.Controls.TestResults.Properties.SortSupportedColumns, ref TestPropertiesSortType);
                    break;

                case "QctIPrMtx":
                    if (itemEvent.Row == 0)
                        FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, FormTools.QualityControlTestFormConst.Controls.ItemProperties.Properties.SortSupportedColumns, ref ItemPropertiesSortType);
                    break;
            }
        }

        /// <summary>
        /// Only in update mode, an edit of the tested value column in either matrix counts as a
        /// change when that row's stored tested value is 0.0, even if the event itself reports no
        /// change.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            bool itemCahnged;
            Form form = itemEvent.CurrentForm;
            itemCahnged = false;
            try
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    int row = itemEvent.Row;
                    switch (itemEvent.ItemUID)
                    {
                        case "QctTsRMtx":
                            if (itemEvent.ColUID == "tstValCol")
                            {
                                var qualityControl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                                (qualityControl as UIUDOBean).LoadFromForm(form);
                                // Matrix rows start at 1 and document lines at 0, so row 3 selects
                                // line index 2; the upper bound keeps the row within the line
                                // count.
                                if (row >= 0 && row <= qualityControl.TestResults.Count)
                                {
                                    qualityControl.TestResults.SetCurrentLine(row - 1);
                                    // The value compared is the one loaded from the form, so a row
                                    // whose tested value is still 0.0 is treated as changed.
                                    if (qualityControl.TestResults.U_TestedValue == 0.0)
                                    {
                                        itemCahnged = true;
                                    }
                                }
                            }
                            break;

                        case "QctIPrMtx":
                            if (itemEvent.ColUID == "tstValCol")
                            {
                                var qualityControl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                                (qualityControl as UIUDOBean).LoadFromForm(form);
                                if (row >= 0 && row <= qualityControl.ItemProperties.Count)
                                {
                                    qualityControl.ItemProperties.SetCurrentLine(row - 1);
                                    if (qualityControl.ItemProperties.U_TestedValue == 0.0)
                                    {
                                        itemCahnged = true;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            finally
            {
                // This runs in finally, so itemChanged is set even if loading the document throws;
                // since there is no catch, that exception still propagates afterwards.
                itemChanged = (itemCahnged || itemEvent.ItemChanged);
            }
        }

        #endregion
    }
}
