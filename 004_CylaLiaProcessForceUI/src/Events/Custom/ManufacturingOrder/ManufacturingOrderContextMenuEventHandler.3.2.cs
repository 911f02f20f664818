/*
 * Helper methods for a manufacturing order context-menu handler that prepares inventory
 * adjustments. They read operation lines from the handler's manufacturingOrderUdo, either line by
 * line from its Documents cursor or driven by a recordset, and turn them into DocumentsRecord
 * lists. Other members load inventory documents, map operation type codes, build an OINM query and
 * fetch FIFO layers for correction. Shared handler fields such as documentsCollection,
 * documentsToAdjust, serial and batch numbers and the unique serial setting carry state between
 * calls, and CleanUp resets them. Record builders read the UDO's current line, so SetCurrentLine
 * must run before them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.ProcessForce.API.UDO;
using CylaLia.ProcessForce.API.Documents.Production.Adjustment;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Models;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database.Functions;
using CylaLia.Core.Language;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.MessageBoxes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{

    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {

        private Documents GetDocumentByKey(int docEntry)
        {
            // Loads the document as a goods receipt object and returns it only if GetByKey finds
            // the DocEntry; otherwise the result is null and callers must check for it.
            Documents inventoryADJ = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
            if (inventoryADJ.GetByKey(docEntry))
                return inventoryADJ;
            return null;
        }

        private void DisplaySuccessMessage()
        {
            // The text passed is a message key, not the text shown.
            StatusBarTools.DisplayMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_SUCCESS", BoMessageTime.bmt_Medium);
        }

        /// <summary>
        /// Swaps the two inventory types: "59" gives "60", "60" gives "59", and any other code,
        /// including a differently padded one, gives an empty string.
        /// </summary>
        private string SetOperationType(string operationType)
        {
            if (operationType.Equals("59"))
                return "60";
            else if (operationType.Equals("60"))
                return "59";
            return "";
        }

        private int SetOperationDocNum(string operationType, int operationDocEntry)
        {
            // Looks up the DocNum for the given DocEntry in the table picked by the type code; any
            // type other than "60" or "59" returns 0 without a query.
            if (operationType.Equals("60"))
                return QueryManager.ExecuteSimpleQuery<int>(String.Empty, @"OPDN", "DocNum", "DocEntry", operationDocEntry);
            else if (operationType.Equals("59"))
                return QueryManager.ExecuteSimpleQuery<int>(String.Empty, @"OIGE", "DocNum", "DocEntry", operationDocEntry);
            return 0;
        }

        private BoObjectTypes GetObjectType(string objectCode) {
            // Only "59" maps to a goods receipt; every other code, including empty or null, falls
            // through to goods issue.
            return objectCode == "59" ? BoObjectTypes.oInventoryGenEntry : BoObjectTypes.oInventoryGenExit;
        }
        private CTRecordset GetJournalData_CostsByTypeJE()
        {
            try
            {

                // Arguments come from the UDO's current Documents line, so the result depends on
                // which line was last selected with SetCurrentLine.
                int docEntry = manufacturingOrderUdo.DocEntry;

                int docRowId = manufacturingOrderUdo.Documents.U_OperEntry;
                string docObjType = manufacturingOrderUdo.Documents.U_OperType;
                int docLineId = manufacturingOrderUdo.Documents.U_OperLine;

                var returnRecordSet = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFifoLayersForCorrection(String.Empty, docEntry, docObjType, docRowId, docLineId);

                return returnRecordSet;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Both catch blocks rethrow unchanged, so COM and other errors reach the caller
                // exactly as raised.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private CTRecordset GetJournalData_OperTypes()
        {

            int docEntry = manufacturingOrderUdo.DocEntry;

            int docRowId = manufacturingOrderUdo.Documents.U_OperEntry;
            string docObjType = manufacturingOrderUdo.Documents.U_OperType;
            int docLineId = manufacturingOrderUdo.Documents.U_OperLine;

            // Same query and arguments as GetJournalData_CostsByTypeJE, without the try/catch.
            var returnRecordSet = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFifoLayersForCorrection(String.Empty, docEntry, docObjType, docRowId, docLineId);

            return returnRecordSet;

        }

        private void PrintRecordset(Recordset rs)
        {
            // Starts from the recordset's current position, not the first row, and leaves it at
            // EoF, so a caller that reads it afterwards must call MoveFirst.
            while (!rs.EoF)
            {
                var fieldEnumerator = rs.Fields.GetEnumerator();
                StringBuilder sb = new StringBuilder(); 
                while (fieldEnumerator.MoveNext())
                {
                    var field = fieldEnumerator.Current as Field;
                    sb.Append(field.Value.ToString());
                    sb.Append(" ");
                }
                Console.WriteLine(sb.ToString());
                rs.MoveNext();
            }
        }

        private string PrepareSqlQuery()
        {
            int operationEntry = manufacturingOrderUdo.Documents.U_OperEntry;
            // Keeps only digits from the type code, and a null becomes an empty string; for
            // example " 59" becomes "59".
            string operationType = new string((manufacturingOrderUdo.Documents.U_OperType ?? String.Empty).Where(char.IsDigit).ToArray());
            int operationLine = manufacturingOrderUdo.Documents.U_OperLine;
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT T0.\"CreatedBy\", T0.\"TransType\", T0.\"DocLineNum\", T0.\"ItemCode\", T0.\"InQty\", T0.\"OutQty\", T0.\"TransValue\" ");
            sb.Append("FROM \"OINM\" T0 ");
            // Values are appended directly into the SQL text; the entry and line are integers, and
            // the type has been reduced to digits above.
            sb.Append("WHERE T0.\"CreatedBy\" = " + operationEntry.ToString());
            sb.Append(" AND T0.\"TransType\" = " + operationType);
            sb.Append(" AND T0.\"DocLineNum\" = " + operationLine.ToString());
            return sb.ToString();
        }

        private void SetDocumentsLine(int rowNumClicked)
        {
            manufacturingOrderUdo.Documents.SetCurrentLine(rowNumClicked - 1);
        }

        private DocumentsRecord GetDocumentsRecord()
        {
            // Copies every field from the UDO's current line, so the caller must position the line
            // first.
            DocumentsRecord documents = new DocumentsRecord();
            documents.OperationEntry = manufacturingOrderUdo.Documents.U_OperEntry;
            documents.OperationType = manufacturingOrderUdo.Documents.U_OperType;
            documents.OperationLine = manufacturingOrderUdo.Documents.U_OperLine;
            documents.BaseOperationEntry = manufacturingOrderUdo.Documents.U_BaseEntry;
            documents.BaseOperationType = manufacturingOrderUdo.Documents.U_BaseType;
            documents.BaseOperationLine = manufacturingOrderUdo.Documents.U_BaseLine;
            documents.ItemCode = manufacturingOrderUdo.Documents.U_ItemCode;
            documents.ItemType = manufacturingOrderUdo.Documents.U_ItemType;
            documents.ItemLine = manufacturingOrderUdo.Documents.U_ItemLine;
            documents.Quantity = manufacturingOrderUdo.Documents.U_Quantity;
            documents.WarehouseCode = manufacturingOrderUdo.Documents.U_WhsCode;
            documents.AdjustOperationEntry = manufacturingOrderUdo.Documents.U_AdjustEntry;
            documents.AdjustOperationType = manufacturingOrderUdo.Documents.U_AdjustType;
            documents.AdjustOperationLine = manufacturingOrderUdo.Documents.U_AdjustLine;

            return documents;
        }

        private DocumentsRecord GetDocumentsRecord(Recordset DLWBRecordSet)
        {
            DocumentsRecord documents = new DocumentsRecord();
            int quantity = 0;
            // If both quantities are non-zero, OutQty wins because it is checked last; for InQty 5
            // and OutQty 2 the record gets 2, and if both are 0 the quantity stays 0.
            if ((int)DLWBRecordSet.Fields.Item("InQty").Value != 0)
                quantity = (int)DLWBRecordSet.Fields.Item("InQty").Value;
            if ((int)DLWBRecordSet.Fields.Item("OutQty").Value != 0)
                quantity = (int)DLWBRecordSet.Fields.Item("OutQty").Value;

            // The casts expect these columns to come back as int and string values.
            documents.OperationEntry = (int)DLWBRecordSet.Fields.Item("U_OperEntry").Value;
            documents.OperationType = (string)DLWBRecordSet.Fields.Item("U_OperType").Value;
            documents.OperationLine = (int)DLWBRecordSet.Fields.Item("U_OperLine").Value;
            documents.BaseOperationEntry = (int)DLWBRecordSet.Fields.Item("U_Entry").Value; ;
            documents.BaseOperationType = ((string)DLWBRecordSet.Fields.Item("U_Type").Value);
            // Base line and the three adjust fields come from the UDO's current line rather than
            // the recordset, which is why GetDocumentsCollection sets the line from LineId first.
            documents.BaseOperationLine = (int)manufacturingOrderUdo.Documents.U_BaseLine;
            documents.ItemCode = (string)DLWBRecordSet.Fields.Item("ItemCode").Value;
            documents.ItemType = (string)DLWBRecordSet.Fields.Item("U_ItemType").Value;
            documents.ItemLine = (int)DLWBRecordSet.Fields.Item("U_ItemLine").Value;
            documents.Quantity = quantity;
            documents.WarehouseCode = (string)DLWBRecordSet.Fields.Item("Warehouse").Value;
            documents.AdjustOperationEntry = (int)manufacturingOrderUdo.Documents.U_AdjustEntry;
            documents.AdjustOperationType = (string)manufacturingOrderUdo.Documents.U_AdjustType;
            documents.AdjustOperationLine = (int)manufacturingOrderUdo.Documents.U_AdjustLine;


            return documents;
        }

        private bool HasBackflush(int operEntry, string operType)
        {
            bool hasBackflush = false;
            // Only goods receipts ("59") can report a backflush; for any other type the method
            // returns false without scanning.
            if (operType == "59")
                foreach (var item in documentsCollection)
                    if (item.BaseOperationEntry == operEntry)
                    {
                        hasBackflush = true;
                        break;
                    }
            return hasBackflush;
        }
        private List<DocumentsRecord > GetDocumentsCollection()
        {
            List<DocumentsRecord> itemsList = new List<DocumentsRecord>();
            // An empty Documents collection gives an empty list; otherwise the UDO cursor is left
            // on the last line after the loop.
            int upLimit = manufacturingOrderUdo.Documents.Count;
            for (int i = 0; i < upLimit; i++)
            {
                manufacturingOrderUdo.Documents.SetCurrentLine(i);
                itemsList.Add(GetDocumentsRecord());
            }
            return itemsList;
        }

        private List<DocumentsRecord> GetDocumentsCollection(Recordset DLWBRecordSet)
        {
            List<DocumentsRecord> itemsList = new List<DocumentsRecord>();
            bool notAtend = false;
            // MoveFirst lets a recordset that was already read be walked again from its first row,
            // and an empty one ends the loop at once.
            DLWBRecordSet.MoveFirst();
            notAtend = !DLWBRecordSet.EoF;
            while (notAtend)
            {
                // LineId is passed as the line index unchanged, unlike SetDocumentsLine, which
                // subtracts one.
                manufacturingOrderUdo.Documents.SetCurrentLine((int)DLWBRecordSet.Fields.Item("LineId").Value);
                itemsList.Add(GetDocumentsRecord(DLWBRecordSet));
                DLWBRecordSet.MoveNext();
                notAtend = !DLWBRecordSet.EoF;
            }
            return itemsList;
        }

        private BoUniqueSerialNumber GetUniqueSerialNumType() {
            CompanyService companyService = ConnectionHolder.Company.GetCompanyService();
            AdminInfo adminInfo = companyService.GetAdminInfo();
            var type= adminInfo.UniqueSerialNo;

            // Both COM objects are released once the setting has been copied into a local enum
            // value.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(companyService);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(adminInfo);
            return type;
        }

        private void CleanUp() {
            // The collections are set to null, but documentNumbers is cleared in place, so it must
            // not be null here, and uniqueSerialNo goes back to usn_None.
            documentsCollection = null;
            documentsToAdjust = null;
            serialNumbers = null;
            batchNumbers = null;
            documentNumbers.Clear();
            uniqueSerialNo = BoUniqueSerialNumber.usn_None;
        }

        private CTRecordset GetJournalData_CostsByTypeJE(DocumentsRecord record)
        {
            try
            {
                // Uses the record's own DocEntry, type, entry and line instead of the UDO's
                // current line; errors are rethrown unchanged.
                return SystemQueries.GetFifoLayersForCorrection(string.Empty, record.DocEntry, record.OperationType, record.OperationEntry, record.OperationLine);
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

        private CTRecordset GetJournalData_OperTypes(DocumentsRecord record)
        {
            return SystemQueries.GetFifoLayersForCorrection(string.Empty, record.DocEntry, record.OperationType, record.OperationEntry, record.OperationLine);
        }

        private void SetSeriesFlagForAdjustment(string documentType)
        {
            // The "60" and "59" branches set the same two production series flags, "30" sets only
            // the journal entry flag, and any other type changes nothing. Flags are only ever set
            // to true here and never cleared.
            if (documentType == "60")
            {
                AdjustDocumentDetails.seriesForIssueForProduction = true;
                AdjustDocumentDetails.seriesForReceiptFromProduction = true;
            }
            else if (documentType == "59")
            {
                AdjustDocumentDetails.seriesForIssueForProduction = true;
                AdjustDocumentDetails.seriesForReceiptFromProduction = true;
            }
            else if (documentType == "30")
            {
                AdjustDocumentDetails.seriesForJournalEntries = true;
            }
        }
    }
}
