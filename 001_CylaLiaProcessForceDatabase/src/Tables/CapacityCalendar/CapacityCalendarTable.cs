/*
 * Defines a capacity calendar as a master-data user-defined object with a code, a name and
 * remarks, a unique index on the code and two lines tables named in SetChildTables. CreateUDOTable
 * gathers its inputs from three private helpers, then sets the object flags by assigning
 * properties one by one. Unlike the resource calendar classes, it registers ObjectCode as the
 * code, enables archiving and closing, gives a fixed archive table name and sets no
 * authorizations.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.CapacityCalendar
{
    [TableInstall(1)]
    public partial class CapacityCalendarTable : UDOManager
    {
        public CapacityCalendarTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> udoFields = CreateFieldsForHeaderTable();

            var result = new UDOTable(udoFields, CreateFindColumnsCollection(), TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());

            // The registered name is TableName, and the code comes from ObjectCode rather than
            // UdoCode.
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tYES;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanClose = BoYesNoEnum.tYES;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanYearTransfer = BoYesNoEnum.tNO;
            // Archiving is switched on above, and the archive table is a fixed name here rather
            // than the ArchiveTableName member used elsewhere.
            result.ArchiveTableName = "DORBEFEN_ACAL";
            return result;
        }

        /// <summary>
        /// These are plain strings naming the two lines classes, so the compiler does not check
        /// them.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[]
            {
                "CapacityCalendarResourcesTable",
                "CapacityCalendarPeriodsTable"
            });
        }

        /// <summary>
        /// CalCode (20 characters) and CalName (100 characters) are text fields, while CalRemarks
        /// is a memo with no edit size set.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> udoFields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();

            udoField.SetName("CalCode");
            udoField.SetDescription("Capacity Calendar Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("CalName");
            udoField.SetDescription("Capacity Calendar Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(100);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("CalRemarks");
            udoField.SetDescription("Capacity Calendar Remarks");
            udoField.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(udoField);

            return udoFields;
        }

        /// <summary>
        /// Every header field is searchable: the built-in Code column plus each user field under
        /// its U_-prefixed alias, four columns in all.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> udoFindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("Code");
            udoFindColumn.SetColumnDescription("Code");
            udoFindColumns.Add(udoFindColumn);

            udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("U_CalCode");
            udoFindColumn.SetColumnDescription("Capacity Calendar Code");
            udoFindColumns.Add(udoFindColumn);

            udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("U_CalName");
            udoFindColumn.SetColumnDescription("Capacity Calendar Name");
            udoFindColumns.Add(udoFindColumn);

            udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("U_CalRemarks");
            udoFindColumn.SetColumnDescription("Capacity Calendar Remarks");
            udoFindColumns.Add(udoFindColumn);

            return udoFindColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> tableKeysCollection = new List<IUDOTableKey>();

            // The index is unique on CalCode, so two capacity calendars cannot share the same
            // calendar code.
            var key = new UDOTableKey("Index", TableName, new string[]
           {
                "CalCode"
           })
            {
                Unique = BoYesNoEnum.tYES
            };
            tableKeysCollection.Add(key);

            return tableKeysCollection;
        }
    }
}
