/*
 * Defines the schema of a document-lines user table that holds manufacturing-order item rows, for
 * installation through the UDOManager base class. CreateUDOTable calls CreateFields to build the
 * column list. It wraps that list in a UDOTable of type bott_DocumentLines, registered under the
 * row-table name and code constants, and switches on archiving into a separately named archive
 * table. CreateFields builds a fresh list on each call, with one UDOTableField per column in a
 * fixed order. SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall]
    public partial class ManufacturingOrderItemsTable : UDOManager
    {
        /// <summary>
        /// The connection goes straight to the UDOManager base. The class keeps no state of its
        /// own, so the whole table definition comes from the overrides below.
        /// </summary>
        public ManufacturingOrderItemsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Overrides the UDOManager hook that supplies the table definition, assembled here from
        /// the field list and the row-table constants.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The fields are built first because the UDOTable constructor takes the complete list.
            // Adding a column means extending CreateFields, not this method.
            var fields = CreateFields();
            // bott_DocumentLines makes this a lines table, whose rows belong under a parent
            // document object rather than standing alone. The registered UDO name reuses the
            // table-name constant. The archive table is named by a literal here, so changing the
            // name constant does not change the archive table name.
            var table = new UDOTable(fields, ROW_TABLE_MOR_ITEMS_NAME, ROW_TABLE_MOR_ITEMS_DESCRIPTION, BoUTBTableType.bott_DocumentLines) {
                RegisteredUDOName = ROW_TABLE_MOR_ITEMS_NAME,
                RegisteredUDOCode = ROW_TABLE_MOR_ITEMS_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_AMOR3"
            };

            return table;
        }

        /// <summary>
        /// Builds a new list on every call, with columns in the order they are added below. One
        /// local variable is reused for every field, so each object must be added before the
        /// variable is reassigned, or that column is silently dropped.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>();

            // Sequence is a numeric column with edit size 10, the same shape used later for
            // BaseLine and BaseWIPLineNum.
            var field = new UDOTableField()
            {
                Name = "Sequence",
                Description = "Sequence",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "ItemCode",
                Description = "ItemCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Description",
                Description = "Description",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 200
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Revision",
                Description = "Revision",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            fields.Add(field);

            // Factor, Quantity, Result and BatchResult are all floats with the quantity subtype,
            // so they hold decimal amounts. Result and BatchResult get an edit size of 30, against
            // 20 for Factor and Quantity.
            field = new UDOTableField()
            {
                Name = "Factor",
                Description = "Factor",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 20
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "FactorDescription",
                Description = "FactorDescription",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Quantity",
                Description = "Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 20
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Result",
                Description = "Result",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 30
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "BatchResult",
                Description = "Batch Result",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 30
            };
            fields.Add(field);

            // Formula is stored as memo text, not as a float, so its content is kept as a string.
            // Remarks further down is also memo but sets no edit size.
            field = new UDOTableField()
            {
                Name = "Formula",
                Description = "Formula",
                Type = BoFieldTypes.db_Memo,
                EditSize = 150
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "InventoryUoM",
                Description = "Unit of measure",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Type",
                Description = "Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 30
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "IssueType",
                Description = "Issue Type",
                EditSize = 15
            };
            fields.Add(field);

            // ScrapPercentage uses the percentage subtype rather than quantity, with edit size 11.
            field = new UDOTableField()
            {
                Name = "ScrapPercentage",
                Description = "ScrapPercentage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Percentage,
                EditSize = 11
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo
            };
            fields.Add(field);

            // BaseQty, PlannedQty and ActualQty share one shape: float, quantity subtype, edit
            // size 11. ResidualQty below matches it.
            field = new UDOTableField()
            {
                Name = "BaseQty",
                Description = "Base Qty",
                EditSize = 11,
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "PlannedQty",
                Description = "Planned Qty",
                EditSize = 11,
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "ActualQty",
                Description = "Actual Qty",
                EditSize = 11,
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(field);
            // WhsCode is limited to eight characters, the same width as the distribution-rule and
            // costing-code columns below.
            field = new UDOTableField()
            {
                Name = "WhsCode",
                Description = "Warehouse",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 8
            };
            fields.Add(field);

            // Editable is a text flag with default Y, so rows get Y unless a value is written. Its
            // edit size of 5 is wider than the one-character flags further down.
            field = new UDOTableField()
            {
                Name = "Editable",
                Description = "Description",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "Y",
                EditSize = 5
            };
            fields.Add(field);

            // BaseLine is numeric with edit size 10, matching Sequence.
            field = new UDOTableField
            {
                Name = "BaseLine",
                Description = "Base Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(field);

            // OcrCode through OcrCode5 are five alphanumeric columns of eight characters each.
            // Only the first carries the description Distribution Rule; the others are numbered
            // costing codes.
            field = new UDOTableField()
            {
                Name = "OcrCode",
                Description = "Distribution Rule",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 8
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "OcrCode2",
                Description = "Costing Code 2",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "OcrCode3",
                Description = "Costing Code 3",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "OcrCode4",
                Description = "Costing Code 4",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "OcrCode5",
                Description = "Costing Code 5",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Project",
                Description = "Project",
                EditSize = 20,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            // AcptLowerQty and Locked are one-character flags defaulting to N, so a row that never
            // sets them reads N rather than empty.
            field = new UDOTableField()
            {
                Name = "AcptLowerQty",
                Description = "Accept Lower Qty",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N"
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "ResidualQty",
                Description = "Residula Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 11
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Locked",
                Description = "Locked",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N"
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Origin",
                Description = "Origin",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 10
            };
            fields.Add(field);

            // ItemCost, FixedCost, VariableCost, ItemResources and CostTotal, like ActCost further
            // down, are floats with the price subtype and set no edit size.
            field = new UDOTableField()
            {
                Name = "ItemCost",
                Description = "Item Cost",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "FixedCost",
                Description = "FixedCost",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "VariableCost",
                Description = "VariableCost",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "ItemResources",
                Description = "Item Resources",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "CostTotal",
                Description = "Cost Total",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            // BOMBaseCode is alphanumeric and limited to eight characters.
            field = new UDOTableField()
            {
                Name = "BOMBaseCode",
                Description = "Bill of Materials Code",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            // SubRecepitItem is another one-character flag defaulting to N. Code that reads the
            // column must use the name exactly as spelled here.
            field = new UDOTableField()
            {
                Name = "SubRecepitItem",
                Description = "Subcontract Item",
                EditSize = 1,
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N"
            };
            fields.Add(field);
            // Yield uses the percentage subtype with default 100, so a new row starts at full
            // yield. Like the other defaults, it is passed as a string.
            field = new UDOTableField
            {
                Name = "Yield",
                Description = "Yield Percentage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Percentage,
                EditSize = 11,
                DefaultValue = "100"
            };
            fields.Add(field);
            // StartDate and EndDate are date columns and set no edit size.
            field = new UDOTableField
            {
                Name = "StartDate",
                Description = "Start Date",
                Type = BoFieldTypes.db_Date
            };
            fields.Add(field);

            field = new UDOTableField
            {
                Name = "EndDate",
                Description = "End Date",
                Type = BoFieldTypes.db_Date
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "ActCost",
                Description = "Actual Cost Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price
            };
            fields.Add(field);

            field = new UDOTableField
            {
                Name = "BinCode",
                Description = "BinCode",
                EditSize = 100,
                Type = BoFieldTypes.db_Alpha
            };
            fields.Add(field);

            // BaseWIPLineNum is numeric with edit size 10, like BaseLine and Sequence.
            field = new UDOTableField()
            {
                Name = "BaseWIPLineNum",
                Description = "Base Phantom Line Num",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(field);
            // Nothing here checks for duplicate names, so a field added twice goes to the UDOTable
            // as it stands.
            return fields;
        }

        /// <summary>
        /// Left empty, so this lines table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
