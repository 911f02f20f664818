/*
 * Defines the required-items lines of a pick receipt as a document-lines user-defined object.
 * CreateUDOTable pairs the columns from CreateFieldsForTable with the name and object code from
 * the UDOManager base. It also switches archiving on. PickReceiptTable lists this class by name
 * among its child tables, so it forms one of the line tables under that header. The columns cover
 * the item and its revision, planned, receipted and picked quantities, source and destination
 * warehouses, five costing codes, project, account, a link to a base document line, and a price.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    [TableInstall]
    public partial class PickReceiptRequiredItemsTable : UDOManager
    {
        public PickReceiptRequiredItemsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// No find columns or indexes are passed to this UDOTable overload.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            IUDOTable table = new UDOTable(fields, TableName, this.TableDescription, BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanArchive = BoYesNoEnum.tYES;
            // Archived lines go to DORBEFEN_APRE1, next to the header's archive table
            // DORBEFEN_APRE.
            table.ArchiveTableName = "DORBEFEN_APRE1";
            
            return table;
        }

        /// <summary>
        /// Left empty because this lines table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> result = new List<IUDOField>();

            // DocType and BPCode are free text of 20 and 15 characters; no valid values restrict
            // them.
            var docType = new UDOTableField();
            docType.SetName("DocType");
            docType.SetDescription("Document Type");
            docType.SetType(BoFieldTypes.db_Alpha);
            docType.SetEditSize(20);
            result.Add(docType);

            var bpCode = new UDOTableField();
            bpCode.SetName("BPCode");
            bpCode.SetDescription("Business Partner Code");
            bpCode.SetType(BoFieldTypes.db_Alpha);
            bpCode.SetEditSize(15);
            result.Add(bpCode);

            // ItemCode allows 50 characters and RevisionCode 20, both stored as plain text.
            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            result.Add(itemCode);

            var revisionCode = new UDOTableField();
            revisionCode.SetName("RevisionCode");
            revisionCode.SetDescription("Revision Code");
            revisionCode.SetType(BoFieldTypes.db_Alpha);
            revisionCode.SetEditSize(20);
            result.Add(revisionCode);

            // The three quantity columns set no edit size and take their precision from the
            // st_Quantity subtype. PlannedQty, ReceiptedQty and PickedQty are separate values, and
            // nothing here keeps one below another.
            var plannedQty = new UDOTableField();
            plannedQty.SetName("PlannedQty");
            plannedQty.SetDescription("Planned Quantity");
            plannedQty.SetType(BoFieldTypes.db_Float);
            plannedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(plannedQty);

            var receiptedQty = new UDOTableField();
            receiptedQty.SetName("ReceiptedQty");
            receiptedQty.SetDescription("Receipted Quantity");
            receiptedQty.SetType(BoFieldTypes.db_Float);
            receiptedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(receiptedQty);

            var pickedQty = new UDOTableField();
            pickedQty.SetName("PickedQty");
            pickedQty.SetDescription("Picked Quantity");
            pickedQty.SetType(BoFieldTypes.db_Float);
            pickedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(pickedQty);

            // Source and destination warehouse codes are limited to 8 characters each.
            var srcWhsCode = new UDOTableField();
            srcWhsCode.SetName("SrcWhsCode");
            srcWhsCode.SetDescription("Source Warehouse Code");
            srcWhsCode.SetType(BoFieldTypes.db_Alpha);
            srcWhsCode.SetEditSize(8);
            result.Add(srcWhsCode);

            var dstWhsCode = new UDOTableField();
            dstWhsCode.SetName("DstWhsCode");
            dstWhsCode.SetDescription("Destination Warehouse Code");
            dstWhsCode.SetType(BoFieldTypes.db_Alpha);
            dstWhsCode.SetEditSize(8);
            result.Add(dstWhsCode);

            // OcrCode through OcrCode5 are five 8-character columns; only the first has the
            // description Distribution Rule Code, the others are described as Costing Code 2 to 5.
            var ocrCode1 = new UDOTableField();
            ocrCode1.SetName("OcrCode");
            ocrCode1.SetDescription("Distribution Rule Code");
            ocrCode1.SetType(BoFieldTypes.db_Alpha);
            ocrCode1.SetEditSize(8);
            result.Add(ocrCode1);

            var ocrCode2 = new UDOTableField();
            ocrCode2.SetName("OcrCode2");
            ocrCode2.SetDescription("Costing Code 2");
            ocrCode2.SetType(BoFieldTypes.db_Alpha);
            ocrCode2.SetEditSize(8);
            result.Add(ocrCode2);

            var ocrCode3 = new UDOTableField();
            ocrCode3.SetName("OcrCode3");
            ocrCode3.SetDescription("Costing Code 3");
            ocrCode3.SetType(BoFieldTypes.db_Alpha);
            ocrCode3.SetEditSize(8);
            result.Add(ocrCode3);

            var ocrCode4 = new UDOTableField();
            ocrCode4.SetName("OcrCode4");
            ocrCode4.SetDescription("Costing Code 4");
            ocrCode4.SetType(BoFieldTypes.db_Alpha);
            ocrCode4.SetEditSize(8);
            result.Add(ocrCode4);

            var ocrCode5 = new UDOTableField();
            ocrCode5.SetName("OcrCode5");
            ocrCode5.SetDescription("Costing Code 5");
            ocrCode5.SetType(BoFieldTypes.db_Alpha);
            ocrCode5.SetEditSize(8);
            result.Add(ocrCode5);

            // Project holds up to 20 characters; its setters run in a different order from the
            // other fields.
            var project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetEditSize(20);
            project.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            result.Add(project);

            // AccCode holds an account code of up to 15 characters.
            var accCode = new UDOTableField();
            accCode.SetName("AccCode");
            accCode.SetDescription("Account Code");
            accCode.SetType(BoFieldTypes.db_Alpha);
            accCode.SetEditSize(15);
            result.Add(accCode);

            // BaseType, BaseEntry and BaseLineNo together point at a source document line: a
            // 20-character type, plus an entry and a line number of up to ten digits each.
            var baseType = new UDOTableField();
            baseType.SetName("BaseType");
            baseType.SetDescription("Base Type");
            baseType.SetType(BoFieldTypes.db_Alpha);
            baseType.SetEditSize(20);
            result.Add(baseType);

            var baseEntry = new UDOTableField();
            baseEntry.SetName("BaseEntry");
            baseEntry.SetDescription("Base Entry");
            baseEntry.SetType(BoFieldTypes.db_Numeric);
            baseEntry.SetEditSize(10);
            result.Add(baseEntry);

            var baseLine = new UDOTableField();
            baseLine.SetName("BaseLineNo");
            baseLine.SetDescription("Base Line No.");
            baseLine.SetType(BoFieldTypes.db_Numeric);
            baseLine.SetEditSize(10);
            result.Add(baseLine);

            // BaseRef holds at most 3 characters and RefLine a number of up to five digits.
            var baseRef = new UDOTableField();
            baseRef.SetName("BaseRef");
            baseRef.SetDescription("Base Reference");
            baseRef.SetType(BoFieldTypes.db_Alpha);
            baseRef.SetEditSize(3);
            result.Add(baseRef);

            var refLine = new UDOTableField();
            refLine.SetName("RefLine");
            refLine.SetDescription("Reference Line");
            refLine.SetType(BoFieldTypes.db_Numeric);
            refLine.SetEditSize(5);
            result.Add(refLine);

            // Price uses the st_Price subtype for price precision, and its edit size is set to 1.
            var price = new UDOTableField();
            price.SetName("Price");
            price.SetDescription("Receipt Price");
            price.SetType(BoFieldTypes.db_Float);
            price.SetSubType(BoFldSubTypes.st_Price);
            price.SetEditSize(1);
            result.Add(price);

            var classification = new UDOTableField();
            classification.SetName("Classification");
            classification.SetDescription("Classification");
            classification.SetType(BoFieldTypes.db_Alpha);
            classification.SetEditSize(10);
            result.Add(classification);

            // HandAssigned is a single character with no valid values defined here.
            var handAssigned = new UDOTableField();
            handAssigned.SetName("HandAssigned");
            handAssigned.SetDescription("Handly Assigned");
            handAssigned.SetType(BoFieldTypes.db_Alpha);
            handAssigned.SetEditSize(1);
            result.Add(handAssigned);

            // OprCode takes up to 25 characters, and SuppRef, the longest text column, takes up to
            // 100.
            var oprCode = new UDOTableField();
            oprCode.SetName("OprCode");
            oprCode.SetDescription("Operation Code");
            oprCode.SetType(BoFieldTypes.db_Alpha);
            oprCode.SetEditSize(25);
            result.Add(oprCode);

            var suppRef = new UDOTableField();
            suppRef.SetName("SuppRef");
            suppRef.SetDescription("Supplier Ref.No.");
            suppRef.SetType(BoFieldTypes.db_Alpha);
            suppRef.SetEditSize(100);
            result.Add(suppRef);

            // Fields are returned in the order they were added.
            return result;
        }
    }
}
