/*
 * Defines a master-data user table with sixteen header fields. They hold resource, routing,
 * operation, item and entry codes, a checked flag, a quantity-typed value, an employee ID,
 * word-code and remark pairs, and a one-character direction. CreateUDOTable gathers the field list
 * and the empty find-column list and wraps them in a UDOTable with its registration flags. The
 * table has no child tables, so the whole object is this one header table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.InputOutputCheckListTable {
    [TableInstall]
    public partial class InputOutputCheckListTable : UDOManager {
        /// <summary>
        /// The connection goes straight to the base class; this constructor adds no state of its
        /// own.
        /// </summary>
        public InputOutputCheckListTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable() {
            // Both helper lists are rebuilt on every call, so any change to a field definition
            // shows up the next time the table description is produced.
            List<IUDOField> l = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> lstfc = CreateFindColumnsList();
            // bott_MasterData makes records keyed by Code rather than by a document number.
            // CanFind is tNO, which matches the empty find-column list, and CanArchive is tYES, so
            // ArchiveTableName is the table that archived rows are moved to.
            UDOTable udoTable = new UDOTable(l, lstfc, TableName, TableDescription, BoUTBTableType.bott_MasterData) {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AIOCH",
            };
            return udoTable;
        }

        private List<IUDOFindColumn> CreateFindColumnsList() {
            // Returns a new empty list on each call, so the table exposes no find columns.
            List<IUDOFindColumn> l = new List<IUDOFindColumn>();

            return l;
        }

        private List<IUDOField> CreateFieldsForHeaderTable() {
            // Fields are added in the order shown. Each Name is the alias without the U_ prefix
            // that SAP Business One puts on user fields, so queries see columns such as U_RscCode.
            List<IUDOField> l = new List<IUDOField>();

            IUDOField f = new UDOTableField {
                Name = "RscCode",
                Description = "Resource Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f);

            // db_Numeric with EditSize 11 stores whole numbers of up to eleven digits, so this and
            // the other numeric fields hold entry numbers or IDs but no fractions.
            IUDOField f1 = new UDOTableField {
                Name = "MorEntry",
                Description = "MOR DocEntry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            l.Add(f1);

            IUDOField f2 = new UDOTableField {
                Name = "RtgOprCode",
                Description = "RtgOprCode",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            l.Add(f2);

            IUDOField f3 = new UDOTableField {
                Name = "RtopRscCode",
                Description = "RtopRscCode",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            l.Add(f3);

            IUDOField f4 = new UDOTableField {
                Name = "RtgCode",
                Description = "RtgCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f4);

            IUDOField f5 = new UDOTableField {
                Name = "PrpCode",
                Description = "PrpCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f5);

            IUDOField f6 = new UDOTableField {
                Name = "OprCode",
                Description = "OprCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f6);

            // Checked is a one-character flag with default N, so a new row reads as N until
            // something writes another value.
            IUDOField f7 = new UDOTableField {
                Name = "Checked",
                Description = "Checked",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N"
            };
            l.Add(f7);

            // Value is the only float here. Its Quantity subtype makes it follow the company's
            // quantity decimals setting rather than a fixed precision.
            IUDOField f8 = new UDOTableField {
                Name = "Value",
                Description = "Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
                EditSize = 11
            };
            l.Add(f8);

            IUDOField f9 = new UDOTableField {
                Name = "EmplID",
                Description = "EmplID",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            l.Add(f9);

            IUDOField f10 = new UDOTableField {
                Name = "WordCode",
                Description = "WordCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                DefaultValue = ""
            };
            l.Add(f10);

            // Remarks is a memo field with no EditSize, so its text is not cut to a fixed length
            // the way the twenty-character code fields are.
            IUDOField f11 = new UDOTableField {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo,
            };
            l.Add(f11);

            // CurrentWordCode and CurrentRemarks repeat the types and sizes of WordCode and
            // Remarks; keep the two pairs matched when changing either one.
            IUDOField f12 = new UDOTableField {
                Name = "CurrentWordCode",
                Description = "CurrentWordCode",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                DefaultValue = ""
            };
            l.Add(f12);

            IUDOField f13 = new UDOTableField {
                Name = "CurrentRemarks",
                Description = "CurrentRemarks",
                Type = BoFieldTypes.db_Memo,
            };
            l.Add(f13);

            IUDOField f14 = new UDOTableField {
                Name = "ItemCode",
                Description = "Item Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f14);

            // Direction is one character wide, so it holds a single code letter and nothing
            // longer.
            IUDOField f15 = new UDOTableField {
                Name = "Direction",
                Description = "Direction",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            l.Add(f15);

            return l;
        }

        /// <summary>
        /// No child tables are added, so this UDO consists of the header table alone.
        /// </summary>
        protected override void SetChildTables() { }
    }
}
