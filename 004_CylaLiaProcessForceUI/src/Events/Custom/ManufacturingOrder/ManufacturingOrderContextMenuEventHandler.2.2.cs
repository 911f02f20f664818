/*
 * Records the lines of an inventory document against a manufacturing-order UDO and reduces the
 * order's actual quantities to match. UpdateWithMain loads the first pending entry from
 * documentNumbers and pairs each document line with the recordset row current at that step. For
 * each matching pair it adds a Documents child row through AddManufacturingOrderDocumentsLine and
 * takes one entry from documentsToAdjust. It then calls Update on the UDO once and removes the
 * entry from documentNumbers.
 */
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        private void UpdateWithMain(SAPbobsCOM.Documents inventoryDocument, SAPbobsCOM.Recordset oRecordSet)
        {
            // If documentNumbers is empty, FirstOrDefault gives 0, and the body runs only if
            // loading key 0 succeeds.
            int documentEntry = documentNumbers.FirstOrDefault();
            bool loaded = inventoryDocument.GetByKey(documentEntry);
            // When the load fails, the entry stays in documentNumbers and the UDO is left
            // unchanged.
            if (inventoryDocument != null && loaded)
            {
                oRecordSet.MoveFirst();
                var documentNumber = inventoryDocument.DocNum;
                var lineCount = inventoryDocument.Lines.Count;
                int itemLine = -1;
                int lastItemLine = -1;
                for (int i = 0; i < lineCount; i++)
                {
                    if (oRecordSet.EoF)
                        break;

                    // The item line is read before the type check, but lastItemLine changes only
                    // for rows that are processed.
                    itemLine = oRecordSet.Fields.Item("U_ItemLine").Value;

                    // The row's operation type is mapped to an object type and compared with this
                    // document's object code.
                    if (inventoryDocument.DocObjectCode != GetObjectType(SetOperationType(oRecordSet.Fields.Item("U_OperType").Value)))
                    {
                        oRecordSet.MoveNext();
                        // Decrementing i keeps the same document line while the recordset moves
                        // past rows whose operation type maps to a different object code; if no
                        // matching row is left, the loop stops at the recordset end.
                        i--;
                        continue;
                    }

                    // Each processed row takes the head of documentsToAdjust, which is removed
                    // further down, so entries are used in list order.
                    var docRecord = documentsToAdjust.FirstOrDefault();
                    // The new row is appended first, so the field assignments below go onto it.
                    AddManufacturingOrderDocumentsLine();

                    // Line i supplies the LineNum and Quantity copied below.
                    inventoryDocument.Lines.SetCurrentLine(i);
                    var manufacturingOrder = (API.Documents.ManufacturingOrder.ManufacturingOrderDocuments)(object)manufacturingOrderUdo.Documents;
                    manufacturingOrder.U_OperEntry = documentEntry;
                    manufacturingOrder.U_OperType = SetOperationType(oRecordSet.Fields.Item("U_OperType").Value);
                    manufacturingOrder.U_OperDocNum = SetOperationDocNum(oRecordSet.Fields.Item("U_OperType").Value, documentEntry);
                    manufacturingOrder.U_OperLine = inventoryDocument.Lines.LineNum;
                    manufacturingOrder.U_ItemCode = oRecordSet.Fields.Item("ItemCode").Value;
                    manufacturingOrder.U_ItemType = oRecordSet.Fields.Item("U_ItemType").Value;
                    manufacturingOrder.U_ItemLine = (int)oRecordSet.Fields.Item("U_ItemLine").Value;
                    manufacturingOrder.U_Quantity = inventoryDocument.Lines.Quantity;
                    manufacturingOrder.U_WhsCode = oRecordSet.Fields.Item("Warehouse").Value;
                    manufacturingOrder.U_AdjustEntry = oRecordSet.Fields.Item("U_OperEntry").Value;
                    manufacturingOrder.U_AdjustType = oRecordSet.Fields.Item("U_OperType").Value;
                    manufacturingOrder.U_AdjustLine = oRecordSet.Fields.Item("U_OperLine").Value;
                    if (lastItemLine != itemLine)
                        manufacturingOrder.U_ResidualQty = oRecordSet.Fields.Item("U_ResidualQty").Value;
                    lastItemLine = itemLine;

                    switch (manufacturingOrderUdo.Documents.U_ItemType)
                    {
                        // The header case subtracts the document line quantity, while the other
                        // cases subtract docRecord.Quantity.
                        case "HR":
                            var HR = manufacturingOrderUdo as API.Documents.ManufacturingOrder.ManufacturingOrder;
                            HR.U_ActualQty -= inventoryDocument.Lines.Quantity;
                            break;
                        // Items rows also have their residual reduced by the U_ResidualQty on the
                        // Documents row just filled.
                        case "IT":
                            ((API.Core.IUDOChildBean)manufacturingOrderUdo.Items).SetCurrentLine(docRecord.ItemLine - 1);
                            (manufacturingOrderUdo.Items as API.Documents.ManufacturingOrder.ManufacturingOrderItems).U_ActualQty -= docRecord.Quantity;
                            (manufacturingOrderUdo.Items as API.Documents.ManufacturingOrder.ManufacturingOrderItems).U_ResidualQty -= manufacturingOrderUdo.Documents.U_ResidualQty;
                            break;
                        case "CP":
                            ((API.Core.IUDOChildBean)manufacturingOrderUdo.Coproducts).SetCurrentLine(docRecord.ItemLine - 1);
                            manufacturingOrderUdo.Coproducts.U_ActualQty -= docRecord.Quantity;
                            break;
                        case "SC":
                            ((API.Core.IUDOChildBean)manufacturingOrderUdo.Scraps).SetCurrentLine(docRecord.ItemLine - 1);
                            manufacturingOrderUdo.Scraps.U_ActualQty -= docRecord.Quantity;
                            break;
                    }
                    documentsToAdjust.Remove(docRecord);
                    oRecordSet.MoveNext();

                }

                ((API.Core.IUDOBean)manufacturingOrderUdo).Update();
                // Removing the entry lets the next call pick the following pending document
                // through FirstOrDefault.
                documentNumbers.Remove(documentEntry);
            }
        }

        /// <summary>
        /// The cursor moves to the last Documents row, and a new row is added only if that row is
        /// filled, so an empty trailing row is reused.
        /// </summary>
        private void AddManufacturingOrderDocumentsLine()
        {
            int icount = ((API.Core.IUDOChildBean)manufacturingOrderUdo.Documents).Count;
            ((API.Core.IUDOChildBean)manufacturingOrderUdo.Documents).SetCurrentLine(icount - 1);
            if (manufacturingOrderUdo.Documents.IsRowFilled())
            {
                ((API.Core.IUDOChildBean)manufacturingOrderUdo.Documents).Add();
            }
        }
    }
}
