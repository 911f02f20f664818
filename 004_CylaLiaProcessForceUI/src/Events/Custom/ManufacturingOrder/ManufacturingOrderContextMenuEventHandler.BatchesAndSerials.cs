/*
 * Routes manufacturing order context-menu clicks to their handlers and supplies the helpers those
 * handlers use to build inventory documents. Menu IDs are matched in InvokeUIActions, and the
 * item-properties report is opened from the order's DocEntry. The quantity helpers work out what
 * is still to be issued or received. The batch and serial helpers read rows from existing receipts
 * or issues, divide batch quantities, and write them onto the current line of a new document. The
 * adjustment checks and FireDocumentForm use state held elsewhere in the partial class:
 * linkedDocuments, manufacturingOrderDocEntry, _draftDocEntry and application.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue;
using CylaLia.ProcessForce.UI.Forms.SAP.IssueForProduction;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {             
        private void InvokeUIActions(PMenuEvent menuEvent)
        {
            // Each test is a separate if, not an else-if, so every prefix that matches runs its
            // handler. Prefix matching also accepts IDs with a suffix after the listed text. None
            // of the listed prefixes is a prefix of another, so any one ID reaches at most one of
            // these handlers.
            if (menuEvent.MenuUID.StartsWith("_MOOperProp")){ PropertiesForOperationOpen(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOResProp")){ ProperiesForResourceOpen(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_RecOperV")){ OpenOperationRecorderValues(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_RecRscV")){ OpenResourceRecorderValues(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOOperPrpAdd")){ AddRowOnOperationPropertiesGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOOperPrpDel")){ DelRowOnOperationPropertiesGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOResPrpAdd")){ AddRowOnResourcePropertiesGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOResPrpDel")){ DelRowOnResourcePropertiesGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOResAdd")){ AddRowOnResourceGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOResDel")){ DelRowOnResourceGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOOperDel")) { DelRowOnOperGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_MOOperAdd")) { AddRowOnOperGrid(menuEvent); }
            if (menuEvent.MenuUID.StartsWith("_RecOperBindingV")) { OpenOperationBindingsRecorderValues(menuEvent); }
            // Unlike the entries above, this ID must match in full, with case ignored.
            if (menuEvent.MenuUID.Equals("DORBEFEN_ItemProperties", StringComparison.InvariantCultureIgnoreCase)) { OpenItemPropertiesRecorderValues(menuEvent); }
        }

        private void OpenItemPropertiesRecorderValues(PMenuEvent menuEvent)
        {
            try
            {
                // Only the first row (offset 0) of the order header data source is read, and it is
                // trimmed before the empty check.
                var docEntry = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR")
                                         .GetValue("DocEntry", 0)
                                         .Trim();

                // An unsaved order has no DocEntry, so the method returns without opening the
                // report.
                if (string.IsNullOrEmpty(docEntry))
                    return;

                // Convert.ToInt32 throws FormatException on non-numeric text, and the catch block
                // rethrows it unchanged. The entry is stored on the report type before its form is
                // dispatched and loaded.
                MORItemsRecordedValuesReport.DocEntry = Convert.ToInt32(docEntry);
                FormDispatcher.Dispatch("DORBEFEN_MORItPrpRecRep")
                              .LoadForm(null);
            }
            catch (Exception)
            {
                throw;
            }
        }
         
        private void FireDocumentForm(string linkedButtonId, string editTextId, Form form)
        {
            // The linked button is shown only long enough to be clicked, then hidden again at the
            // end.
            Item linkedButtonItem = form.Items.Item(linkedButtonId);
            linkedButtonItem.Visible = true;
            // GetNewObjectKey returns the key of the last object added through this company
            // connection, so this must run straight after the document is added.
            var draftDocEntry = ConnectionHolder.Company.GetNewObjectKey();
            Item editText = form.Items.Item(editTextId);
            // TryParse leaves _draftDocEntry at 0 if the key is not numeric, while the raw text is
            // still written into the field.
            int.TryParse(draftDocEntry, out _draftDocEntry);
            ((EditText)editText.Specific).Value = draftDocEntry;
            ((EditText)editText.Specific).Active = true;
            ManufacturingOrderFormDataTransferer.SetDocEntryValue(manufacturingOrderDocEntry);
            // int.Parse throws if manufacturingOrderDocEntry is not numeric, so by this point that
            // field must already hold the order's entry.
            IssueForProductionDataHolder.ManufacturingOrderDocEntry = int.Parse(manufacturingOrderDocEntry);
            // The TAB leaves the edit field with the new value in place before the linked button
            // is clicked, so the button opens the entry that was just written.
            this.application.SendKeys("{TAB}");
            linkedButtonItem.Click(BoCellClickType.ct_Regular);
            linkedButtonItem.Visible = false;
        }
     
        /// <summary>
        /// Returns what is still needed for one order line: requirement minus issued when that
        /// difference is positive, otherwise 1. For example, 10 required and 4 given gives 6, while
        /// 5 and 5 gives 1, not 0.
        /// </summary>
        private double ComputeItemQuantity(IManufacturingOrderItems manufacturingOrderItemsUdo)
        {
            var materialRequirement = manufacturingOrderItemsUdo.U_Result;
            var givenQuantity = manufacturingOrderItemsUdo.U_ActualQty;

            double quantity = 1;

            if (materialRequirement > givenQuantity)
            {
                quantity = materialRequirement - givenQuantity;
            }
            return quantity;
        }

        /// <summary>
        /// Applies the same rule to the order header: planned quantity 8 with 3 done gives 5, and
        /// any case where planned does not exceed actual gives 1.
        /// </summary>
        private double ComputeQuantity(IManufacturingOrder manufacturingOrderUdo)
        {
            var plannedQuantity = manufacturingOrderUdo.U_Quantity;
            var actualQuantity = manufacturingOrderUdo.U_ActualQty;

            double quantity = 1;

            if (plannedQuantity > actualQuantity)
            {
                quantity = plannedQuantity - actualQuantity;
            }
            return quantity;
        }

        /// <summary>
        /// Reads U_Result and U_ActualQty by reflection so that any child line type with those
        /// properties can be used. If a property is absent, GetProperty returns null and GetValue
        /// throws. A null value converts to 0.
        /// </summary>
        private double ComputeQuantity(object child)
        {
            var type = child.GetType();

            var plannedQuantity = Convert.ToDouble(type.GetProperty("U_Result")
                                                       .GetValue(child, null));

            var actualQuantity = Convert.ToDouble(type.GetProperty("U_ActualQty")
                                                      .GetValue(child, null));
            double quantity = 1;

            if (plannedQuantity > actualQuantity)
            {
                quantity = plannedQuantity - actualQuantity;
            }
            return quantity;
        }

        /// <summary>
        /// Uses the same floor of 1 for co-products and scrap: result 12 and actual 12.5 gives 1.
        /// </summary>
        private double CalculateCoProductScrapQuantity(double resultQuantity, double actualQuantity)
        {
            double quantity = 1;

            if ((resultQuantity > actualQuantity))
            {
                quantity = resultQuantity - actualQuantity;
            }
            return quantity;
        }

        /// <summary>
        /// Consumes serial entries from the front of the list and removes each one, so the caller's
        /// list shrinks. The quantity is cut to an integer, so 2.7 adds two entries, and First
        /// throws if the list runs out before that.
        /// </summary>
        private void SetSerialNumbers(ref Documents inventoryDocument, List<SerialNumber> serialNumbers, double quantity, BoUniqueSerialNumber uniqueSerialNo)
        {
            for (var i = (int)quantity; i > 0; i--)
            {
                var serialNumberObject = serialNumbers.First();
                // Only the identifier that the uniqueness mode asks for is set. For any other mode
                // nothing is assigned, but an entry is still added.
                if (uniqueSerialNo == SAPbobsCOM.BoUniqueSerialNumber.usn_MfrSerialNumber)
                {
                    inventoryDocument.Lines.SerialNumbers.ManufacturerSerialNumber = serialNumberObject.ManufacturerSerialNumber;
                }
                else if (uniqueSerialNo == SAPbobsCOM.BoUniqueSerialNumber.usn_SerialNumber)
                {
                    inventoryDocument.Lines.SerialNumbers.InternalSerialNumber = serialNumberObject.InternalSerialNumber;
                }
                else if (uniqueSerialNo == SAPbobsCOM.BoUniqueSerialNumber.usn_LotNumber)
                {
                    inventoryDocument.Lines.SerialNumbers.BatchID = serialNumberObject.BatchID;
                }

                inventoryDocument.Lines.SerialNumbers.Add();
                serialNumbers.Remove(serialNumberObject);
            }
        }
      
        /// <summary>
        /// Returns false when any record in linkedDocuments already names this operation entry as
        /// its adjustment, and true otherwise, including when the collection is empty.
        /// </summary>
        private bool IsValidForAdjustment(int operEntry)
        {
            var status = true;
            foreach (DocumentsRecord records in linkedDocuments)
            {
                if (records.AdjustOperationEntry == operEntry)
                {
                    status = false;
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Scans every row and returns false if any row with operation type "59" has Rollbacked
        /// equal to 1.
        /// </summary>
        private bool IsValidForAdjustment(Recordset rs)
        {
            var status = true;
            while (!rs.EoF)
            {
                var operType = rs.Fields.Item("U_OperType")
                                        .Value;

                if (operType == "59")
                {
                    var wasRollbacked = rs.Fields.Item("Rollbacked").Value;

                    if (wasRollbacked == 1)
                    {
                        status = false;
                    }
                }
                rs.MoveNext();
            }
            // The recordset is rewound so that the caller can read it again from the first row.
            rs.MoveFirst();
            return status;
        }

        /// <summary>
        /// Takes quantity from the batches in list order until it is covered. Each returned entry's
        /// _quantity is set to the part taken from that batch, and the batch's Quantity is reduced
        /// to what is left. Batches that reach 0 are removed from the source list. A quantity of 0
        /// or less returns an empty list. If the batches run out first, First throws.
        /// </summary>
        private List<BatchNumber> GetBatchNumbersForItem(List<BatchNumber> batchNumbers, double quantity)
        {
            var returnList = new List<BatchNumber>();
            var i = 0;
            while (quantity > 0)
            {
                var computedQuantity = 0.0;

                var batchNumber = batchNumbers.First();

                var givenQuantity = quantity;
                var batchQuantity = batchNumber.Quantity;

                // Whichever branch runs, computedQuantity ends up as the smaller of the requested
                // and available quantities.
                if (givenQuantity < batchQuantity)
                {
                    var subtractor = batchQuantity - givenQuantity;
                    computedQuantity = batchQuantity - subtractor;
                }
                if (givenQuantity > batchQuantity)
                {
                    var subtractor = givenQuantity - batchQuantity;
                    computedQuantity = givenQuantity - subtractor;
                }
                if (givenQuantity == batchQuantity)
                {
                    computedQuantity = givenQuantity;
                }

                // Worked case: need 7 with batches A:5 and B:10. A gives result -2, so 2 is still
                // needed, A drops to 0 and is removed, and it is returned with 5. B gives result
                // 8, so the need reaches 0, B keeps 8 in the source list and is returned with 2.
                var result = batchNumber.Quantity - quantity;
                quantity = Math.Sign(result) == -1 ? Math.Abs(result) : 0;
                batchNumber.Quantity = Math.Sign(result) == -1 ? 0 : result;

                // The same object is added, not a copy, so a batch that stays in the source list
                // shares its reduced Quantity with the returned entry.
                returnList.Add(batchNumber);
                if (batchNumber.Quantity == 0)
                {
                    batchNumbers.Remove(batchNumber);
                }
                // Index i tracks returnList.Count, so this sets _quantity on the entry that was
                // just added.
                returnList[i]._quantity = computedQuantity;
                i++;
            }
            return returnList;
        }

        /// <summary>
        /// Writes each batch onto the document's current line using _quantity, the amount given out
        /// by GetBatchNumbersForItem, not the batch's remaining Quantity. Add is called after each
        /// entry to commit it.
        /// </summary>
        private void SetBatchNumbers(ref Documents inventoryDocument, List<BatchNumber> batchNumbers)
        {
            try
            {
                foreach (var batchNumberDetails in batchNumbers)
                {
                    inventoryDocument.Lines.BatchNumbers.BatchNumber = batchNumberDetails.BatchNum;
                    inventoryDocument.Lines.BatchNumbers.Quantity = batchNumberDetails._quantity;
                    inventoryDocument.Lines.BatchNumbers.Add();
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies every serial field unchanged onto the current line, for example to repeat serials
        /// read from another document. Unlike the quantity-based overload, it neither filters nor
        /// changes the list.
        /// </summary>
        private void SetSerialNumbers(ref Documents inventoryDocument, List<SerialNumber> serialNumbers)
        {
            foreach (var serialNumber in serialNumbers)
            {
                inventoryDocument.Lines.SerialNumbers.BaseLineNumber = serialNumber.BaseLineNumber;
                inventoryDocument.Lines.SerialNumbers.BatchID = serialNumber.BatchID;
                inventoryDocument.Lines.SerialNumbers.ExpiryDate = serialNumber.ExpiryDate;
                inventoryDocument.Lines.SerialNumbers.InternalSerialNumber = serialNumber.InternalSerialNumber;
                inventoryDocument.Lines.SerialNumbers.Location = serialNumber.Location;
                inventoryDocument.Lines.SerialNumbers.ManufactureDate = serialNumber.ManufacturingDate;
                inventoryDocument.Lines.SerialNumbers.ManufacturerSerialNumber = serialNumber.ManufacturerSerialNumber;
                inventoryDocument.Lines.SerialNumbers.Notes = serialNumber.Notes;
                inventoryDocument.Lines.SerialNumbers.ReceptionDate = serialNumber.ReceptionDate;
                inventoryDocument.Lines.SerialNumbers.SystemSerialNumber = serialNumber.SystemSerialNumber;
                inventoryDocument.Lines.SerialNumbers.WarrantyEnd = serialNumber.WarrantyEnd;
                inventoryDocument.Lines.SerialNumbers.WarrantyStart = serialNumber.WarrantyStart;
                inventoryDocument.Lines.SerialNumbers.Add();
            }
        }

        /// <summary>
        /// Operation type "59" loads an inventory receipt and "60" an inventory issue. Any other
        /// type, or a key that is not found, returns an empty list.
        /// </summary>
        private List<BatchNumber> GetBatchNumbers(int operEntry, int operLine, string operType)
        {
            var returnList = new List<BatchNumber>();
            Documents oDoc = null;
            var success = false;
            if (operType == "59")
            {
                oDoc = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                success = oDoc.GetByKey(operEntry);
            }
            else if (operType == "60")
            {
                oDoc = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenExit) as Documents;
                success = oDoc.GetByKey(operEntry);
            }
            if (success)
            {
                // Selects the given line so that its batch rows are the ones read.
                oDoc.Lines.SetCurrentLine(operLine);
                var lineCount = oDoc.Lines.BatchNumbers.Count;
                for (int i = 0; i < lineCount; i++)
                {
                    oDoc.Lines.BatchNumbers.SetCurrentLine(i);

                    // Each batch row is copied into a new object so that later changes to Quantity
                    // do not touch the loaded document.
                    var batchNumber = new BatchNumber
                    {
                        AddmisionDate = oDoc.Lines.BatchNumbers.AddmisionDate,
                        BaseLineNumber = oDoc.Lines.BatchNumbers.BaseLineNumber,
                        BatchNum = oDoc.Lines.BatchNumbers.BatchNumber,
                        ExpiryDate = oDoc.Lines.BatchNumbers.ExpiryDate,
                        InternalSerialNumber = oDoc.Lines.BatchNumbers.InternalSerialNumber,
                        Location = oDoc.Lines.BatchNumbers.Location,
                        ManufacturerSerialNumber = oDoc.Lines.BatchNumbers.ManufacturerSerialNumber,
                        ManufacturingDate = oDoc.Lines.BatchNumbers.ManufacturingDate,
                        Notes = oDoc.Lines.BatchNumbers.Notes,
                        Quantity = oDoc.Lines.BatchNumbers.Quantity,
                    };

                    returnList.Add(batchNumber);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Does the same as the string overload but chooses the document by DocumentType. Any type
        /// other than the two handled gives an empty list.
        /// </summary>
        private List<BatchNumber> GetBatchNumbers(int operationEntry, int operationLine, DocumentType documentType)
        {
            var returnList = new List<BatchNumber>();

            Documents oDoc = null;
            var success = false;

            if (documentType == DocumentType.InventoryGenEntry)
            {
                oDoc = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                success = oDoc.GetByKey(operationEntry);
            }
            else if (documentType == DocumentType.InventoryGenExit)
            {
                oDoc = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenExit) as Documents;
                success = oDoc.GetByKey(operationEntry);
            }
            if (success)
            {
                oDoc.Lines.SetCurrentLine(operationLine);
                var lineCount = oDoc.Lines.BatchNumbers.Count;
                for (int i = 0; i < lineCount; i++)
                {
                    oDoc.Lines.BatchNumbers.SetCurrentLine(i);

                    var batchNumber = new BatchNumber
                    {
                        AddmisionDate = oDoc.Lines.BatchNumbers.AddmisionDate,
                        BaseLineNumber = oDoc.Lines.BatchNumbers.BaseLineNumber,
                        BatchNum = oDoc.Lines.BatchNumbers.BatchNumber,
                        ExpiryDate = oDoc.Lines.BatchNumbers.ExpiryDate,
                        InternalSerialNumber = oDoc.Lines.BatchNumbers.InternalSerialNumber,
                        Location = oDoc.Lines.BatchNumbers.Location,
                        ManufacturerSerialNumber = oDoc.Lines.BatchNumbers.ManufacturerSerialNumber,
                        ManufacturingDate = oDoc.Lines.BatchNumbers.ManufacturingDate,
                        Notes = oDoc.Lines.BatchNumbers.Notes,
                        Quantity = oDoc.Lines.BatchNumbers.Quantity,
                    };

                    returnList.Add(batchNumber);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Batch management is checked before serial management, so an item flagged for both
        /// reports ByBatch. An item flagged for neither reports None.
        /// </summary>
        private ManageType GetManageType(string itemCode)
        {
            var oItem = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oItems) as SAPbobsCOM.Items;
            oItem.GetByKey(itemCode);
            var ManageBatch = oItem.ManageBatchNumbers;
            var ManageSerial = oItem.ManageSerialNumbers;
            if (ManageBatch == SAPbobsCOM.BoYesNoEnum.tYES)
            {
                return ManageType.ByBatch;
            }
            if (ManageSerial == SAPbobsCOM.BoYesNoEnum.tYES)
            {
                return ManageType.BySerial;
            }
            return ManageType.None;
        }

    }

}
