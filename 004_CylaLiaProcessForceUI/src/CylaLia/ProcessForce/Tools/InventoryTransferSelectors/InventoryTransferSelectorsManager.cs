/*
 * Backs a selection form opened from a quality-control test form, and builds an inventory transfer
 * draft from the batch or serial quantities chosen on it. DisplaySelectionForm takes the
 * InventoryTransferData stored by FormDataHolder under the test form id. It loads the form and
 * fills the batch or serial matrix from GetWarehouseLines. It then registers the instance in the
 * static Instances map and sets which controls are visible or editable. CreateTransfer takes the
 * same stored data, registers the instance under a temporary key and runs DoInventoryTransfer.
 * DoInventoryTransfer reads the matrix rows back into ExchangeData.WarehouseLines and passes them
 * to CreateTransferDocument, which adds a draft, opens it, and then removes it. Each method uses
 * ExchangeData, so one of the two public entry points must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using static CylaLia.ProcessForce.API.Queries.Query;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using String = System.String;

using SAPbobsCOM;
using SAPbouiCOM;
using Items = SAPbouiCOM.Items;
using BoYesNoEnum = SAPbobsCOM.BoYesNoEnum;

namespace CylaLia.ProcessForce.Tools.InventoryTransferSelectors
{
    /// <summary>
    /// Holds the selection form and its exchange data for one quality-control test. It keeps itself
    /// reachable through the static Instances map while it is in use.
    /// </summary>
    internal class InventoryTransferSelectorsManager
    {
        #region Variables

        /// <summary>
        /// Shared by every instance. Keys are either the selection form's UniqueID or a temporary
        /// "testFormId_ticks" key made by CreateTransfer. SetInstance overwrites an existing key
        /// instead of adding a duplicate.
        /// </summary>
        internal static Dictionary<string, InventoryTransferSelectorsManager> Instances =
            new Dictionary<string, InventoryTransferSelectorsManager>(1);

        #endregion

        #region Properties

        /// <summary>
        /// Set only by DisplaySelectionForm. It stays null after CreateTransfer unless the same
        /// instance loaded a form earlier, and the read-back methods then return empty lists.
        /// </summary>
        public Form Form { get; private set; }

        /// <summary>
        /// Filled from FormDataHolder by both public methods. Every private method dereferences it
        /// without a null check.
        /// </summary>
        public InventoryTransferData ExchangeData { get; private set; }

        public List<string> UserColumns { get; set; }

        public Dictionary<string, string> UserColumnBindingIds { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every property null. ExchangeData has to be set through CreateTransfer or
        /// DisplaySelectionForm before any other member is called.
        /// </summary>
        public InventoryTransferSelectorsManager()
        {
            Form = null;
            ExchangeData = null;
            UserColumns = null;
            UserColumnBindingIds = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing when the test form id is null or empty, or when no
        /// "BatchInventoryTransferSelector" resource is stored for it. Otherwise it runs the
        /// transfer under a temporary Instances key.
        /// </summary>
        public void CreateTransfer(String qcTestFormId)
        {
            try
            {
                if (!String.IsNullOrEmpty(qcTestFormId))
                {
                    InventoryTransferData exchangeData =
                        FormDataHolder.GetResource(qcTestFormId, "BatchInventoryTransferSelector");
                    if (exchangeData != null)
                    {
                        ExchangeData = exchangeData;
                        // The tick suffix keeps the key apart from form UniqueIDs and from earlier
                        // runs for the same test form. For example, test form "F12" at tick 5000
                        // gives "F12_5000".
                        string instanceId = String.Format("{0}_{1}", qcTestFormId, DateTime.Now.Ticks);
                        try
                        {
                            // Registered before the transfer so the instance can be found through
                            // Instances while DoInventoryTransfer runs.
                            SetInstance(instanceId);
                            Instances[instanceId].DoInventoryTransfer();
                        }
                        finally
                        {
                            // Runs even when the transfer throws, so the temporary key never stays
                            // in the shared map.
                            if (Instances.ContainsKey(instanceId))
                                Instances.Remove(instanceId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows the exception unchanged, so callers get the original stack.
                throw;
            }
        }

        /// <summary>
        /// Loads the selection form, fills it for the test's manage type and registers it under the
        /// form's UniqueID. It does nothing for an empty id or when no data is stored.
        /// </summary>
        public void DisplaySelectionForm(String qcTestFormId)
        {
            try
            {
                if (!String.IsNullOrEmpty(qcTestFormId))
                {
                    InventoryTransferData exchangeData =
                        FormDataHolder.GetResource(qcTestFormId, "BatchInventoryTransferSelector");
                    if (exchangeData != null)
                    {
                        ExchangeData = exchangeData;
                        Form = FormDispatcher.Dispatch("DORBEFEN_QCTBatchInvTsr").LoadForm();
                        try
                        {
                            // Freezing around the bulk fill means the form redraws once. The
                            // finally block unfreezes it even if loading fails.
                            Form.Freeze(true);
                            // Only Batch loads the batch table. Every other manage type, Item
                            // included, goes through LoadSerialData.
                            if (ExchangeData.ManageType == API.Documents.QualityControl.QualityControlTools.ManageType.Batch)
                                LoadBatchData();
                            else
                                LoadSerialData();
                            // Called with no id, so it keys on Form.UniqueID. That is why it must
                            // come after LoadForm has set Form.
                            SetInstance();
                            // CustomizeForm freezes and unfreezes the form itself while this outer
                            // freeze is still held.
                            CustomizeForm(Form);
                        }
                        finally
                        {
                            Form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the matrix for the manage type and records it as the settings matrix. Single
        /// transfers hide the sample totals and lock the quantity and selection columns, while Full
        /// transfers unlock them. An Item manage type leaves both matrices as they are.
        /// </summary>
        private void CustomizeForm(Form form)
        {
            form.Freeze(true);
            form.Title = ExchangeData.FormTitle;
            Items items = form.Items;
            Item totNoSmLbl = items.Item("TotNoSmLbl");
            Item totNoSmTbx = items.Item("TotNoSmTbx");
            Item remQtyLbl = items.Item("RemQtyLbl");
            Item remQtyTbx = items.Item("RemQtyTbx");
            Item batDataMtx = items.Item("BatDataMtx");
            Matrix batchMatrix = batDataMtx.Specific as Matrix;
            Columns batColumns = batchMatrix.Columns;
            Column trQtyInColBat = batColumns.Item("TrQtyIn");
            Column qtyToTrColBat = batColumns.Item("QtyToTr");
            Item serDataMtx = items.Item("SerDataMtx");
            Matrix serialMatrix = serDataMtx.Specific as Matrix;
            Columns serColumns = serialMatrix.Columns;
            Column selectedColSer = serColumns.Item("Selected");
            try
            {
                // Only Batch and Serial have cases. Other values leave visibility and MatrixUID
                // unchanged.
                switch (ExchangeData.ManageType)
                {
                    case API.Documents.QualityControl.QualityControlTools.ManageType.Batch:
                        batDataMtx.Visible = true;
                        serDataMtx.Visible = false;
                        // Points the form settings at the matrix that is shown, so the settings
                        // follow the visible grid.
                        form.Settings.MatrixUID = "BatDataMtx";
                        break;
                    case API.Documents.QualityControl.QualityControlTools.ManageType.Serial:
                        serDataMtx.Visible = true;
                        batDataMtx.Visible = false;
                        form.Settings.MatrixUID = "SerDataMtx";
                        break;
                }
                switch (ExchangeData.TransferType)
                {
                    // In a Single transfer the Load methods have already filled each row with its
                    // available quantity, or "Y" for serials. Locking the columns keeps those
                    // values as loaded.
                    case API.Documents.QualityControl.QualityControlTools.TransferType.Single:
                        totNoSmLbl.Visible = false;
                        totNoSmTbx.Visible = false;
                        remQtyLbl.Visible = false;
                        remQtyTbx.Visible = false;
                        qtyToTrColBat.Editable = false;
                        selectedColSer.Editable = false;
                        break;
                    // In a Full transfer rows start at zero or "N", so the user must enter
                    // quantities or tick serials. The totals labels keep their visibility.
                    case API.Documents.QualityControl.QualityControlTools.TransferType.Full:
                        qtyToTrColBat.Editable = true;
                        selectedColSer.Editable = true;
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
                // Each COM reference taken above is released in the finally block, so the wrappers
                // are freed even if a switch branch throws.
                Memory.ReleaseComObject(totNoSmLbl, totNoSmTbx, remQtyLbl, remQtyTbx);
                Memory.ReleaseComObject(selectedColSer, trQtyInColBat, qtyToTrColBat);
                Memory.ReleaseComObject(batColumns, batchMatrix, batDataMtx);
                Memory.ReleaseComObject(serColumns, serialMatrix, serDataMtx, items);
            }

            try
            {
                // Runs after the form is unfrozen. Any exception from activating menu "1300" is
                // discarded, so display still completes.
                ConnectionHolder.Application.Menus.Item("1300").Activate();
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        /// <summary>
        /// Maps the given id, or Form.UniqueID when the id is blank, to this instance. Calling it
        /// twice with the same key keeps one entry.
        /// </summary>
        private void SetInstance(String id = "")
        {
            String instanceKey = String.IsNullOrWhiteSpace(id) ? Form.UniqueID : id;
            if (Instances.ContainsKey(instanceKey))
                Instances[instanceKey] = this;
            else
                Instances.Add(instanceKey, this);
        }

        /// <summary>
        /// Builds a draft from ExchangeData.WarehouseLines. Batch and Serial add one line per
        /// source warehouse other than the target, while Item adds a single line of quantity 1. The
        /// draft is added, opened and then removed. The parameter decides the document type,
        /// direction and caption, and the rest reads the ExchangeData property, which
        /// DoInventoryTransfer passes in as that parameter.
        /// </summary>
        private void CreateTransferDocument(InventoryTransferData exchangeData)
        {
            String firstWarehouse = String.Empty;
            String secondWarehouse = String.Empty;
            StockTransfer draft =
                ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);
            // Production tests make the draft an inventory transfer request, and every other
            // document type makes it a stock transfer.
            draft.DocObjectCode = exchangeData.DocumentType == API.Documents.QualityControl.QualityControlTools.DocumentType.Production ? BoObjectTypes.oInventoryTransferRequest : BoObjectTypes.oStockTransfer;
            // Looks up the item's inventory unit entry once. Every line uses it with UseBaseUnits
            // set.
            Int32 uomEntry =
                QueryManager.ExecuteSimpleQuery<Int32>("", "OITM", "IUoMEntry", "ItemCode",
                    ExchangeData.QualityControlTest2Udo.U_ItemCode);
            String revisionName =
                ItemDetails.GetRevisionName("", ExchangeData.QualityControlTest2Udo.U_ItemCode,
                    ExchangeData.QualityControlTest2Udo.U_RevCode);
            // Sent moves stock from the default item warehouse into the test's warehouse, and any
            // other direction moves it the other way.
            Boolean sentTo = exchangeData.TransferDirection == API.Documents.QualityControl.QualityControlTools.TransferDirection.Sent;
            String targetWarehouse = sentTo ? ExchangeData.QualityControlTest2Udo.U_WhsCode : ExchangeData.DefaultItemWarehouse;
            String sourceWarehouse = sentTo ? ExchangeData.DefaultItemWarehouse : ExchangeData.QualityControlTest2Udo.U_WhsCode;
            draft.FromWarehouse = sourceWarehouse;
            draft.ToWarehouse = targetWarehouse;
            // Seeds the first line's source. Batch and Serial lines override it per warehouse.
            draft.Lines.FromWarehouseCode = sourceWarehouse;
            var lineData = ExchangeData.WarehouseLines;
            try
            {
                Int32 linesCount = 0;
                switch (ExchangeData.ManageType)
                {
                    case API.Documents.QualityControl.QualityControlTools.ManageType.Batch:
                        // Groups rows by source warehouse and skips any whose source is the
                        // target. For example, rows (B1, W01, 3), (B2, W01, 2) and (B3, W02, 0)
                        // going to target Q give W01 with 5 and W02 with 0, so only W01 becomes a
                        // line.
                        foreach (String warehouseCode in lineData.Where(p => p.WhsCodeFrom != targetWarehouse).Select(p => p.WhsCodeFrom).Distinct().ToList())
                        {
                            // The first warehouse with a nonzero total later becomes the header's
                            // FromWarehouse. In the example that is W01.
                            if (String.IsNullOrEmpty(firstWarehouse) && lineData.Where(w => w.WhsCodeFrom == warehouseCode).Sum(w => w.QuantityToTransfer) != 0)
                                firstWarehouse = warehouseCode;
                            if (String.IsNullOrEmpty(secondWarehouse))
                                secondWarehouse = targetWarehouse;
                            Double qtyToTransfer =
                                lineData.Where(w => w.WhsCodeFrom == warehouseCode).Sum(w => w.QuantityToTransfer);
                            // A warehouse whose rows add up to zero adds no line and does not
                            // count toward linesCount.
                            if (qtyToTransfer != 0)
                            {
                                draft.Lines.ItemCode = ExchangeData.QualityControlTest2Udo.U_ItemCode;
                                draft.Lines.FromWarehouseCode = warehouseCode;
                                draft.Lines.WarehouseCode = targetWarehouse;
                                draft.Lines.Quantity = qtyToTransfer;
                                draft.Lines.UoMEntry = uomEntry;
                                draft.Lines.UseBaseUnits = BoYesNoEnum.tYES;
                                draft.Lines.UserFields.Fields.Item("U_Revision").Value =
                                    ExchangeData.QualityControlTest2Udo.U_RevCode;
                                draft.Lines.UserFields.Fields.Item("U_RevisionName").Value = revisionName;
                                draft.Lines.UserFields.Fields.Item("U_BaseEntry").Value =
                                    ExchangeData.QualityControlTest2Udo.DocEntry.ToString();
                                draft.Lines.UserFields.Fields.Item("U_BaseType").Value =
                                    (ExchangeData.QualityControlTest2Udo as UDOBean).UDOCode;

                                // Only when the test has a manufacturing order and its transaction
                                // type is "MN" or "MO" does the line get that order's DocEntry,
                                // its DocNum read from "@DORBEFEN_OMOR", and item type "HR".
                                if (ExchangeData.QualityControlTest2Udo.U_MnfOrder > 0)
                                    if (ExchangeData.QualityControlTest2Udo.U_TransType == "MN" || ExchangeData.QualityControlTest2Udo.U_TransType == "MO")
                                    {
                                        Int32 mfId = QueryManager.ExecuteSimpleQuery<Int32>(String.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", ExchangeData.QualityControlTest2Udo.U_MnfOrder);
                                        draft.Lines.UserFields.Fields.Item("U_DocEntry").Value = ExchangeData.QualityControlTest2Udo.U_MnfOrder.ToString();
                                        draft.Lines.UserFields.Fields.Item("U_DocNum").Value = mfId.ToString();
                                        draft.Lines.UserFields.Fields.Item("U_ItemType").Value = "HR";
                                    }

                                // Only rows with a positive quantity become batch allocations, so
                                // in the example B1 gets 3 and B2 gets 2. Each Add commits the
                                // filled entry and starts the next one.
                                foreach (WarehouseLine batchData in lineData.Where(b => b.WhsCodeFrom == warehouseCode && b.QuantityToTransfer > 0))
                                {
                                    draft.Lines.BatchNumbers.BatchNumber = batchData.Batch;
                                    draft.Lines.BatchNumbers.Quantity = batchData.QuantityToTransfer;
                                    draft.Lines.BatchNumbers.Add();
                                }
                                // Commits the filled line and opens a new current line for the
                                // next warehouse.
                                draft.Lines.Add();
                                linesCount++;
                            }
                        }
                        break;
                    case API.Documents.QualityControl.QualityControlTools.ManageType.Serial:
                        // Same grouping as the batch case, but allocations use the row's system
                        // serial number instead of a batch name.
                        foreach (String warehouseCode in lineData.Where(p => p.WhsCodeFrom != targetWarehouse).Select(p => p.WhsCodeFrom).Distinct().ToList())
                        {
                            if (String.IsNullOrEmpty(firstWarehouse) && lineData.Where(w => w.WhsCodeFrom == warehouseCode).Sum(w => w.QuantityToTransfer) != 0)
                                firstWarehouse = warehouseCode;
                            if (String.IsNullOrEmpty(secondWarehouse))
                                secondWarehouse = targetWarehouse;
                            Double qtyToTransfer =
                                lineData.Where(w => w.WhsCodeFrom == warehouseCode).Sum(w => w.QuantityToTransfer);
                            if (qtyToTransfer != 0)
                            {
                                draft.Lines.ItemCode = ExchangeData.QualityControlTest2Udo.U_ItemCode;
                                draft.Lines.FromWarehouseCode = warehouseCode;
                                draft.Lines.WarehouseCode = targetWarehouse;
                                draft.Lines.Quantity = qtyToTransfer;
                                draft.Lines.UoMEntry = uomEntry;
                                draft.Lines.UseBaseUnits = BoYesNoEnum.tYES;
                                draft.Lines.UserFields.Fields.Item("U_Revision").Value =
                                    ExchangeData.QualityControlTest2Udo.U_RevCode;
                                draft.Lines.UserFields.Fields.Item("U_RevisionName").Value = revisionName;
                                draft.Lines.UserFields.Fields.Item("U_BaseEntry").Value =
                                    ExchangeData.QualityControlTest2Udo.DocEntry.ToString();
                                draft.Lines.UserFields.Fields.Item("U_BaseType").Value =
                                    (ExchangeData.QualityControlTest2Udo as UDOBean).UDOCode;

                                if (ExchangeData.QualityControlTest2Udo.U_MnfOrder > 0)
                                    if (ExchangeData.QualityControlTest2Udo.U_TransType == "MN" || ExchangeData.QualityControlTest2Udo.U_TransType == "MO")
                                    {
                                        Int32 mfId = QueryManager.ExecuteSimpleQuery<Int32>(String.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", ExchangeData.QualityControlTest2Udo.U_MnfOrder);
                                        draft.Lines.UserFields.Fields.Item("U_DocEntry").Value = ExchangeData.QualityControlTest2Udo.U_MnfOrder.ToString();
                                        draft.Lines.UserFields.Fields.Item("U_DocNum").Value = mfId.ToString();
                                        draft.Lines.UserFields.Fields.Item("U_ItemType").Value = "HR";
                                    }

                                foreach (WarehouseLine serialData in lineData.Where(s => s.WhsCodeFrom == warehouseCode && s.QuantityToTransfer > 0))
                                {
                                    draft.Lines.SerialNumbers.SystemSerialNumber = serialData.SysNumber;
                                    draft.Lines.SerialNumbers.Quantity = serialData.QuantityToTransfer;
                                    draft.Lines.SerialNumbers.Add();
                                }
                                draft.Lines.Add();
                                linesCount++;
                            }
                        }
                        break;
                    // Ignores WarehouseLines and adds one line of quantity 1 from the header
                    // source to the target.
                    case API.Documents.QualityControl.QualityControlTools.ManageType.Item:

                        if (String.IsNullOrEmpty(firstWarehouse))
                            firstWarehouse = sourceWarehouse;
                        if (String.IsNullOrEmpty(secondWarehouse))
                            secondWarehouse = targetWarehouse;
                        draft.Lines.ItemCode = ExchangeData.QualityControlTest2Udo.U_ItemCode;
                        draft.Lines.FromWarehouseCode = sourceWarehouse;
                        draft.Lines.WarehouseCode = targetWarehouse;
                        draft.Lines.Quantity = 1;
                        draft.Lines.UoMEntry = uomEntry;
                        draft.Lines.UseBaseUnits = BoYesNoEnum.tYES;
                        draft.Lines.UserFields.Fields.Item("U_Revision").Value =
                            ExchangeData.QualityControlTest2Udo.U_RevCode;
                        draft.Lines.UserFields.Fields.Item("U_RevisionName").Value = revisionName;
                        draft.Lines.UserFields.Fields.Item("U_BaseEntry").Value =
                                    ExchangeData.QualityControlTest2Udo.DocEntry.ToString();
                        draft.Lines.UserFields.Fields.Item("U_BaseType").Value =
                            (ExchangeData.QualityControlTest2Udo as UDOBean).UDOCode;
                        if (ExchangeData.QualityControlTest2Udo.U_MnfOrder > 0)
                            if (ExchangeData.QualityControlTest2Udo.U_TransType == "MN" || ExchangeData.QualityControlTest2Udo.U_TransType == "MO")
                            {
                                Int32 mfId = QueryManager.ExecuteSimpleQuery<Int32>(String.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", ExchangeData.QualityControlTest2Udo.U_MnfOrder);
                                draft.Lines.UserFields.Fields.Item("U_DocEntry").Value = ExchangeData.QualityControlTest2Udo.U_MnfOrder.ToString();
                                draft.Lines.UserFields.Fields.Item("U_DocNum").Value = mfId.ToString();
                                draft.Lines.UserFields.Fields.Item("U_ItemType").Value = "HR";
                            }
                        draft.Lines.Add();
                        linesCount++;
                        break;
                }
                // With nothing to transfer, a warning goes to the status bar, the draft object is
                // released and nothing is added.
                if (linesCount == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_NoItemsToTransfer"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    Memory.ReleaseComObject(draft);
                    return;
                }
                // Replaces the header warehouses set from the direction with the first
                // contributing warehouse and the target. Neither value is empty for Item, because
                // that case copies them from the header.
                if (!String.IsNullOrEmpty(firstWarehouse))
                    draft.FromWarehouse = firstWarehouse;
                if (!String.IsNullOrEmpty(secondWarehouse))
                    draft.ToWarehouse = secondWarehouse;
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                Memory.ReleaseComObject(draft);
                return;
            }
            // Zero from Add means success. In that case the new key is read, the draft is opened,
            // and its title is set from form info "940", or "1250000940" for Production.
            if (draft.Add() == 0)
            {
                var newDocKey = ConnectionHolder.Company.GetNewObjectKey();
                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "",
                    newDocKey);
                ResourceData resourceData = ConnectionHolder.Application.ResourceData;
                String formCaption = "940";
                if (exchangeData.DocumentType == API.Documents.QualityControl.QualityControlTools.DocumentType.Production)
                {
                    formCaption = "1250000940";
                }
                string formTitle = resourceData.GetFormInfo(formCaption).Title;
                ConnectionHolder.Application.Forms.ActiveForm.Title = formTitle;
                // Reloads the draft just added and removes it, after the form has already been
                // opened on it. A failing remove only posts the company's last error.
                draft.GetByKey(int.Parse(newDocKey));
                if (draft.Remove() != 0)
                {
                    var error = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(error);
                }
            }
            else
            {
                // A failed Add posts the company's last error text and adds nothing.
                var error = ConnectionHolder.Company.GetLastErrorDescription();
                ConnectionHolder.Application.SetStatusBarMessage(error);
            }
            Memory.ReleaseComObject(draft);
        }

        /// <summary>
        /// Refreshes WarehouseLines from the selection matrix and builds the draft, but only while
        /// the test form can be looked up. Exceptions are registered and displayed, not rethrown.
        /// </summary>
        public void DoInventoryTransfer()
        {
            try
            {
                if (ConnectionHolder.Application.Forms.Item(ExchangeData.QualityControlTestFormId) != null)
                {
                    // Batch reads the batch table, and any other manage type reads the serial
                    // table. The result replaces the lines stored in ExchangeData.
                    ExchangeData.WarehouseLines = ExchangeData.ManageType == API.Documents.QualityControl.QualityControlTools.ManageType.Batch ? GetBatchData(Form) : GetSerialData(Form);
                    CreateTransferDocument(ExchangeData);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Returns an empty list when the form argument is null. Otherwise it reads through the
        /// Form property, with one WarehouseLine per row of "BatchDtTb".
        /// </summary>
        private List<WarehouseLine> GetBatchData(Form form)
        {
            var resultList = new List<WarehouseLine>();
            if (form == null) return resultList;
            Items items = Form.Items;
            Item batDataMtx = items.Item("BatDataMtx");
            Matrix batchMatrix = batDataMtx.Specific as Matrix;
            Columns columns = batchMatrix.Columns;
            DataSource dataSource = Form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("BatchDtTb");
            DataRows dataRows = dataTable.Rows;
            try
            {
                // Flushing first copies the user's edits in the matrix into the data table, so
                // edited QtyToTransfer values are read instead of the loaded ones.
                batchMatrix.FlushToDataSource();
                Int32 cnt = dataRows.Count;
                for (Int32 i = 0; i < cnt; i++)
                {
                    var data = new WarehouseLine();
                    // These column names match the ones LoadBatchData writes. Renaming a column on
                    // one side breaks the read-back.
                    data.Batch = dataTable.GetValue("Batch", i);
                    data.WhsCodeFrom = dataTable.GetValue("SrcWhsCode", i);
                    data.TotalQuantity = dataTable.GetValue("TotalQty", i);
                    data.TransferedQuantity = dataTable.GetValue("TransfQtyIn", i);
                    data.QuantityToTransfer = dataTable.GetValue("QtyToTransfer", i);
                    resultList.Add(data);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(batchMatrix);
                Memory.ReleaseComObject(batDataMtx);
                Memory.ReleaseComObject(items);
            }
            return resultList;
        }

        #region Serial

        /// <summary>
        /// Mirrors GetBatchData for "SerialDtTb". It reads the system serial number instead of the
        /// batch and returns an empty list when the form argument is null.
        /// </summary>
        private List<WarehouseLine> GetSerialData(Form form)

        {
            var resultList = new List<WarehouseLine>();
            if (form == null) return resultList;
            Items items = Form.Items;
            Item serDataMtx = items.Item("SerDataMtx");
            Matrix serialMatrix = serDataMtx.Specific as Matrix;
            Columns columns = serialMatrix.Columns;
            DataSource dataSource = Form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("SerialDtTb");
            DataRows dataRows = dataTable.Rows;
            try
            {
                // Captures edited quantities before reading them.
                serialMatrix.FlushToDataSource();
                Int32 cnt = dataRows.Count;
                for (Int32 i = 0; i < cnt; i++)
                {
                    var data = new WarehouseLine();
                    data.SysNumber = dataTable.GetValue("SysNumber", i);
                    data.WhsCodeFrom = dataTable.GetValue("SrcWhsCode", i);
                    data.TotalQuantity = dataTable.GetValue("TotalQty", i);
                    data.TransferedQuantity = dataTable.GetValue("TransfQtyIn", i);
                    data.QuantityToTransfer = dataTable.GetValue("QtyToTransfer", i);
                    resultList.Add(data);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(serialMatrix);
                Memory.ReleaseComObject(serDataMtx);
                Memory.ReleaseComObject(items);
            }

            return resultList;
        }

        #endregion

        #region Load

        /// <summary>
        /// Fills "BatchDtTb" from GetWarehouseLines, sorted by source warehouse, and sets the
        /// header values. Full transfers start every row at 0 for the user to fill, and Single
        /// transfers start each row at its available quantity.
        /// </summary>
        private void LoadBatchData()
        {
            List<WarehouseLine> dataList = GetWarehouseLines();
            Items items = Form.Items;
            Item batDataMtx = items.Item("BatDataMtx");
            Matrix batchMatrix = batDataMtx.Specific as Matrix;
            Columns columns = batchMatrix.Columns;
            DataSource dataSource = Form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource parentForm = userDataSources.Item("ParentForm");
            UserDataSource itemCode = userDataSources.Item("ItemCode");
            UserDataSource manageType = userDataSources.Item("ManageType");
            UserDataSource totNoOfSmp = userDataSources.Item("TotNoOfSam");
            UserDataSource selectedQty = userDataSources.Item("SelectdQty");
            UserDataSource remainQty = userDataSources.Item("RemainQty");
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("BatchDtTb");
            DataRows dataRows = dataTable.Rows;
            try
            {
                Double selectedQtyVal = 0;
                Double transferedQtyVal = 0;
                Double qtyToTransferVal = 0;
                foreach (var data in dataList.OrderBy(x => x.WhsCodeFrom))
                {
                    // Adds one row and writes to the last index. RowNo shows that index plus one,
                    // so the first row displays 1.
                    dataRows.Add(1);
                    int rowNo = dataRows.Count - 1;
                    // Assigned per row, not accumulated. Only selectedQtyVal and transferedQtyVal
                    // keep running totals.
                    qtyToTransferVal = ExchangeData.TransferType == API.Documents.QualityControl.QualityControlTools.TransferType.Full ? 0 : data.AvailableQuantity;
                    transferedQtyVal += data.TransferedQuantity;
                    selectedQtyVal += qtyToTransferVal;
                    dataTable.SetValue("RowNo", rowNo, rowNo + 1);
                    dataTable.SetValue("Batch", rowNo, data.Batch);
                    dataTable.SetValue("SrcWhsCode", rowNo, data.WhsCodeFrom);
                    dataTable.SetValue("DesWhsCode", rowNo, data.WhsCodeTo);
                    dataTable.SetValue("AvailQty", rowNo, data.AvailableQuantity);
                    dataTable.SetValue("TotalQty", rowNo, data.TotalQuantity);
                    dataTable.SetValue("TransfQtyIn", rowNo, data.TransferedQuantity);
                    dataTable.SetValue("QtyToTransfer", rowNo, qtyToTransferVal);
                }
                // Pushes the filled data table into the matrix so the rows become visible.
                batchMatrix.LoadFromDataSourceEx();
                // Stores the test form id in the form's "ParentForm" data source.
                parentForm.ValueEx = ExchangeData.QualityControlTestFormId;
                itemCode.ValueEx = ExchangeData.QualityControlTest2Udo.U_ItemCode;
                manageType.ValueEx = ExchangeData.ManageType.ToString();
                Double sampleSize = ExchangeData.QualityControlTest2Udo.U_SampleSize;
                // A sample size of zero or less counts as 1.
                if (sampleSize <= 0) sampleSize = 1;
                // For example, a sample size of 10 and a Single transfer with rows of available 4
                // and 3, transferred 2 and 0, give selected 7 and remaining 10 − 2 − 7 = 1. A Full
                // transfer gives selected 0 and remaining 8. Negative results show as 0.
                Double remainQtyVal = sampleSize - transferedQtyVal - selectedQtyVal;
                totNoOfSmp.ValueEx = DoubleConverter.Converter.ConvertToUI(sampleSize);
                selectedQty.ValueEx = DoubleConverter.Converter.ConvertToUI(selectedQtyVal);
                remainQty.ValueEx =
                    DoubleConverter.Converter.ConvertToUI(remainQtyVal < 0 ? 0 : remainQtyVal);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(itemCode);
                Memory.ReleaseComObject(manageType);
                Memory.ReleaseComObject(totNoOfSmp);
                Memory.ReleaseComObject(selectedQty);
                Memory.ReleaseComObject(remainQty);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(batchMatrix);
                Memory.ReleaseComObject(batDataMtx);
                Memory.ReleaseComObject(items);
            }
        }

        #region Serial

        /// <summary>
        /// Mirrors LoadBatchData for "SerialDtTb" and adds the serial identifiers and a "Selected"
        /// flag per row.
        /// </summary>
        private void LoadSerialData()

        {
            List<WarehouseLine> dataList = GetWarehouseLines();
            Items items = Form.Items;
            Item serDataMtx = items.Item("SerDataMtx");
            Matrix serialMatrix = serDataMtx.Specific as Matrix;
            Columns columns = serialMatrix.Columns;
            DataSource dataSource = Form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource parentForm = userDataSources.Item("ParentForm");
            UserDataSource itemCode = userDataSources.Item("ItemCode");
            UserDataSource manageType = userDataSources.Item("ManageType");
            UserDataSource totNoOfSmp = userDataSources.Item("TotNoOfSam");
            UserDataSource selectedQty = userDataSources.Item("SelectdQty");
            UserDataSource remainQty = userDataSources.Item("RemainQty");
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("SerialDtTb");
            DataRows dataRows = dataTable.Rows;
            try
            {
                Double selectedQtyVal = 0;
                Double transferedQtyVal = 0;
                Double qtyToTransferVal = 0;
                // Full transfers start every serial unticked ("N"), and Single transfers start
                // every serial ticked ("Y"). This matches the quantity of 0 or the available
                // quantity set below.
                String selected = ExchangeData.TransferType == API.Documents.QualityControl.QualityControlTools.TransferType.Full ? "N" : "Y";
                foreach (var data in dataList.OrderBy(x => x.WhsCodeFrom))
                {
                    dataRows.Add(1);
                    int rowNo = dataRows.Count - 1;
                    qtyToTransferVal = ExchangeData.TransferType == API.Documents.QualityControl.QualityControlTools.TransferType.Full ? 0 : data.AvailableQuantity;
                    transferedQtyVal += data.TransferedQuantity;
                    selectedQtyVal += qtyToTransferVal;
                    dataTable.SetValue("RowNo", rowNo, rowNo + 1);
                    dataTable.SetValue("MnfSerial", rowNo, data.ManufacturingSerialNumber);
                    dataTable.SetValue("SerialNum", rowNo, data.SerialNumber);
                    dataTable.SetValue("LotNumber", rowNo, data.LotNumber);
                    dataTable.SetValue("SysNumber", rowNo, data.SysNumber);
                    dataTable.SetValue("SrcWhsCode", rowNo, data.WhsCodeFrom);
                    dataTable.SetValue("DesWhsCode", rowNo, data.WhsCodeTo);
                    dataTable.SetValue("AvailQty", rowNo, data.AvailableQuantity);
                    dataTable.SetValue("TotalQty", rowNo, data.TotalQuantity);
                    dataTable.SetValue("TransfQtyIn", rowNo, data.TransferedQuantity);
                    dataTable.SetValue("Selected", rowNo, selected);
                    dataTable.SetValue("QtyToTransfer", rowNo, qtyToTransferVal);
                }
                serialMatrix.LoadFromDataSourceEx();
                parentForm.ValueEx = ExchangeData.QualityControlTestFormId;
                itemCode.ValueEx = ExchangeData.QualityControlTest2Udo.U_ItemCode;
                manageType.ValueEx = ExchangeData.ManageType.ToString();
                Double sampleSize = ExchangeData.QualityControlTest2Udo.U_SampleSize;
                if (sampleSize <= 0) sampleSize = 1;
                // Computed the same way as the batch totals. Serial rows carry quantities of 0 or
                // 1, so each ticked serial lowers the remainder by one.
                Double remainQtyVal = sampleSize - transferedQtyVal - selectedQtyVal;
                totNoOfSmp.ValueEx = DoubleConverter.Converter.ConvertToUI(sampleSize);
                selectedQty.ValueEx = DoubleConverter.Converter.ConvertToUI(selectedQtyVal);
                remainQty.ValueEx =
                    DoubleConverter.Converter.ConvertToUI(remainQtyVal < 0 ? 0 : remainQtyVal);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(itemCode);
                Memory.ReleaseComObject(manageType);
                Memory.ReleaseComObject(totNoOfSmp);
                Memory.ReleaseComObject(selectedQty);
                Memory.ReleaseComObject(remainQty);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(serialMatrix);
                Memory.ReleaseComObject(serDataMtx);
                Memory.ReleaseComObject(items);
            }
        }

        #endregion

        #endregion

        #region Data

        /// <summary>
        /// Builds the rows offered for selection, using the item's default warehouse read from OITM
        /// and the test's warehouse. Received moves stock from the test warehouse to the default,
        /// and Sent moves it the other way. Each row's destination is the target warehouse.
        /// </summary>
        private List<WarehouseLine> GetWarehouseLines()
        {
            var resultData = new List<WarehouseLine>();
            String itemCode = ExchangeData.QualityControlTest2Udo.U_ItemCode;
            String defaultWarehouse = QueryManager.ExecuteSimpleQuery<String>("", "OITM", "DfltWH", "ItemCode",
                itemCode);
            Boolean received = ExchangeData.TransferDirection == API.Documents.QualityControl.QualityControlTools.TransferDirection.Received;
            String sourceWarehouse = received
                ? ExchangeData.QualityControlTest2Udo.U_WhsCode
                : defaultWarehouse;
            String targetWarehouse = received
                ? defaultWarehouse
                : ExchangeData.QualityControlTest2Udo.U_WhsCode;

            switch (ExchangeData.ManageType)
            {
                // Reads stock for each named batch on the test. Every positive quantity in a
                // warehouse becomes one row.
                case API.Documents.QualityControl.QualityControlTools.ManageType.Batch:
                    var batchInventory = new List<WarehouseLine>();
                    foreach (IQualityControlTest2Batches batch in ExchangeData.QualityControlTest2Udo.Batches.Where(p => !String.IsNullOrEmpty(p.U_Batch)))
                        foreach (var i in SystemQueries.GetBatchQuantity("", itemCode, batch.U_Batch).Where(b => b.Value > 0))
                            batchInventory.Add(new WarehouseLine(true, 0, batch.U_Batch, "", "", "", i.Key, targetWarehouse, i.Value, 0, 0, 0));
                    foreach (var line in batchInventory)
                    {
                        // Received transfers keep only rows in the source or target warehouse.
                        // Sent transfers keep rows from every warehouse.
                        if (received && line.WhsCodeFrom != sourceWarehouse && line.WhsCodeFrom != targetWarehouse)
                            continue;
                        // A row already in the target shows available 0 and counts as transferred,
                        // and its source is cleared. For example, batch B1 with 5 in W01 and 3 in
                        // target Q gives a W01 row (total 5, available 5) and a row with no source
                        // (total 3, available 0, transferred 3).
                        Boolean deleteWhsCodeFrom = line.WhsCodeFrom == line.WhsCodeTo && line.WhsCodeFrom == targetWarehouse;
                        line.TotalQuantity = line.WarehouseFromQuantity;
                        line.AvailableQuantity = deleteWhsCodeFrom ? 0 : line.WarehouseFromQuantity;
                        line.TransferedQuantity = deleteWhsCodeFrom ? batchInventory.Where(l => l.Batch == line.Batch && l.WhsCodeFrom == l.WhsCodeTo && l.WhsCodeFrom == targetWarehouse).Sum(l => l.WarehouseFromQuantity) : 0;
                        if (deleteWhsCodeFrom)
                            line.WhsCodeFrom = String.Empty;
                        resultData.Add(line);
                    }
                    break;
                // Only serials with a positive system number are read. Their stock is looked up
                // the same way as batches, with the sample flag taken from U_IsSample being "Y".
                case API.Documents.QualityControl.QualityControlTools.ManageType.Serial:
                    var serials = new List<WarehouseLine>();
                    foreach (IQualityControlTest2SerialNumbers serial in ExchangeData.QualityControlTest2Udo.SerialNumbers.Where(p => p.U_SysNumber > 0))
                    {
                        var isSample = serial.U_IsSample.Equals("Y");
                        foreach (var i in SystemQueries.GetSerialNumberQuantity("", itemCode, serial.U_SysNumber).Where(s => s.Value > 0))
                            serials.Add(new WarehouseLine(isSample, serial.U_SysNumber, "", serial.U_SuppSerial, serial.U_IntrSerial, serial.U_BatchId, i.Key, targetWarehouse, i.Value, 0, 0, 0));
                    }
                    // Only sample serials are kept. Each counts as quantity 1, and one already in
                    // the target is shown as transferred, with the count of matching entries
                    // there, available 0 and no source.
                    foreach (var line in serials.Where(w => w.IsSample))
                    {
                        if (received && line.WhsCodeFrom != sourceWarehouse && line.WhsCodeFrom != targetWarehouse)
                            continue;
                        var deleteWhsCodeFrom = line.WhsCodeFrom == line.WhsCodeTo && line.WhsCodeFrom == targetWarehouse;
                        line.TotalQuantity = 1;
                        line.AvailableQuantity = deleteWhsCodeFrom ? 0 : 1;
                        line.TransferedQuantity = deleteWhsCodeFrom ? serials.Count(l => l.SysNumber == line.SysNumber && l.WhsCodeFrom == l.WhsCodeTo && l.WhsCodeFrom == targetWarehouse) : 0;
                        if (deleteWhsCodeFrom)
                            line.WhsCodeFrom = String.Empty;
                        resultData.Add(line);
                    }
                    break;
            }
            return resultData;
        }

        #endregion

        #endregion
    }
}
