/*
 * Defines the document-lines user table for manufacturing-order phantom rows, installed through
 * UDOManager. CreateUDOTable wraps the list from CreateFields in a bott_DocumentLines UDOTable
 * registered under the phantom row-table constants, with archiving to its own literally named
 * archive table. The columns repeat the leading item-row layout: sequence, item, revision, factor,
 * quantities, formula, unit and type. There are no warehouse, costing, cost or date columns, and
 * SetChildTables attaches nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall]
    public partial class ManufacturingOrderPhantomsTable : UDOManager
    {
        /// <summary>
        /// The connection is passed straight to the base; the class holds no state of its own.
        /// </summary>
        public ManufacturingOrderPhantomsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();

            // Uses the same table type and archiving setup as the items table, but with the
            // phantom name, code and archive table, so phantom rows are archived apart from item
            // rows.
            var table = new UDOTable(fields, ROW_TABLE_MOR_PHANTOMS_NAME, ROW_TABLE_MOR_PHANTOMS_DESCRIPTION, BoUTBTableType.bott_DocumentLines) {
                RegisteredUDOName = ROW_TABLE_MOR_PHANTOMS_NAME,
                RegisteredUDOCode = ROW_TABLE_MOR_PHANTOMS_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_AMOR2"
            };

            return table;
        }

        /// <summary>
        /// Returns a new list on each call, with columns in insertion order. The single reused
        /// variable means each field must be added before it is reassigned.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>();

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
                Description = "Item Code",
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

            // Factor and Quantity are floats with the quantity subtype and edit size 20, matching
            // the item-row columns of the same names.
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

            // ActualQty comes directly after Quantity here, earlier than in the items table. It
            // keeps the float quantity subtype and edit size 11.
            field = new UDOTableField()
            {
                Name = "ActualQty",
                Description = "Actual Qty",
                EditSize = 11,
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(field);

            // Result and BatchResult have edit size 30, wider than Factor and Quantity.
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

            // Formula is memo text, so whatever it holds is stored as a string.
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

            // Type allows only 15 characters here, against 30 in the items table. A value of 16 to
            // 30 characters that fits an item row does not fit a phantom row.
            field = new UDOTableField()
            {
                Name = "Type",
                Description = "Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 15
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "IssueType",
                Description = "Issue Type",
                EditSize = 15
            };
            fields.Add(field);

            field = new UDOTableField()
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo
            };
            fields.Add(field);

            // Editable defaults to Y, so a row gets Y unless a value is written.
            field = new UDOTableField()
            {
                Name = "Editable",
                Description = "Description",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 5,
                DefaultValue = "Y"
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

            // Origin is 7 characters wide here, but 10 in the items table.
            field = new UDOTableField()
            {
                Name = "Origin",
                Description = "Origin",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 7
            };
            fields.Add(field);
            return fields;
        }

        /// <summary>
        /// Left empty, so phantom rows declare no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
