/*
 * Helpers for the manufacturing order context menu handler that undo quantities posted through
 * inventory documents. UpdateWithMain takes the first pending document number and loads that
 * inventory document. It walks the document's lines alongside the rows of a recordset, taking the
 * matching adjustment record from the shared pending list for each matched row. It reduces the
 * matching actual and residual quantities on the loaded manufacturing order object and then saves
 * it. The other methods map operation codes to object types and document numbers, load goods
 * receipts, fetch FIFO correction layers, and print recordsets for inspection.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.MessageBoxes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Queries;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.Models;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Expects the recordset rows in the same order as the document's lines. If the document
        /// cannot be loaded, nothing is updated and the number stays in documentNumbers.
        /// </summary>
        private void UpdateWithMain(Documents inventoryDocument, Recordset oRecordSet)
        {
            int goodsReceiptOrIssueId = documentNumbers.FirstOrDefault();
            if (inventoryDocument != null && inventoryDocument.GetByKey(goodsReceiptOrIssueId))
            {
                oRecordSet.MoveFirst();
                int _docEntry = inventoryDocument.DocNum;
                int inventoryLinesCount = inventoryDocument.Lines.Count;
                int itemLineCount = -1;
                int firstIteration = -1;

                for (int line = 0; line < inventoryLinesCount; line++)
                {
                    if (oRecordSet.EoF)
                        break;
                    // U_OperType is swapped before mapping, so a "60" row becomes "59" and matches
                    // only a goods receipt, while a "59" row matches only a goods issue. A skipped
                    // row does not use up a line, because line is stepped back before continue.
                    if (inventoryDocument.DocObjectCode != GetObjectType(SetOperationType(oRecordSet.Fields.Item("U_OperType").Value)))
                    {
                        oRecordSet.MoveNext();
                        line--;
                        continue;
                    }
                    else
                    {
                        // Each matched row takes the first pending record, which is removed at the
                        // end of the iteration, so records are used in list order, one per matched
                        // row.
                        DocumentsRecord documentRecord = documentsToAdjust.FirstOrDefault();
                        inventoryDocument.Lines.SetCurrentLine(line);
                        string moManufacturingOrderItemType = oRecordSet.Fields.Item("U_ItemType").Value;
                        itemLineCount = oRecordSet.Fields.Item("U_ItemLine").Value;
                        double moLineResidualQty = 0;
                        if (firstIteration != itemLineCount)
                            moLineResidualQty = oRecordSet.Fields.Item("U_ResidualQty").Value;
                        firstIteration = itemLineCount;

                        switch (moManufacturingOrderItemType)
                        {
                            // A header row subtracts the inventory line's own quantity, while the
                            // IT, CP and SC rows subtract the record's Quantity.
                            case "HR":
                                ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)manufacturingOrderUdo).U_ActualQty -= inventoryDocument.Lines.Quantity;
                                break;
                            // ItemLine is 1-based, so 1 is subtracted to select the 0-based child
                            // line. IT rows also reduce the residual quantity.
                            case "IT":
                                ((ManufacturingOrderItems)manufacturingOrderUdo.Items).SetCurrentLine(documentRecord.ItemLine - 1);
                                ((ManufacturingOrderItems)manufacturingOrderUdo.Items).U_ActualQty -= documentRecord.Quantity;
                                ((ManufacturingOrderItems)manufacturingOrderUdo.Items).U_ResidualQty -= moLineResidualQty;
                                break;
                            case "CP":
                                manufacturingOrderUdo.Coproducts.SetCurrentLine(documentRecord.ItemLine - 1);
                                manufacturingOrderUdo.Coproducts.U_ActualQty -= documentRecord.Quantity;
                                break;
                            case "SC":
                                manufacturingOrderUdo.Scraps.SetCurrentLine(documentRecord.ItemLine - 1);
                                manufacturingOrderUdo.Scraps.U_ActualQty -= documentRecord.Quantity;
                                break;
                            default:
                                break;
                        }
                        // The record is removed for every matched row, including item types that
                        // the switch ignores.
                        documentsToAdjust.Remove(documentRecord);
                        oRecordSet.MoveNext();
                    }
                }

                // Changes are saved once after all lines. Removing the number afterwards lets the
                // next call handle the next document.
                manufacturingOrderUdo.Update();
                documentNumbers.Remove(goodsReceiptOrIssueId);
            }
        }

        /// <summary>
        /// Always asks for a goods receipt object, whatever docEntry refers to, and returns null
        /// when no document has that key.
        /// </summary>
        private Documents GetDocumentByKey(int docEntry)
        {
            Documents document = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oInventoryGenEntry) as Documents;
            bool ifExist = document.GetByKey(docEntry);

            if (ifExist)
            {
                return document;
            }
            else
            {
                return null;
            }
        }

        private void DisplaySuccessMessage()
        {
            StatusBarTools.DisplayMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_SUCCESS", BoMessageTime.bmt_Medium, false);
        }

        /// <summary>
        /// Swaps "59" and "60" and returns an empty string for any other code.
        /// </summary>
        private string SetOperationType(string operationType)
        {
            if (operationType.Equals("59"))
            {
                return "60";
            }
            else if (operationType.Equals("60"))
            {
                return "59";
            }
            return "";
        }

        /// <summary>
        /// Looks up DocNum by DocEntry in the table chosen by the operation code. Codes other than
        /// "60" and "59" give 0.
        /// </summary>
        private int SetOperationDocNum(string operationType, int operationDocEntry)
        {
            if (operationType.Equals("60"))
            {
                return QueryManager.ExecuteSimpleQuery<int>(string.Empty, "OPDN", "DocNum", "DocEntry", operationDocEntry);
            }

            if (operationType.Equals("59"))
            {
                return QueryManager.ExecuteSimpleQuery<int>(string.Empty, "OIGE", "DocNum", "DocEntry", operationDocEntry);
            }

            return 0;
        }

        /// <summary>
        /// Only "59" maps to a goods receipt. Any other code, including the empty string from
        /// SetOperationType, maps to a goods issue.
        /// </summary>
        private BoObjectTypes GetObjectType(string objectCode)
        {
            if (objectCode == "59")
            {
                return BoObjectTypes.oInventoryGenEntry;
            }
            else
            {
                return BoObjectTypes.oInventoryGenExit;
            }
        }

        /// <summary>
        /// Both catch blocks rethrow the original exception, so this behaves like
        /// GetJournalData_OperTypes.
        /// </summary>
        private CTRecordset GetJournalData_CostsByTypeJE(DocumentsRecord record)
        {
            try
            {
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

        /// <summary>
        /// Prints from the current row without rewinding, one space-separated line per row, and
        /// leaves the recordset at EoF.
        /// </summary>
        private void PrintRecordset(Recordset rs)
        {
            while (!rs.EoF)
            {
                System.Collections.IEnumerator ie = rs.Fields.GetEnumerator();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                while (ie.MoveNext())
                {
                    var value = ie.Current as Field;
                    sb.Append(value.Value.ToString());
                    sb.Append(" ");
                }

                Console.WriteLine(sb.ToString());

                rs.MoveNext();
            }
        }
    }
}
