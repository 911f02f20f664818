/*
 * Defines the document-lines user table for the items a pick order needs. Each line carries
 * planned, issued and picked quantities, source and destination warehouses, costing codes and
 * references to a base document. CreateUDOTable builds the fields through CreateFieldsForTable and
 * wraps them as a bott_DocumentLines table registered under TableName and ObjectCode, with
 * archiving into DORBEFEN_APOR1. The picked items and relations tables store line numbers
 * described as required item lines.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    [TableInstall]
    public partial class PickOrderRequiredItemsTable : UDOManager
    {
        public PickOrderRequiredItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Same sequence as the other line tables: fields first, then the table object, then
        /// registration and archive settings on the returned object.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = CreateFieldsForTable();
            IUDOTable result = new UDOTable(fieldsCollection, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            result.ArchiveTableName = "DORBEFEN_APOR1";
            return result;
        }
        /// <summary>
        /// No child tables, since a lines table takes none.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// The order of the Add calls is the field order handed to UDOTable. Each field is named,
        /// described, typed, optionally subtyped and sized before it is added.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // DocType is free text of up to 20 characters; no valid values restrict it here.
            IUDOField DocType = new UDOTableField();
            DocType.SetName("DocType");
            DocType.SetDescription("Document Type");
            DocType.SetType(BoFieldTypes.db_Alpha);
            DocType.SetEditSize(20);
            fields.Add(DocType);

            // BPCode and AccCode are the only 15-character fields in this table.
            IUDOField BPCode = new UDOTableField();
            BPCode.SetName("BPCode");
            BPCode.SetDescription("Business Partner Code");
            BPCode.SetType(BoFieldTypes.db_Alpha);
            BPCode.SetEditSize(15);
            fields.Add(BPCode);

            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            fields.Add(ItemCode);

            // PlannedQty, IssuedQty and PickedQty are all floats with the quantity subtype and no
            // edit size. The table declares no rule between them, such as picked not exceeding
            // planned, so any such check lives in the code that fills them.
            IUDOField PlannedQty = new UDOTableField();
            PlannedQty.SetName("PlannedQty");
            PlannedQty.SetDescription("Planned Quantity");
            PlannedQty.SetType(BoFieldTypes.db_Float);
            PlannedQty.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(PlannedQty);

            IUDOField IssuedQty = new UDOTableField();
            IssuedQty.SetName("IssuedQty");
            IssuedQty.SetDescription("Issued Quantity");
            IssuedQty.SetType(BoFieldTypes.db_Float);
            IssuedQty.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(IssuedQty);

            IUDOField PickedQty = new UDOTableField();
            PickedQty.SetName("PickedQty");
            PickedQty.SetDescription("Picked Quantity");
            PickedQty.SetType(BoFieldTypes.db_Float);
            PickedQty.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(PickedQty);

            IUDOField Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Revision");
            Revision.SetType(BoFieldTypes.db_Alpha);
            Revision.SetEditSize(20);
            fields.Add(Revision);

            // Source and destination warehouse codes are 8 characters each.
            IUDOField SrcWhsCode = new UDOTableField();
            SrcWhsCode.SetName("SrcWhsCode");
            SrcWhsCode.SetDescription("Source Warehouse Code");
            SrcWhsCode.SetType(BoFieldTypes.db_Alpha);
            SrcWhsCode.SetEditSize(8);
            fields.Add(SrcWhsCode);

            IUDOField DstWhsCode = new UDOTableField();
            DstWhsCode.SetName("DstWhsCode");
            DstWhsCode.SetDescription("Destination Warehouse Code");
            DstWhsCode.SetType(BoFieldTypes.db_Alpha);
            DstWhsCode.SetEditSize(8);
            fields.Add(DstWhsCode);

            // SubRatio is the only field in this table with a default, "1", so lines written
            // without it store a ratio of 1. It uses the rate subtype rather than quantity and
            // also sets an edit size of 8.
            IUDOField SubRatio = new UDOTableField();
            SubRatio.SetName("SubRatio");
            SubRatio.SetDescription("Substitute Ratio");
            SubRatio.SetType(BoFieldTypes.db_Float);
            SubRatio.SetSubType(BoFldSubTypes.st_Rate);
            SubRatio.DefaultValue = "1";
            SubRatio.SetEditSize(8);
            fields.Add(SubRatio);

            // OcrCode through OcrCode5 are five 8-character codes: a distribution rule and costing
            // codes 2 to 5.
            IUDOField OcrCode = new UDOTableField();
            OcrCode.SetName("OcrCode");
            OcrCode.SetDescription("Distribution Rule Code");
            OcrCode.SetType(BoFieldTypes.db_Alpha);
            OcrCode.SetEditSize(8);
            fields.Add(OcrCode);

            IUDOField OcrCode2 = new UDOTableField();
            OcrCode2.SetName("OcrCode2");
            OcrCode2.SetDescription("Costing Code 2");
            OcrCode2.SetType(BoFieldTypes.db_Alpha);
            OcrCode2.SetEditSize(8);
            fields.Add(OcrCode2);

            IUDOField OcrCode3 = new UDOTableField();
            OcrCode3.SetName("OcrCode3");
            OcrCode3.SetDescription("Costing Code 3");
            OcrCode3.SetType(BoFieldTypes.db_Alpha);
            OcrCode3.SetEditSize(8);
            fields.Add(OcrCode3);

            IUDOField OcrCode4 = new UDOTableField();
            OcrCode4.SetName("OcrCode4");
            OcrCode4.SetDescription("Costing Code 4");
            OcrCode4.SetType(BoFieldTypes.db_Alpha);
            OcrCode4.SetEditSize(8);
            fields.Add(OcrCode4);

            IUDOField OcrCode5 = new UDOTableField();
            OcrCode5.SetName("OcrCode5");
            OcrCode5.SetDescription("Costing Code 5");
            OcrCode5.SetType(BoFieldTypes.db_Alpha);
            OcrCode5.SetEditSize(8);
            fields.Add(OcrCode5);

            // Project code of up to 20 characters.
            IUDOField Project = new UDOTableField();
            Project.SetName("Project");
            Project.SetDescription("Project");
            Project.SetEditSize(20);
            Project.SetType(BoFieldTypes.db_Alpha);
            fields.Add(Project);

            IUDOField Account = new UDOTableField();
            Account.SetName("AccCode");
            Account.SetDescription("Account Code");
            Account.SetType(BoFieldTypes.db_Alpha);
            Account.SetEditSize(15);
            fields.Add(Account);

            // BaseType, BaseEntry and BaseLineNo describe a source document: its type as up to 20
            // characters, and its entry and line as 10-digit numbers.
            IUDOField BaseType = new UDOTableField();
            BaseType.SetName("BaseType");
            BaseType.SetDescription("Base Type");
            BaseType.SetType(BoFieldTypes.db_Alpha);
            BaseType.SetEditSize(20);
            fields.Add(BaseType);

            IUDOField BaseEntry = new UDOTableField();
            BaseEntry.SetName("BaseEntry");
            BaseEntry.SetDescription("Base Entry");
            BaseEntry.SetType(BoFieldTypes.db_Numeric);
            BaseEntry.SetEditSize(10);
            fields.Add(BaseEntry);

            IUDOField BaseLineNo = new UDOTableField();
            BaseLineNo.SetName("BaseLineNo");
            BaseLineNo.SetDescription("Base Line No.");
            BaseLineNo.SetType(BoFieldTypes.db_Numeric);
            BaseLineNo.SetEditSize(10);
            fields.Add(BaseLineNo);

            // BaseRef holds at most 3 characters and RefLine at most 5 digits, far narrower than
            // the base fields above.
            IUDOField BaseRef = new UDOTableField();
            BaseRef.SetName("BaseRef");
            BaseRef.SetDescription("Base Reference");
            BaseRef.SetType(BoFieldTypes.db_Alpha);
            BaseRef.SetEditSize(3);
            fields.Add(BaseRef);

            IUDOField RefLine = new UDOTableField();
            RefLine.SetName("RefLine");
            RefLine.SetDescription("Reference Line");
            RefLine.SetType(BoFieldTypes.db_Numeric);
            RefLine.SetEditSize(5);
            fields.Add(RefLine);

            // OprCode, up to 25 characters, is the last field and so ends the column order.
            IUDOField OprCode = new UDOTableField();
            OprCode.SetName("OprCode");
            OprCode.SetDescription("Operation Code");
            OprCode.SetType(BoFieldTypes.db_Alpha);
            OprCode.SetEditSize(25);
            fields.Add(OprCode);

            return fields;
        }
    }
}
