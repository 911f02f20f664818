/*
 * Describes a SAP Business One document-lines user table for operation and document links and
 * registers it under the object's code. CreateUDOTable follows the same steps as ChecklistTable:
 * it builds the field list, wraps it with an empty key list in a bott_DocumentLines UDOTable, then
 * sets the registration and capability flags. Most fields come in groups of a numeric entry, a
 * text type and a numeric line, for operation, base, adjustment and pick references. Item code,
 * type and line, quantity, warehouse, two transaction ids, a residual quantity and a time entry
 * complete each row.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(TableInstallOrder.AfterAMTR)]
    public partial class DocumentsTable : UDOManager
    {
        /// <summary>
        /// Holds no state of its own; the connection is handed unchanged to UDOManager.
        /// </summary>
        public DocumentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Fields come first because UDOTable takes them in its constructor; registration and flags
        /// are set afterwards on the object returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // bott_DocumentLines ties each row to a header document, so these rows cannot exist on
            // their own.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;

            // Same flags as ChecklistTable: logging and deletion on, every other capability off.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archive rows go to DORBEFEN_AMTR7; each line table needs its own archive name.
            table.ArchiveTableName = "DORBEFEN_AMTR7";

            return table;
        }
        /// <summary>
        /// Empty override, so no child tables are set for this table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a fresh list on each call; fields are added in the order they reach UDOTable.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // The operation reference uses numeric entry and line fields with edit size 10 and a
            // 20-character type field, the same shape as the base, adjust and pick groups below.
            IUDOField OperEntry = new UDOTableField()
            {
                Name = "OperEntry",
                Description = "Operation Entry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(OperEntry);

            // Unlike its neighbours, no EditSize is set, so UDOTableField decides the numeric
            // width.
            IUDOField OperDocNum = new UDOTableField()
            {
                Name = "OperDocNum",
                Description = "operationDocNum",
                Type = BoFieldTypes.db_Numeric
            };
            fields.Add(OperDocNum);

            // DocSeries is stored as text of up to 8 characters, not as a number.
            IUDOField DocSeries = new UDOTableField()
            {
                Name = "DocSeries",
                Description = "documentSeries",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 8
            };
            fields.Add(DocSeries);

            IUDOField OperType = new UDOTableField()
            {
                Name = "OperType",
                Description = "Operation Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            fields.Add(OperType);

            IUDOField OperLine = new UDOTableField()
            {
                Name = "OperLine",
                Description = "Operation Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(OperLine);

            // Base reference group: entry and line are numeric with size 10, and the type is text
            // up to 20 characters.
            IUDOField BaseEntry = new UDOTableField()
            {
                Name = "BaseEntry",
                Description = "Base Entry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(BaseEntry);

            IUDOField BaseType = new UDOTableField()
            {
                Name = "BaseType",
                Description = "Base Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            fields.Add(BaseType);

            IUDOField BaseLine = new UDOTableField()
            {
                Name = "BaseLine",
                Description = "Base Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(BaseLine);

            // Item code allows up to 50 characters, while ItemType allows only 3.
            IUDOField ItemCode = new UDOTableField()
            {
                Name = "ItemCode",
                Description = "Item Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            fields.Add(ItemCode);

            IUDOField ItemType = new UDOTableField()
            {
                Name = "ItemType",
                Description = "Item Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 3
            };
            fields.Add(ItemType);

            IUDOField ItemLine = new UDOTableField()
            {
                Name = "ItemLine",
                Description = "Item Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(ItemLine);

            // Float with the quantity subtype, so SAP Business One applies its quantity decimal
            // setting.
            IUDOField Quantity = new UDOTableField()
            {
                Name = "Quantity",
                Description = "Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(Quantity);

            // Warehouse code, text up to 8 characters.
            IUDOField WhsCode = new UDOTableField()
            {
                Name = "WhsCode",
                Description = "Warehouse",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 8
            };
            fields.Add(WhsCode);

            // The adjustment group mirrors the base group field for field, with the same types and
            // sizes.
            IUDOField AdjustEntry = new UDOTableField()
            {
                Name = "AdjustEntry",
                Description = "Base Entry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(AdjustEntry);

            IUDOField AdjustType = new UDOTableField()
            {
                Name = "AdjustType",
                Description = "Base Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            fields.Add(AdjustType);

            IUDOField AdjustLine = new UDOTableField()
            {
                Name = "AdjustLine",
                Description = "Base Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(AdjustLine);

            // Two numeric transaction ids of size 10, one for a reversal and one for a settlement.
            IUDOField revTransId = new UDOTableField()
            {
                Name = "revTransId",
                Description = "Reversal TransId",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(revTransId);

            IUDOField SetlTransId = new UDOTableField()
            {
                Name = "SetlTransId",
                Description = "Settlement TransId",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(SetlTransId);

            // The pick group has the same entry, line and type shape as the base group.
            IUDOField PickEntry = new UDOTableField()
            {
                Name = "PickEntry",
                Description = "Pick Entry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(PickEntry);

            IUDOField PickLine = new UDOTableField()
            {
                Name = "PickLine",
                Description = "Pick Line",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 10
            };
            fields.Add(PickLine);

            IUDOField PickType = new UDOTableField()
            {
                Name = "PickType",
                Description = "Base Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            fields.Add(PickType);

            // Float with the quantity subtype like Quantity, but it also sets EditSize 11.
            IUDOField ResidualQty = new UDOTableField()
            {
                Name = "ResidualQty",
                Description = "Residula Quantity",
                Type = BoFieldTypes.db_Float,
                EditSize = 11,
                SubType = BoFldSubTypes.st_Quantity
            };
            fields.Add(ResidualQty);

            // Numeric entry of up to 11 digits.
            IUDOField TimeEntry = new UDOTableField()
            {
                Name = "TimeEntry",
                Description = "Time Recording",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            fields.Add(TimeEntry);

            // The list holds 23 fields in the order added above.
            return fields;
        }

        /// <summary>
        /// Returns an empty list, so UDOTable receives no extra keys for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
