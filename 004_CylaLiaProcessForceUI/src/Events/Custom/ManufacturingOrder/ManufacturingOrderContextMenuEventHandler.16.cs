/*
 * Reads serial-number details from SAP Business One inventory entry and exit document lines, and
 * reverses quantities on the manufacturing order UDO for documents being undone. Both
 * GetSerialNumbers overloads pick the document kind, load it by key and copy the serials of one
 * line into SerialNumber objects. UpdateUDO chooses which document object to create from the
 * operation type and the recordset size, then hands it to UpdateWithMain or UpdateWithBackFlush.
 * UpdateWithBackFlush works through the class's documentNumbers and documentsToAdjust lists, and
 * the manufacturingOrderUdo field, removing entries as it uses them.
 */
using CylaLia.Core.Application;
using CylaLia.Core.Button;
using CylaLia.Core.Connection;
using CylaLia.Core.Menu;
using CylaLia.Core.Services;
using CylaLia.Core.UDO.Query;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Documents.Transfer;
using CylaLia.ProcessForce.Scheduling.Maintenance;
using CylaLia.ProcessForce.UI.Forms.ManufacturingOrder;
using PostSharp.Patterns.Diagnostics.Backends.CylaLia;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using System.Linq;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Maintenance.Query;
using CylaLia.ProcessForce.Maintenance;
using static CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderCapacityEntries;
using NLog;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.UI.Forms.Transfer;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Maps operType "59" to an inventory entry document and "60" to an exit document. Any
        /// other value, or a key that fails to load, returns an empty list rather than null.
        /// </summary>
        List<SerialNumber> GetSerialNumbers(int operEntry, int operLine, string operType)
        {
            List<SerialNumber> serialNumbers = new List<SerialNumber>();
            Documents document = null;
            bool IsDocumentLoaded = false;
            if (operType == "59")
            {
                document = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                IsDocumentLoaded = document.GetByKey(operEntry);
            }
            else if (operType == "60")
            {
                document = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenExit) as Documents;
                IsDocumentLoaded = document.GetByKey(operEntry);
            }
            if (IsDocumentLoaded)
            {
                // operLine is used as a zero-based position in the document's Lines collection,
                // not as a line number looked up by value.
                document.Lines.SetCurrentLine(operLine);
                // Each serial of the selected line is visited by index, so a line without serials
                // yields an empty list.
                var count = document.Lines.SerialNumbers.Count;
                for (int i = 0; i < count; i++)
                {
                    document.Lines.SerialNumbers.SetCurrentLine(i);
                    SerialNumber serialNumber = new SerialNumber();
                    serialNumber.BaseLineNumber = document.Lines.SerialNumbers.BaseLineNumber;
                    serialNumber.BatchID = document.Lines.SerialNumbers.BatchID;
                    serialNumber.ExpiryDate = document.Lines.SerialNumbers.ExpiryDate;
                    serialNumber.InternalSerialNumber = document.Lines.SerialNumbers.InternalSerialNumber;
                    serialNumber.Location = document.Lines.SerialNumbers.Location;
                    // The DI API field ManufactureDate is stored under the differently named
                    // ManufacturingDate property.
                    serialNumber.ManufacturingDate = document.Lines.SerialNumbers.ManufactureDate;
                    serialNumber.ManufacturerSerialNumber = document.Lines.SerialNumbers.ManufacturerSerialNumber;
                    serialNumber.Notes = document.Lines.SerialNumbers.Notes;
                    serialNumber.ReceptionDate = document.Lines.SerialNumbers.ReceptionDate;
                    serialNumber.SystemSerialNumber = document.Lines.SerialNumbers.SystemSerialNumber;
                    serialNumber.WarrantyEnd = document.Lines.SerialNumbers.WarrantyEnd;
                    serialNumber.WarrantyStart = document.Lines.SerialNumbers.WarrantyStart;
                    serialNumbers.Add(serialNumber);
                }
            }
            return serialNumbers;
        }
        /// <summary>
        /// Same as the string overload, but the document kind comes from the DocumentType enum.
        /// Values other than InventoryGenEntry or InventoryGenExit give an empty list.
        /// </summary>
        List<SerialNumber> GetSerialNumbers(int operationEntry,int operationLine,DocumentType documentType)
        {
            List<SerialNumber> serialNumbers = new List<SerialNumber>();
            Documents document = null;
            bool IsDocumentLoaded = false;
            if (documentType == DocumentType.InventoryGenEntry)
            {
                document = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                IsDocumentLoaded = document.GetByKey(operationEntry);
            }
            else if (documentType == DocumentType.InventoryGenExit)
            {
                document = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenExit) as Documents;
                IsDocumentLoaded = document.GetByKey(operationEntry);
            }
            if (IsDocumentLoaded)
            {
                document.Lines.SetCurrentLine(operationLine);
                var count = document.Lines.SerialNumbers.Count;
                for (int i = 0; i < count; i++)
                {
                    document.Lines.SerialNumbers.SetCurrentLine(i);
                    SerialNumber serialNumber = new SerialNumber();
                    serialNumber.BaseLineNumber = document.Lines.SerialNumbers.BaseLineNumber;
                    serialNumber.BatchID = document.Lines.SerialNumbers.BatchID;
                    serialNumber.ExpiryDate = document.Lines.SerialNumbers.ExpiryDate;
                    serialNumber.InternalSerialNumber = document.Lines.SerialNumbers.InternalSerialNumber;
                    serialNumber.Location = document.Lines.SerialNumbers.Location;
                    serialNumber.ManufacturingDate = document.Lines.SerialNumbers.ManufactureDate;
                    serialNumber.ManufacturerSerialNumber = document.Lines.SerialNumbers.ManufacturerSerialNumber;
                    serialNumber.Notes = document.Lines.SerialNumbers.Notes;
                    serialNumber.ReceptionDate = document.Lines.SerialNumbers.ReceptionDate;
                    serialNumber.SystemSerialNumber = document.Lines.SerialNumbers.SystemSerialNumber;
                    serialNumber.WarrantyEnd = document.Lines.SerialNumbers.WarrantyEnd;
                    serialNumber.WarrantyStart = document.Lines.SerialNumbers.WarrantyStart;
                    serialNumbers.Add(serialNumber);
                }
            }
            return serialNumbers;
        }

        /// <summary>
        /// With "59", the first record leads to an exit document passed to UpdateWithMain, and the
        /// second to an entry document passed to UpdateWithBackFlush, after which the loop stops.
        /// One record runs only the main step and zero records run neither. "60" always creates an
        /// entry document for UpdateWithMain, whatever the record count. Other types do nothing.
        /// </summary>
        private void UpdateUDO(string operationType, SAPbobsCOM.Recordset oRecordSet)
        {
            Documents inventoryDocument = null;
            if (operationType == "59")
                for (int i = 0; i < oRecordSet.RecordCount; i++)
                {
                    if (i == 0)
                    {
                        inventoryDocument = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenExit) as Documents;
                        UpdateWithMain(inventoryDocument, oRecordSet);
                    }
                    else if (i == 1)
                    {
                        inventoryDocument = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                        UpdateWithBackFlush(inventoryDocument, oRecordSet);
                        break;
                    }
                }
            else if (operationType == "60")
            {
                inventoryDocument = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
                UpdateWithMain(inventoryDocument, oRecordSet);
            }
        }

        /// <summary>
        /// Reverses quantities for the first pending document number and then saves the UDO. Each
        /// matching recordset row is paired with the next entry of documentsToAdjust, and both are
        /// consumed together.
        /// </summary>
        private void UpdateWithBackFlush(Documents inventoryDocument, Recordset oRecordSet)
        {
            var documentNumber = documentNumbers.FirstOrDefault();
            // If the document does not load, nothing is changed, and documentNumbers keeps its
            // first entry.
            if (inventoryDocument != null && inventoryDocument.GetByKey(documentNumber))
            {
                // The recordset is rewound so that rows line up with document lines from the
                // start.
                oRecordSet.MoveFirst();
                var lineCount = inventoryDocument.Lines.Count;
                int itemLine = -1;
                int prevItemLine = -1;
                for (int i = 0; i < lineCount; i++)
                {
                    // Running out of rows ends the pass even if document lines remain, but the UDO
                    // is still updated afterwards.
                    if (oRecordSet.EoF)
                        break;
                    // A row whose U_OperType, passed through SetOperationType and GetObjectType,
                    // differs from the loaded document's DocObjectCode belongs to the other
                    // document kind. The row is skipped and i is decremented, so the same document
                    // line is retried against the next row.
                    if (inventoryDocument.DocObjectCode != GetObjectType(SetOperationType(oRecordSet.Fields.Item("U_OperType").Value)))
                    {
                        oRecordSet.MoveNext();
                        i--;
                        continue;
                    }
                    inventoryDocument.Lines.SetCurrentLine(i);
                    // The adjust list is treated as a queue. The entry is removed after use, so
                    // each iteration takes the next one.
                    var documentRecord = documentsToAdjust.FirstOrDefault();
                    itemLine = oRecordSet.Fields.Item("U_ItemLine").Value;
                    double resudualQty = 0;
                    // Residual quantity is taken only from the first row of each item line. For
                    // rows with U_ItemLine 3, 3, 5, the residual is read from the first 3 row, is
                    // 0 for the second 3 row, and is read again for the 5 row. This stops the same
                    // residual from being subtracted twice.
                    if(prevItemLine != itemLine)
                        resudualQty = oRecordSet.Fields.Item("U_ResidualQty").Value;
                    prevItemLine = itemLine;

                    switch (documentRecord.ItemType)
                    {
                        // For HR, the document line's own quantity is subtracted from the order
                        // header's U_ActualQty, not the record's Quantity.
                        case "HR":
                            var mainResource = manufacturingOrderUdo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;
                            mainResource.U_ActualQty -= inventoryDocument.Lines.Quantity;
                            break;
                        case "IT":
                            // ItemLine is one-based while SetCurrentLine is zero-based, so
                            // ItemLine 1 selects position 0.
                            manufacturingOrderUdo.Items.SetCurrentLine(documentRecord.ItemLine - 1);
                            (manufacturingOrderUdo.Items as ManufacturingOrderItems).U_ActualQty -= documentRecord.Quantity;
                            (manufacturingOrderUdo.Items as ManufacturingOrderItems).U_ResidualQty -= resudualQty;
                            break;
                        case "CP":
                            manufacturingOrderUdo.Coproducts.SetCurrentLine(documentRecord.ItemLine - 1);
                            manufacturingOrderUdo.Coproducts.U_ActualQty -= documentRecord.Quantity;
                            break;
                        case "SC":
                            manufacturingOrderUdo.Scraps.SetCurrentLine(documentRecord.ItemLine - 1);
                            manufacturingOrderUdo.Scraps.U_ActualQty -= documentRecord.Quantity;
                            break;
                    }
                    // The record is removed even when ItemType matches no case, so unknown types
                    // are dropped without any quantity change.
                    documentsToAdjust.Remove(documentRecord);
                    oRecordSet.MoveNext();
                }
                // All subtractions are saved in one Update call. The document number is removed
                // only after that, so the next call works on the next number.
                manufacturingOrderUdo.Update();
                documentNumbers.Remove(documentNumber);
            }
        }
    }
}
