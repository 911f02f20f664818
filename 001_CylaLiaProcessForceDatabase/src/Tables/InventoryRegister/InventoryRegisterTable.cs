/*
 * Defines the header table of an inventory register document: a status, a document date, and a
 * target document entry and type, with numbering series managed by SAP Business One.
 * CreateUDOTable builds it as a bott_Document UDO from the header fields, six find columns and an
 * empty index list. SetChildTables attaches InventoryRegisterLines so header and lines are
 * registered together. The find columns refer to header fields by their U_ aliases, so renaming a
 * field in GetHeaderFields means renaming its alias in GetFindColumns as well.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.InventoryRegister {
    [TableInstall]
    public partial class InventoryRegisterTable : UDOManager {
        public InventoryRegisterTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable() {
            // A document type with ManageSeries tYES means each record receives a DocNum from a
            // numbering series. Cancel, close, archive, year transfer and the default form are
            // off, while delete, find and change logging stay on.
            IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document, GetIndexes()) {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = UdoDescription,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                ManageSeries = BoYesNoEnum.tYES
            };
            return udoTable;
        }

        protected override void SetChildTables() {
            // nameof keeps the child table name in step with the InventoryRegisterLines class if
            // that class is renamed.
            ChildTablesClasses.AddRange(new[] {
                nameof(InventoryRegisterLines)
            });
        }

        private List<IUDOField> GetHeaderFields() {
            List<IUDOField> l = new List<IUDOField>();
            // Status is two characters wide, so any status code written here must be at most two
            // characters long.
            IUDOField f0 = new UDOTableField {
                Name = "Status",
                Description = "Status",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 2
            };
            l.Add(f0);

            IUDOField f1 = new UDOTableField {
                Name = "DocDate",
                Description = "Document date",
                Type = BoFieldTypes.db_Date
            };
            l.Add(f1);

            // The target entry and target type are db_Numeric with no EditSize, so both hold whole
            // numbers rather than text.
            IUDOField f2 = new UDOTableField {
                Name = "TrgDocEnt",
                Description = "Target Doc Entry",
                Type = BoFieldTypes.db_Numeric
            };
            l.Add(f2);

            IUDOField f3 = new UDOTableField {
                Name = "TrgDocTpe",
                Description = "Target Doc. Type",
                Type = BoFieldTypes.db_Numeric
            };
            l.Add(f3);

            return l;
        }

        private List<IUDOFindColumn> GetFindColumns() {
            List<IUDOFindColumn> l = new List<IUDOFindColumn>();
            // DocNum and Series are system columns of document tables and carry no U_ prefix. The
            // other four aliases are the header fields with U_ added; for example, Status becomes
            // U_Status.
            IUDOFindColumn f0 = new UDOFindColumn {
                ColumnAlias = "DocNum",
                ColumnDescription = "Document number",
            };
            l.Add(f0);

            IUDOFindColumn f1 = new UDOFindColumn {
                ColumnAlias = "Series",
                ColumnDescription = "Document Series",
            };
            l.Add(f1);

            IUDOFindColumn f2 = new UDOFindColumn {
                ColumnAlias = "U_Status",
                ColumnDescription = "Document status",
            };
            l.Add(f2);

            IUDOFindColumn f3 = new UDOFindColumn {
                ColumnAlias = "U_DocDate",
                ColumnDescription = "Document Date"
            };
            l.Add(f3);

            IUDOFindColumn f4 = new UDOFindColumn {
                ColumnAlias = "U_TrgDocEnt",
                ColumnDescription = "Target Doc Entry"
            };
            l.Add(f4);

            IUDOFindColumn f5 = new UDOFindColumn {
                ColumnAlias = "U_TrgDocTpe",
                ColumnDescription = "Target Doc. Type"
            };
            l.Add(f5);

            return l;
        }

        private List<IUDOTableKey> GetIndexes() {
            // Returns an empty list, so no extra index is created on the header table.
            return new List<IUDOTableKey>();
        }
    }
}
