/*
 * Defines the document-lines table whose rows each hold an item code, a batch, a quantity, a
 * license plate code and a warehouse code. InventoryRegisterTable lists this class as its child.
 * CreateUDOTable uses the UDOTable constructor that takes fields and indexes but no find columns,
 * and the class registers no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.InventoryRegister {
    [TableInstall]
    public partial class InventoryRegisterLines : UDOManager {
        public InventoryRegisterLines(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable() {
            // bott_DocumentLines makes each row belong to a parent document row. Registration uses
            // UdoCode and UdoDescription rather than TableName and ObjectCode.
            IUDOTable udoTable = new UDOTable(GetChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines, GetIndexes()) {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = UdoDescription,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };
            return udoTable;
        }

        protected override void SetChildTables() { }

        private List<IUDOField> GetChildFields() {
            List<IUDOField> l = new List<IUDOField>();
            // ItemCode allows 50 characters and Batch 36, while LplCode and WhsCode each take 20.
            IUDOField f0 = new UDOTableField {
                Name = "ItemCode",
                Description = "ItemCode",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 50
            };
            l.Add(f0);

            IUDOField f1 = new UDOTableField {
                Name = "Batch",
                Description = "Item batch",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 36
            };
            l.Add(f1);

            // Quantity has the Quantity subtype and no EditSize, so its precision follows the
            // company's quantity decimals setting.
            IUDOField f2 = new UDOTableField {
                Name = "Quantity",
                Description = "Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
            };
            l.Add(f2);

            IUDOField f3 = new UDOTableField {
                Name = "LplCode",
                Description = "License Plate Code",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 20
            };
            l.Add(f3);

            IUDOField f4 = new UDOTableField {
                Name = "WhsCode",
                Description = "Warehouse Code",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 20
            };
            l.Add(f4);

            return l;
        }

        private List<IUDOTableKey> GetIndexes() {
            // Returns an empty list, so no extra index is created on the lines table.
            return new List<IUDOTableKey>();
        }
    }
}
