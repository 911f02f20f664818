/*
 * Defines a resource calendar as a user-defined object: one master-data header plus three lines
 * tables for working hours per day, dated exceptions to those hours, and holidays. The header,
 * ResourceCalendarTable, carries a resource code that must be unique, and it names the three lines
 * classes in SetChildTables. Each lines class adds a ParentCode field and a unique composite index
 * that includes ParentCode. The header is marked with install level 1 and the lines tables with
 * level 2. Every class follows one pattern: CreateUDOTable calls private helpers for fields and
 * keys and sets object flags on the result.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.ResourceCalendar
{
    [TableInstall(1)]
    public partial class ResourceCalendarTable : UDOManager
    {
        /// <summary>
        /// Only passes the connection to the base class.
        /// </summary>
        public ResourceCalendarTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The permission entry takes its description from TableDescription, and the registered
        /// name comes from UdoDescription rather than TableName.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            #region " Permissions "

            List<DocumentAuthorizationInfo> permissionsTree = new List<DocumentAuthorizationInfo>();

            permissionsTree.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_RTGS", BoUPTOptions.bou_FullReadNone, 4, UdoCode));

            #endregion " Permissions "

            // Find is enabled and uses the two columns from GetFindColumns, while archive, cancel,
            // close, default form and year transfer are all off.
            var templateTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes())
            {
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
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, permissionsTree)
            };

            return templateTable;
        }

        /// <summary>
        /// These are the exact names of the three lines classes in this file; as plain strings, the
        /// compiler does not check them if a class is renamed.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[]
            {
                "WorkingHoursTable"
                ,"WorkingHoursExceptionsTable"
                ,"HolidaysTable"
            });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> headerTableFields = new List<IUDOField>();

            // ResourceCode, up to 20 characters, is the only user field the header declares, and
            // the unique index is built on it.
            IUDOField field = new UDOTableField();
            field.SetName("ResourceCode");
            field.SetDescription("Resource Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            headerTableFields.Add(field);

            return headerTableFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            // Find columns name the built-in Code column directly and name user fields with a U_
            // prefix, so the ResourceCode field is searched as U_ResourceCode.
            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            findColumns.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_ResourceCode");
            findColumn.SetColumnDescription("Resource Code");
            findColumns.Add(findColumn);

            return findColumns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();

            // Because the index is unique on ResourceCode, a second calendar for the same resource
            // code is rejected, so each resource has at most one calendar header.
            var key = new UDOTableKey("Index", TableName, new string[]
             {
                "ResourceCode"
             })
            {
                Unique = BoYesNoEnum.tYES
            };
            tableKeys.Add(key);

            return tableKeys;
        }
    }

    [TableInstall(2)]
    public partial class HolidaysTable : UDOManager
    {
        public HolidaysTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This overload takes no find-column list, and the description is a fixed short text
            // rather than TableDescription; logging is the only flag set here.
            var templateTable = new UDOTable(GetChildFields(), TableName, "Rsc. Cal.: Holidays", BoUTBTableType.bott_MasterDataLines, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };

            return templateTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// ParentCode, 8 characters, ties each holiday row to its calendar header and is part of
        /// the unique index below.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> tableFileds = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("Date");
            field.SetDescription("Date");
            field.SetType(BoFieldTypes.db_Date);
            // st_None keeps this a plain date, unlike the time-subtype fields in the other lines
            // tables.
            field.SetSubType(BoFldSubTypes.st_None);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("ParentCode");
            field.SetDescription("Parent Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            tableFileds.Add(field);

            return tableFileds;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();

            // The index is unique on Date plus ParentCode, so a calendar can list a date only
            // once: two rows for the same date under parent A collide, while that date under
            // parents A and B is accepted.
            var key = new UDOTableKey("Index", TableName, new string[]
             {
                "Date",
                "ParentCode"
             })
            {
                Unique = BoYesNoEnum.tYES
            };
            tableKeys.Add(key);

            return tableKeys;
        }
    }

    [TableInstall(2)]
    public partial class WorkingHoursExceptionsTable : UDOManager
    {
        public WorkingHoursExceptionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Built the same way as the holidays table; only the fixed description, the fields and
            // the index differ.
            var templateTable = new UDOTable(GetChildFields(), TableName, "Rsc. Cal.: Work. Hours Ex.", BoUTBTableType.bott_MasterDataLines, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };

            return templateTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Date picks the day, and FromTime and ToTime, both time-subtype fields, give the period
        /// on that day that the row covers.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> tableFileds = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("Date");
            field.SetDescription("Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_None);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("FromTime");
            field.SetDescription("From Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("ToTime");
            field.SetDescription("To Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("ParentCode");
            field.SetDescription("Parent Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            tableFileds.Add(field);

            return tableFileds;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();

            // All four columns form the key, so one date may hold several exception periods as
            // long as their from/to pair differs: 08:00–12:00 and 13:00–17:00 on the same date and
            // parent are both accepted, and a second 08:00–12:00 row is rejected; overlapping but
            // different periods are not blocked by this index.
            var key = new UDOTableKey("Index", TableName, new string[]
             {
                "Date"
                ,"FromTime"
                ,"ToTime"
                ,"ParentCode"
             })
            {
                Unique = BoYesNoEnum.tYES
            };
            tableKeys.Add(key);

            return tableKeys;
        }
    }

    [TableInstall(2)]
    public partial class WorkingHoursTable : UDOManager
    {
        public WorkingHoursTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var templateTable = new UDOTable(GetChildFields(), TableName, "Rsc. Cal.: Work. Hours", BoUTBTableType.bott_MasterDataLines, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };

            return templateTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Day is a 3-character text rather than a date, so these rows are keyed by a short day
        /// value instead of a specific calendar date.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> tableFileds = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("Day");
            field.SetDescription("Day");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("FromTime");
            field.SetDescription("From Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("ToTime");
            field.SetDescription("To Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            tableFileds.Add(field);

            field = new UDOTableField();
            field.SetName("ParentCode");
            field.SetDescription("Parent Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            tableFileds.Add(field);

            return tableFileds;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();

            // Same shape as the exceptions index with Day in place of Date, so several periods per
            // day and parent are allowed if their from/to times differ.
            var key = new UDOTableKey("Index", TableName, new string[]
             {
                "Day"
                ,"FromTime"
                ,"ToTime"
                ,"ParentCode"
             })
            {
                Unique = BoYesNoEnum.tYES
            };
            tableKeys.Add(key);

            return tableKeys;
        }
    }
}
