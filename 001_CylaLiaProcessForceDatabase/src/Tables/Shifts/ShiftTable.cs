/*
 * Defines the shift master-data table: each row has a shift code, a name and free-text remarks.
 * CreateUDOTable joins the header fields, four find columns and a unique key on ShfCode into a
 * bott_MasterData UDOTable. The table is named TableName and registered under ObjectCode, with
 * logging, find, archive into DORBEFEN_ASHF, delete and close enabled. The class has no child
 * tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Shifts
{
    [TableInstall]
    public partial class ShiftTable : UDOManager
    {
        public ShiftTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            var columns = CreateFindColumnsCollection();
            // Unlike the plate-reference tables, this table takes its name and code from TableName
            // and ObjectCode rather than literals, and it is the only one here that passes a key
            // collection. CanCreateDefaultForm and CanYearTransfer are off.
            return new UDOTable(fields, columns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_ASHF"
            };
        }

        /// <summary>
        /// Empty because shifts are a single flat master-data table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
            var uDOField = new UDOTableField();

            uDOField.SetName("ShfCode");
            uDOField.SetDescription("Shift Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(20);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("ShfName");
            uDOField.SetDescription("Shift Name");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(100);
            fields.Add(uDOField);

            // Remarks is a memo field, so no edit size is set.
            uDOField = new UDOTableField();
            uDOField.SetName("ShfRemarks");
            uDOField.SetDescription("Remarks");
            uDOField.SetType(BoFieldTypes.db_Memo);
            fields.Add(uDOField);

            return fields;
        }

        /// <summary>
        /// Code is the built-in master-data key, while the other three aliases are the U_-prefixed
        /// header fields. The find view therefore covers both the system code and the ShfCode
        /// business code.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var columns = new List<IUDOFindColumn>();

            var uDOFindColumns = new UDOFindColumn();
            uDOFindColumns.SetColumnAlias("Code");
            uDOFindColumns.SetColumnDescription("Code");
            columns.Add(uDOFindColumns);

            uDOFindColumns = new UDOFindColumn();
            uDOFindColumns.SetColumnAlias("U_ShfCode");
            uDOFindColumns.SetColumnDescription("Shift Code");
            columns.Add(uDOFindColumns);

            uDOFindColumns = new UDOFindColumn();
            uDOFindColumns.SetColumnAlias("U_ShfName");
            uDOFindColumns.SetColumnDescription("Shift Name");
            columns.Add(uDOFindColumns);

            uDOFindColumns = new UDOFindColumn();
            uDOFindColumns.SetColumnAlias("U_ShfRemarks");
            uDOFindColumns.SetColumnDescription("Remarks");
            columns.Add(uDOFindColumns);

            return columns;
        }

        /// <summary>
        /// Declares one unique key called Index on the table named TableName, covering only
        /// ShfCode. Once it is installed, two shifts cannot share a shift code even if their Code
        /// values differ.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();
            var key = new UDOTableKey("Index", TableName, new[] {"ShfCode"});
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);
            return keys;
        }
    }
}
