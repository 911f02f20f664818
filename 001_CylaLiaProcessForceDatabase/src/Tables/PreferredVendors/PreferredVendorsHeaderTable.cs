/*
 * Builds the header definition of the preferred-vendor master data object: a single ItemCode field
 * with a unique index, so each item has at most one header. Its lines live in the child table
 * registered in SetChildTables. Unlike the child, it takes its table name, UDO code and archive
 * name from base-class properties. It turns find, delete and logging on, and turns archive,
 * cancel, close, default form and year transfer off.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PreferredVendors
{
    [TableInstall]
    public partial class PreferredVendorsHeaderTable : UDOManager
    {
        public PreferredVendorsHeaderTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var udoTable = new UDOTable(GetFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes());
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            return udoTable;
        }

        private List<IUDOField> GetFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            UDOTableField field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("ItemCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            return fields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var findColumns = new List<IUDOFindColumn>();
            var findColumn = new UDOFindColumn();
            // Find columns refer to the database column, so the ItemCode field from GetFields is
            // given here with the U_ prefix that SAP Business One adds to user fields.
            findColumn.SetColumnAlias("U_ItemCode");
            findColumn.SetColumnDescription("Item Code");
            findColumns.Add(findColumn);
            return findColumns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // Indexing only ItemCode, and marking it unique, is what limits each item to one
            // header.
            var index = new UDOTableKey("Index", TableName, new[]
            {
                "ItemCode"
            });
            index.Unique = BoYesNoEnum.tYES;
            indexes.Add(index);
            return indexes;
        }

        protected override void SetChildTables()
        {
            // The child is registered by its class name as a string, matching
            // PreferredVendorsChildTable. Renaming that class means updating this entry.
            ChildTablesClasses.AddRange(new[]
            {
                "PreferredVendorsChildTable"
            });
        }
    }
}
