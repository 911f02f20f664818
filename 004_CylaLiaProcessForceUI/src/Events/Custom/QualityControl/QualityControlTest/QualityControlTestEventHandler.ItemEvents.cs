/*
 * Handles item events on the quality control test form: attachment-path and header-sort
 * double-clicks, field validation, resizing, transaction-type changes and inventory transfer
 * creation. Most handlers follow the same round trip: create a fresh IQualityControlTest2 through
 * UdoFactoryClass, load it from the form, change fields on the document, then load it back into
 * the form inside a Freeze(true)/Freeze(false) pair so the user sees one repaint. OnValidateBefore
 * and OnValidateAfter share the itemChanged field, and the After handler only acts on what the
 * Before handler decided. Both CreateTransfer overloads store an InventoryTransferData under the
 * form's UniqueID before passing control to InventoryTransferSelectorsManager.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.InventoryTransferSelectors;
using CylaLia.ProcessForce.UI.Events.Helpers;
using QualityControlTools = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the transfer request from the current form and either opens a selection form or
        /// creates the transfer at once, depending on how the item is managed.
        /// </summary>
        private void CreateTransfer(
            PItemEvent itemEvent,
            QualityControlTools.DocumentType documentType,
            QualityControlTools.TransferDirection transferDirection,
            QualityControlTools.TransferType transferType)
        {
            // The document is loaded from the form instead of the database, so unsaved edits on
            // screen are what the transfer is built from.
            IQualityControlTest2 qcTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
            qcTest.LoadFromForm(itemEvent.CurrentForm);
            // DefaultItemWarehouse reads the item's DfltWH column from OITM, matched on ItemCode
            // against the test's U_ItemCode.
            var transferData = new InventoryTransferData()
            {
                QualityControlTestFormId = itemEvent.CurrentForm.UniqueID,
                QualityControlTest2Udo = qcTest,
                DocumentType = documentType,
                TransferDirection = transferDirection,
                TransferType = transferType,
                ManageType = QualityControlTools.GetItemManageType(qcTest),
                DefaultItemWarehouse = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OITM", "DfltWH", "ItemCode", qcTest.U_ItemCode)
            };

            // Stored before the switch because the manager calls below receive only the form's
            // UniqueID, not the data itself.
            Core.UI.Tools.FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "BatchInventoryTransferSelector", transferData);

            // Manage types not listed here fall through the switch with no message and no
            // transfer.
            switch (transferData.ManageType)
            {
                // Serial-and-batch items are routed the same way as plain batch items, through the
                // selection form.
                case QualityControlTools.ManageType.SerialAndBatch:
                case QualityControlTools.ManageType.Batch:
                    var batchInventoryTransferManager = new InventoryTransferSelectorsManager();
                    batchInventoryTransferManager.DisplaySelectionForm(itemEvent.CurrentForm.UniqueID);

                    break;

                // Serial-only items skip the selection form and go straight to creating the
                // transfer.
                case QualityControlTools.ManageType.Serial:
                    var serialInventoryTransferManager = new InventoryTransferSelectorsManager();
                    serialInventoryTransferManager.CreateTransfer(itemEvent.CurrentForm.UniqueID);

                    break;

                // An empty stock list shows a short warning and sets BubbleEvent to false, which
                // cancels further handling of the event that started the transfer.
                case QualityControlTools.ManageType.EmptyBatchStockListError:
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptyBatchesListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    this.SetBubbleEvent(false);

                    break;

                case QualityControlTools.ManageType.EmptySerialStockListError:
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptySerialNumberListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    this.SetBubbleEvent(false);

                    break;
            }
        }

        /// <summary>
        /// Handles double-clicks on the attachments matrix path column and on the header rows of
        /// the two result matrices.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "QctAttMtx":
                    // Only the file path column reacts, and other columns of the attachments
                    // matrix are ignored.
                    if (itemEvent.ColUID == "fpathCol")
                    {
                        var form = itemEvent.CurrentForm;
                        // The finally block releases the freeze even if loading or writing the
                        // document throws.
                        try
                        {
                            form.Freeze(true);
                            IQualityControlTest2 qcTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
                            qcTest.LoadFromForm(form, true);
                            // IsFileDialogDisplayed is a static flag on the form class; it is
                            // cleared here so the next double-click takes the other branch.
                            if (QualityControlTestForm.IsFileDialogDisplayed)
                            {
                                QualityControlTestForm.IsFileDialogDisplayed = false;

                                qcTest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(qcTest.Attachments.U_FullPath))
                                {
                                    var fullPath = qcTest.Attachments.U_FullPath;

                                    // The path is cleared and then written back unchanged, so the
                                    // same value is set again on the document before it is loaded
                                    // back into the form.
                                    qcTest.Attachments.U_FullPath = "";
                                    qcTest.Attachments.U_FullPath = fullPath;

                                    // Add mode is left as it is; in any other mode the form is
                                    // switched to update mode so the change can be saved.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                            else
                            {
                                // Without the dialog flag, the stored full path is split into its
                                // parts, e.g. "C:\docs\a.pdf" gives U_Path "C:\docs" and
                                // U_FileName "a.pdf".
                                qcTest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                                if (!string.IsNullOrEmpty(qcTest.Attachments.U_FullPath))
                                {
                                    qcTest.Attachments.U_Path = System.IO.Path.GetDirectoryName(qcTest.Attachments.U_FullPath);
                                    qcTest.Attachments.U_FileName = System.IO.Path.GetFileName(qcTest.Attachments.U_FullPath);
                                }
                            }

                            // Writes the whole document back, including the attachment line
                            // changed above.
                            qcTest.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                    break;

                // Row 0 is the column title row, so only a double-click on a header sorts; clicks
                // on data rows leave the matrix as it is.
                case "QctTsRMtx":
                    if (itemEvent.Row != 0)
                        break;

                    // Sorting is limited to the columns in SortSupportedColumns, and
                    // TestPropertiesSortType is passed by ref so the direction is kept between
                    // clicks.
                    FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, QualityControlTestForm.Controls.TestResults.Properties.SortSupportedColumns, ref TestPropertiesSortType);
                    break;

                case "QctIPrMtx":
                    if (itemEvent.Row != 0)
                        break;

                    // Same as the test results matrix, but with its own column list and its own
                    // sort state in ItemPropertiesSortType.
                    FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, QualityControlTestForm.Controls.ItemProperties.Properties.SortSupportedColumns, ref ItemPropertiesSortType);
                    break;
            }
        }

        /// <summary>
        /// Decides, before validation completes, whether OnValidateAfter should treat the item as
        /// changed.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var alternativeItemChanged = false;

            try
            {
                // Outside update mode nothing is inspected, but the return still runs the finally
                // block, so itemChanged becomes the event's own ItemChanged.
                if (form.Mode != BoFormMode.fm_UPDATE_MODE)
                    return;
                int row;
                switch (itemEvent.ItemUID)
                {
                    case "QctTsRMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "tstValCol":
                                // Only the tested value column is checked; any other column of
                                // this matrix returns with no extra flag.
                                row = itemEvent.Row;

                                var qcTestTR = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
                                qcTestTR.LoadFromForm(form);

                                // Rows beyond the document's line count end the check without
                                // setting the extra flag.
                                if (row < 0 || row > qcTestTR.TestResults.Count)
                                    return;
                                qcTestTR.TestResults.SetCurrentLine(row - 1);
                                // A tested value of 0 counts as a change even when the event
                                // reports none, so the After handler still recalculates the line.
                                if (qcTestTR.TestResults.U_TestedValue == 0)
                                {
                                    alternativeItemChanged = true;
                                }
                                break;
                            default:
                                return;
                        }

                        break;

                    case "QctIPrMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "tstValCol":
                                row = itemEvent.Row;
                                var qcTestIP = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
                                qcTestIP.LoadFromForm(form);
                                if (row < 0 || row > qcTestIP.ItemProperties.Count)
                                    return;
                                qcTestIP.ItemProperties.SetCurrentLine(row - 1);
                                if (qcTestIP.ItemProperties.U_TestedValue == 0)
                                {
                                    alternativeItemChanged = true;
                                }

                                break;

                            default:
                                return;
                        }

                        break;
                }
            }
            finally
            {
                // Every path through the try, including each early return, ends here, so
                // itemChanged is set on every call.
                if (alternativeItemChanged || itemEvent.ItemChanged)
                    itemChanged = true;
                else itemChanged = false;
            }
        }

        /// <summary>
        /// Acts only when OnValidateBefore marked the item as changed; otherwise the whole handler
        /// does nothing.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemChanged)
            {
                IQualityControlTest2 qcTest;
                // For controls in validatingControls, empty header fields are filled with defaults
                // before the per-item work below.
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    qcTest = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;

                    try
                    {
                        form.Freeze(true);

                        // Each default is applied only when the field is empty, so values the user
                        // or a saved document already set are kept.
                        qcTest.LoadFromForm(form, true);

                        if (string.IsNullOrEmpty(qcTest.U_Status))
                            qcTest.U_Status = "CR";
                        if (string.IsNullOrEmpty(qcTest.U_TestStatus))
                            qcTest.U_TestStatus = "TD";
                        if (string.IsNullOrEmpty(qcTest.U_InvMove))
                            qcTest.U_InvMove = "PS";
                        if (string.IsNullOrEmpty(qcTest.U_TransType))
                            qcTest.U_TransType = "PG";

                        qcTest.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Item-specific work runs after the default-filling block above, so a control can
                // get both.
                switch (itemEvent.ItemUID)
                {
                    case "MnfDcNTbx":
                        // Acts only when the manufacturing document number box is cleared or holds
                        // only whitespace.
                        if (string.IsNullOrEmpty((form.Items.Item(itemEvent.ItemUID).Specific as EditText).Value.Trim()))
                        {
                            IQualityControlTest2 qcTestMnfOrder = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
                            qcTestMnfOrder.LoadFromForm(form, true);
                            // Resetting U_MnfOrder to 0 clears the link to the manufacturing order
                            // on the document.
                            qcTestMnfOrder.U_MnfOrder = 0;
                            qcTestMnfOrder.LoadToForm(form);

                            // The user data source is set separately because it is not filled by
                            // LoadToForm; after this it holds "0".
                            UserDataSource mnfDocNumberDataSource = form.DataSources.UserDataSources.Item("TrMfDNmDs");
                            mnfDocNumberDataSource.Value = qcTestMnfOrder.U_MnfOrder.ToString();
                        }
                        break;

                    // Changing the test protocol number refreshes the document, fills defaults and
                    // recolors both property matrices.
                    case "TstPrNTbx":
                        var qcTestMnfDocNo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;

                        try
                        {
                            form.Freeze(true);

                            qcTestMnfDocNo.LoadFromForm(form);

                            // The protocol number is cleared and set back to the same value before
                            // the document is written back to the form.
                            var manufactureResourceGroup = qcTestMnfDocNo.U_TestProtocolNo;
                            qcTestMnfDocNo.U_TestProtocolNo = "";
                            qcTestMnfDocNo.U_TestProtocolNo = manufactureResourceGroup;

                            // U_Created is set to the company date only together with a first
                            // status, so a test that already has a status keeps its creation date.
                            if (string.IsNullOrEmpty(qcTestMnfDocNo.U_Status))
                            {
                                qcTestMnfDocNo.U_Status = "CR";
                                qcTestMnfDocNo.U_Created = ConnectionHolder.GetCompanyDate(string.Empty);
                            }
                            if (string.IsNullOrEmpty(qcTestMnfDocNo.U_TestStatus))
                                qcTestMnfDocNo.U_TestStatus = "TD";
                            if (string.IsNullOrEmpty(qcTestMnfDocNo.U_InvMove))
                                qcTestMnfDocNo.U_InvMove = "PS";
                            if (string.IsNullOrEmpty(qcTestMnfDocNo.U_TransType))
                                qcTestMnfDocNo.U_TransType = "PG";

                            qcTestMnfDocNo.LoadToForm(form);

                            // Both matrices are recolored after LoadToForm, so the colors match
                            // the values just written to the form.
                            FormTools.ColorQCTestFormTestPropertyMatrix(form, qcTestMnfDocNo, 0);
                            FormTools.ColorQCTestFormItemPropertyMatrix(form, qcTestMnfDocNo, 0);
                        }
                        catch (Exception ex)
                        {
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // The bin code box is enabled or disabled according to
                    // ItemUtils.CkeckBinEbabledWarehouse for the selected warehouse.
                    case "WhsCodTbx":
                        var qcTestItem = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
                        qcTestItem.LoadFromForm(form);
                        try
                        {
                            form.Freeze(true);
                            form.Items.Item("BinCodTbx").Enabled = Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse(string.Empty, qcTestItem.U_WhsCode);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // A change in any column that feeds the comparison (tested value, reference
                    // code, expression or range bounds) recalculates that row's result status.
                    case "QctTsRMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "tstValCol":
                            case "refCodCol":
                            case "exprCol":
                            case "valFrmCol":
                            case "valToCol":
                                SetTestPropertiesLineResultStatus(form, itemEvent.Row);
                                break;
                        }

                        break;

                    // Same as the test results matrix, using the item property matrix's own column
                    // IDs.
                    case "QctIPrMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "tstValCol":
                            case "iprRfCCol":
                            case "iprExpCol":
                            case "iprRVFCol":
                            case "iprRVTCol":
                                SetItemPropertiesLineResultStatus(form, itemEvent.Row);
                                break;
                        }
                        break;

                    // Any other control is handled only if it is in validatingControls, in which
                    // case both property matrices are recolored.
                    default:
                        if (!validatingControls.Contains(itemEvent.ItemUID))
                            break;

                        var qcTestColor = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;

                        try
                        {
                            form.Freeze(true);

                            qcTestColor.LoadFromForm(form);

                            FormTools.ColorQCTestFormTestPropertyMatrix(form, qcTestColor, 0);
                            FormTools.ColorQCTestFormItemPropertyMatrix(form, qcTestColor, 0);
                        }
                        catch (Exception ex)
                        {
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Re-lays out the form after a resize: aligns the buttons under the rectangle, stacks the
        /// quantity fields and caps the batch and serial matrix widths.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Skipped while the restore helper has resize handling turned off or before it has
            // registered the form as loaded.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            if (!formRestoreAdjHelper.IsFormLoaded(FormUID))
                return;

            Form form = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The generic resizer runs only for visible forms, but the manual layout below runs in
            // every case.
            if (form.Visible)
                formresizer.Resize(ref form);

            Items items = form.Items;
            Item item1 = items.Item("1");
            Item item2 = items.Item("2");
            Item yourCustomizeFields = items.Item("YoCnAlBtn");
            Item rectangle = items.Item("rectangle");
            Item itemMtxBatch = form.Items.Item("QctBnMtx");
            Item itemMtxSerial = form.Items.Item("QctSnMtx");

            try
            {
                form.Freeze(true);

                // Buttons sit 23 units below the rectangle, e.g. Top 400 and Height 50 give 473.
                var buttonsTop = rectangle.Top + rectangle.Height + 23;
                item1.Top = buttonsTop;
                item2.Top = buttonsTop;
                yourCustomizeFields.Top = buttonsTop;
                // Right-aligns the button with the rectangle's right edge.
                yourCustomizeFields.Left = rectangle.Left + rectangle.Width - yourCustomizeFields.Width;

                Item sampleSizeLabel = items.Item("SmpSizLbl");
                Item sampleSizeTextBox = items.Item("SmpSizTbx");
                Item uomLabel = items.Item("UoMLbl");
                Item uomTextBox = items.Item("UoMTbx");
                Item defectsMatrix = items.Item("QctDefMtx");
                Item passQtyLabel = items.Item("PasQtyLbl");
                Item passQtyTextBox = items.Item("PasQtyTbx");
                Item defQtyLabel = items.Item("DefQtyLbl");
                Item defQtyTextBox = items.Item("DefQtyTbx");

                // The defects matrix spans from the sample size label to the end of its text box,
                // e.g. label Left 10 and text box Left 120, Width 80 give width 190.
                defectsMatrix.Width = sampleSizeTextBox.Left + sampleSizeTextBox.Width - sampleSizeLabel.Left;

                // The vertical gap between the sample size and UoM boxes is reused as the row
                // spacing, e.g. UoM Top 100 minus sample Top 80 minus Height 14 gives 6.
                var margin = uomTextBox.Top - sampleSizeTextBox.Top - sampleSizeTextBox.Height;

                passQtyLabel.Left = sampleSizeLabel.Left;
                passQtyLabel.Width = sampleSizeLabel.Width;
                // With the numbers above, the pass quantity row goes to 100 + 14 + 6 = 120 and the
                // defect quantity row to 120 + 14 + 6 = 140.
                passQtyLabel.Top = uomLabel.Top + uomLabel.Height + margin;

                passQtyTextBox.Left = sampleSizeTextBox.Left;
                passQtyTextBox.Width = sampleSizeTextBox.Width;
                passQtyTextBox.Top = uomLabel.Top + uomLabel.Height + margin;

                defQtyLabel.Left = passQtyLabel.Left;
                defQtyLabel.Width = passQtyLabel.Width;
                defQtyLabel.Top = passQtyLabel.Top + uomLabel.Height + margin;

                defQtyTextBox.Left = passQtyTextBox.Left;
                defQtyTextBox.Width = passQtyTextBox.Width;
                defQtyTextBox.Top = passQtyTextBox.Top + uomLabel.Height + margin;

                // The batch and serial matrices may shrink freely but are never wider than 170
                // after this.
                if (itemMtxBatch.Width > 170)
                    itemMtxBatch.Width = 170;

                if (itemMtxSerial.Width > 170)
                    itemMtxSerial.Width = 170;

                // The COM wrappers fetched inside the try are released here; the ones fetched
                // before it are released in finally.
                Core.DI.Tools.Memory.ReleaseComObject(passQtyLabel);
                Core.DI.Tools.Memory.ReleaseComObject(passQtyTextBox);
                Core.DI.Tools.Memory.ReleaseComObject(defQtyLabel);
                Core.DI.Tools.Memory.ReleaseComObject(defQtyTextBox);
                Core.DI.Tools.Memory.ReleaseComObject(sampleSizeLabel);
                Core.DI.Tools.Memory.ReleaseComObject(sampleSizeTextBox);
                Core.DI.Tools.Memory.ReleaseComObject(defectsMatrix);
                Core.DI.Tools.Memory.ReleaseComObject(uomLabel);
                Core.DI.Tools.Memory.ReleaseComObject(uomTextBox);
                Core.DI.Tools.Memory.ReleaseComObject(itemMtxBatch);
                Core.DI.Tools.Memory.ReleaseComObject(itemMtxSerial);
            }
            finally
            {
                // The form is unfrozen first, then the items read before the try are released,
                // even if the layout code threw.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(rectangle);
                Core.DI.Tools.Memory.ReleaseComObject(yourCustomizeFields);
                Core.DI.Tools.Memory.ReleaseComObject(item2);
                Core.DI.Tools.Memory.ReleaseComObject(item1);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Applies a new transaction type to the form: enables the manufacturing fields, clears the
        /// old link when itemChanged is true, and refreshes the series, link and choose-from-list
        /// settings for the type.
        /// </summary>
        internal static void TransactionTypeComboBoxSelectedAfter(Form form, bool itemChanged = true)
        {
            try
            {
                form.Freeze(true);

                IQualityControlTest2 qualityControl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                qualityControl.LoadFromForm(form, true);
                // The series combo and document number box are always enabled, while the operation
                // code box is enabled only for type "MO".
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                form.Items.Item("MnfOCdTbx").Enabled = qualityControl.U_TransType == "MO";
                // With itemChanged false, the manufacturing fields keep their values and only the
                // type-dependent controls are refreshed.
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
                    qualityControl.LoadToForm(form);
                }
                // These four calls take U_TransType from the loaded document, so they run whether
                // or not the fields above were cleared.
                QualityControlTestTools.RefreshDocumentSeriesComboBox(form, qualityControl.U_TransType);
                QualityControlTestTools.SetDefaultSeriesForTransactionDocument(form, qualityControl.U_TransType);
                QualityControlTestTools.SetLinkObjectTransactionDocument(form, qualityControl.U_TransType);
                QualityControlTestTools.SetChooseFromListTransactionDocument(form, qualityControl.U_TransType);
            }
            catch (Exception ex)
            {
                // Failures are registered and not rethrown; the finally block still unfreezes the
                // form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Works like the other overload but also sets FormTitle from the translation of the
        /// clicked button's item ID and switches on a different set of manage types.
        /// </summary>
        void CreateTransfer(PItemEvent itemEvent, string youCanAlsoItemId,
            QualityControlTools.DocumentType documentType,
            QualityControlTools.TransferDirection transferDirection,
            QualityControlTools.TransferType transferType)
        {
            IQualityControlTest2 qualityControl = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTest);
            qualityControl.LoadFromForm(itemEvent.CurrentForm);
            InventoryTransferData inventoryTransferData = new InventoryTransferData();
            inventoryTransferData.QualityControlTestFormId = itemEvent.CurrentForm.UniqueID;
            inventoryTransferData.QualityControlTest2Udo = qualityControl;
            inventoryTransferData.DocumentType = documentType;
            inventoryTransferData.TransferDirection = transferDirection;
            inventoryTransferData.TransferType = transferType;
            inventoryTransferData.ManageType = QualityControlTools.GetItemManageType(qualityControl);
            inventoryTransferData.DefaultItemWarehouse = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OITM",
                "DfltWH", "ItemCode", qualityControl.U_ItemCode);
            // The title comes from the button's translated caption, so the selector form shows
            // which action started it.
            inventoryTransferData.FormTitle = FormTools.GetYouCanAlsoButtonItemsTranslation(youCanAlsoItemId);

            // Stored under the same key as in the other overload, before the manager calls that
            // receive only the form's UniqueID.
            FormDataHolder.SetResource(itemEvent.CurrentForm.UniqueID, "BatchInventoryTransferSelector", inventoryTransferData);
            switch (inventoryTransferData.ManageType)
            {
                // Batch-managed and serial-managed items both open the selection form so the user
                // can choose the batches or serial numbers to move.
                case QualityControlTools.ManageType.ByBatches:
                case QualityControlTools.ManageType.BySerialNumbers:
                    new InventoryTransferSelectorsManager().DisplaySelectionForm(itemEvent.CurrentForm.UniqueID);
                    break;
                // Items with no batch or serial tracking need no selection, so the transfer is
                // created directly.
                case QualityControlTools.ManageType.NoSpecificSelection:
                    new InventoryTransferSelectorsManager().CreateTransfer(itemEvent.CurrentForm.UniqueID);
                    break;
                // When the required batches or serial numbers are missing, a warning is shown and
                // BubbleEvent is set to false so the event does not go further.
                case QualityControlTools.ManageType.BatchItemNotSelected:
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptyBatchesListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    base.SetBubbleEvent(false);
                    break;
                case QualityControlTools.ManageType.SerialItemNotSelected:
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCTest_EmptySerialNumberListError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    base.SetBubbleEvent(false);
                    break;
            }
        }
    }
}
