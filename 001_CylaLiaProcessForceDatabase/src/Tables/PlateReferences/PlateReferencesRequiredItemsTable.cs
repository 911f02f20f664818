/*
 * Defines the required-items lines table of a plate reference: one row per item to be supplied. A
 * row records the document and partner it comes from, planned, issued and picked quantities,
 * source and destination warehouses, costing codes, project, account and a link back to a base
 * document line. CreateUDOTable hands the list from CreateFieldsForTable to a bott_DocumentLines
 * UDOTable registered as DORBEFEN_PLR1, with archiving into DORBEFEN_APLR1. PlateReferencesTable
 * names this class as a child, which places these rows under its header.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlateReferences
{
    [TableInstall]
    public class PlateReferencesRequiredItemsTable : UDOManager
    {
        public PlateReferencesRequiredItemsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Builds a new field list and table description each time it is called. No state is kept
        /// between calls.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            // As a document-lines table it takes no find columns and no keys, unlike the header
            // and master-data tables.
            return new UDOTable(fields, "DORBEFEN_PLR1", TableDescription, BoUTBTableType.bott_DocumentLines)
            {
                RegisteredUDOName = "DORBEFEN_PLR1",
                RegisteredUDOCode = "DORBEFEN_PLR1",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_APLR1"
            };
        }

        /// <summary>
        /// Empty on purpose: required-item rows have no nested tables.
        /// </summary>
        protected override void SetChildTables() { }

        /// <summary>
        /// Fields are added in declaration order. Each field is a new UDOTableField, and all of
        /// them except the three quantities are given an explicit edit size.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField uDOField;

            uDOField = new UDOTableField();
            uDOField.SetName("DocType");
            uDOField.SetDescription("Document Type");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(20);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("BPCode");
            uDOField.SetDescription("Business Partner Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(15);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("ItemCode");
            uDOField.SetDescription("Item Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(50);
            fields.Add(uDOField);

            // PlannedQty, IssuedQty and PickedQty share the float type and the st_Quantity
            // subtype, so all three use the same quantity precision. Nothing here enforces any
            // relation between them.
            uDOField = new UDOTableField();
            uDOField.SetName("PlannedQty");
            uDOField.SetDescription("Planned Quantity");
            uDOField.SetType(BoFieldTypes.db_Float);
            uDOField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("IssuedQty");
            uDOField.SetDescription("Issued Quantity");
            uDOField.SetType(BoFieldTypes.db_Float);
            uDOField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("PickedQty");
            uDOField.SetDescription("Picked Quantity");
            uDOField.SetType(BoFieldTypes.db_Float);
            uDOField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("UoM");
            uDOField.SetDescription("Unit of Measure");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(20);
            fields.Add(uDOField);

            // Source and destination warehouse codes are limited to 8 characters each.
            uDOField = new UDOTableField();
            uDOField.SetName("SrcWhsCode");
            uDOField.SetDescription("Source Warehouse Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("DstWhsCode");
            uDOField.SetDescription("Destination Warehouse Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            // OcrCode through OcrCode5 are five parallel 8-character costing-code fields, one for
            // each distribution dimension.
            uDOField = new UDOTableField();
            uDOField.SetName("OcrCode");
            uDOField.SetDescription("Distribution Rule Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("OcrCode2");
            uDOField.SetDescription("Costing Code 2");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("OcrCode3");
            uDOField.SetDescription("Costing Code 3");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("OcrCode4");
            uDOField.SetDescription("Costing Code 4");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("OcrCode5");
            uDOField.SetDescription("Costing Code 5");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            // Here SetEditSize is called before SetType, the reverse of every other field in this
            // method.
            uDOField = new UDOTableField();
            uDOField.SetName("Project");
            uDOField.SetDescription("Project");
            uDOField.SetEditSize(8);
            uDOField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("AccCode");
            uDOField.SetDescription("Account Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(15);
            fields.Add(uDOField);

            // BaseType, BaseEntry and BaseLineNo point a row at a line of another document. The
            // type is stored as up to 20 characters, while entry and line number are numeric with
            // up to 10 digits.
            uDOField = new UDOTableField();
            uDOField.SetName("BaseType");
            uDOField.SetDescription("Base Type");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(20);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("BaseEntry");
            uDOField.SetDescription("Base Entry");
            uDOField.SetType(BoFieldTypes.db_Numeric);
            uDOField.SetEditSize(10);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("BaseLineNo");
            uDOField.SetDescription("Base Line No.");
            uDOField.SetType(BoFieldTypes.db_Numeric);
            uDOField.SetEditSize(10);
            fields.Add(uDOField);

            // BaseRef holds at most 3 characters and RefLine at most 5 digits, so both are
            // narrower than the base-document fields above.
            uDOField = new UDOTableField();
            uDOField.SetName("BaseRef");
            uDOField.SetDescription("Base Reference");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(3);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("RefLine");
            uDOField.SetDescription("Reference Line");
            uDOField.SetType(BoFieldTypes.db_Numeric);
            uDOField.SetEditSize(5);
            fields.Add(uDOField);

            return fields;
        }
    }
}
