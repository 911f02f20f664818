/*
 * Subtracts a manufacturing order's actual quantities for one inventory document and records each
 * of its lines against the order. The first pending document number is loaded, and its lines are
 * paired by position with recordset rows whose operation type matches the document's object code.
 * Each pair adds a linked documents line and reduces the header, item, coproduct or scrap line
 * named by the first pending adjustment record. The order is updated once at the end, and the
 * document number is then dropped from the pending list.
 */
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;

[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
{
	private void UpdateWithBackFlush(Documents inventoryDocument, Recordset oRecordSet)
	{
		int documentNumber = documentNumbers.FirstOrDefault();
		// If there is no document or its key does not load, the method returns without changing
		// the order or either pending list.
		if (inventoryDocument == null || !inventoryDocument.GetByKey(documentNumber))
		{
			return;
		}
		oRecordSet.MoveFirst();
		int lastLine = inventoryDocument.Lines.Count - 1;
		int itemLine = -1;
		int previousItemLine = -1;
		// i indexes document lines while the recordset moves on its own, and the loop stops early
		// once the rows run out.
		for (int i = 0; i <= lastLine; i++)
		{
			if (oRecordSet.EoF)
			{
				break;
			}
			itemLine = oRecordSet.Fields.Item("U_ItemLine").Value;
			if (inventoryDocument.DocObjectCode != GetObjectType(SetOperationType(oRecordSet.Fields.Item("U_OperType").Value)))
			{
				oRecordSet.MoveNext();
				i--;
				continue;
			}
			AddManufacturingOrderDocumentsLine();
			inventoryDocument.Lines.SetCurrentLine(i);
			DocumentsRecord documentsRecord = documentsToAdjust.FirstOrDefault();
			ManufacturingOrderDocuments manufacturingOrderDocuments = (ManufacturingOrderDocuments)manufacturingOrderUdo;
			manufacturingOrderDocuments.U_OperEntry = documentNumber;
			manufacturingOrderDocuments.U_OperType = SetOperationType(oRecordSet.Fields.Item("U_OperType").Value);
			manufacturingOrderDocuments.U_OperDocNum = SetOperationDocNum(oRecordSet.Fields.Item("U_OperType").Value, documentNumber);
			manufacturingOrderDocuments.U_OperLine = inventoryDocument.Lines.LineNum;
			manufacturingOrderDocuments.U_ItemCode = oRecordSet.Fields.Item("ItemCode").Value;
			manufacturingOrderDocuments.U_ItemType = oRecordSet.Fields.Item("U_ItemType").Value;
			manufacturingOrderDocuments.U_ItemLine = (int)oRecordSet.Fields.Item("U_ItemLine").Value;
			manufacturingOrderDocuments.U_Quantity = inventoryDocument.Lines.Quantity;
			manufacturingOrderDocuments.U_WhsCode = oRecordSet.Fields.Item("Warehouse").Value;
			manufacturingOrderDocuments.U_AdjustEntry = oRecordSet.Fields.Item("U_OperEntry").Value;
			manufacturingOrderDocuments.U_AdjustType = oRecordSet.Fields.Item("U_OperType").Value;
			manufacturingOrderDocuments.U_AdjustLine = oRecordSet.Fields.Item("U_OperLine").Value;
			// The residual quantity is copied only on the first row of each item line, not on
			// later consecutive rows for that line.
			if (previousItemLine != itemLine)
			{
				manufacturingOrderDocuments.U_ResidualQty = oRecordSet.Fields.Item("U_ResidualQty").Value;
			}
			previousItemLine = itemLine;
			// The adjustment record, not the recordset row, chooses the order line to reduce, and
			// its one-based ItemLine is shifted to a zero-based index.
			string itemType = documentsRecord.ItemType;
			if (itemType == "HR")
			{
				global::CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder manufacturingOrder = manufacturingOrderUdo as global::CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;
				manufacturingOrder.U_ActualQty -= inventoryDocument.Lines.Quantity;
			}
			else if (itemType == "IT")
			{
				((IUDOChildBean)manufacturingOrderUdo.Items).SetCurrentLine(documentsRecord.ItemLine - 1);
				(manufacturingOrderUdo.Items as ManufacturingOrderItems).U_ActualQty -= documentsRecord.Quantity;
				(manufacturingOrderUdo.Items as ManufacturingOrderItems).U_ResidualQty -= manufacturingOrderUdo.Documents.U_ResidualQty;
			}
			else if (itemType == "CP")
			{
				((IUDOChildBean)manufacturingOrderUdo.Coproducts).SetCurrentLine(documentsRecord.ItemLine - 1);
				manufacturingOrderUdo.Coproducts.U_ActualQty -= documentsRecord.Quantity;
			}
			else if (itemType == "SC")
			{
				((IUDOChildBean)manufacturingOrderUdo.Scraps).SetCurrentLine(documentsRecord.ItemLine - 1);
				manufacturingOrderUdo.Scraps.U_ActualQty -= documentsRecord.Quantity;
			}
			// Removing the used record makes the next FirstOrDefault return the following record.
			documentsToAdjust.Remove(documentsRecord);
			oRecordSet.MoveNext();
		}
		((IUDOBean)manufacturingOrderUdo).Update();
		// Removing the number after the update makes the next call work on the next pending
		// document.
		documentNumbers.Remove(documentNumber);
	}
}
