/*
 * Declares the line table that holds class and category codes under each finding record.
 * CreateUDOTable puts two 100-character alpha fields and an empty key list into a
 * master-data-lines UDOTable, registers it under its own name and object code, and sets which
 * object services are on. FindingsTable names this class in its SetChildTables, which is how these
 * rows become its children.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Findings
{
    [TableInstall(2)]
    public partial class ClassesTable : UDOManager
    {
        public ClassesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The field and key lists are built first because the UDOTable constructor takes them.
            // This overload passes no find columns, which matches CanFind being off below.
            var rCol1 = CreateFieldsForTable();
            var tableKeys = CreateKeysCollection();
            var udoTable = new UDOTable(rCol1, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, tableKeys);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            // Unlike the sibling tables, the archive name is given here as a literal string rather
            // than taken from the ArchiveTableName property.
            udoTable.ArchiveTableName = "DORBEFEN_AIFN1";
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }
        private List<IUDOField> CreateFieldsForTable()
        {
            var columns = new List<IUDOField>();
            UDOTableField uDOTableField;
            uDOTableField = new UDOTableField();
            uDOTableField.SetName("ClassCode");
            uDOTableField.SetDescription("Class Code");
            uDOTableField.SetType(BoFieldTypes.db_Alpha);
            uDOTableField.SetEditSize(100);
            columns.Add(uDOTableField);
            uDOTableField = new UDOTableField();
            uDOTableField.SetName("CategoryCode");
            uDOTableField.SetDescription("Category Code");
            uDOTableField.SetType(BoFieldTypes.db_Alpha);
            uDOTableField.SetEditSize(100);
            columns.Add(uDOTableField);
            return columns;
        }
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
