/*
 * Defines a master-data user table that holds one start time and one end time for each weekday
 * from Monday to Friday, and registers it as a user-defined object. CreateUDOTable calls the
 * private helpers for the field list, the empty find-column list and the empty key list. It wraps
 * them in a UDOTable together with the object flags and a permission tree of one entry. This class
 * declares no child tables, so the header stands alone.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.ResourceCalendar
{
    [TableInstall(1)]
    public partial class ResourceCalendarStandardHoursTable : UDOManager
    {
        /// <summary>
        /// Only passes the connection to the UDOManager base; the class keeps no state of its own.
        /// </summary>
        public ResourceCalendarStandardHoursTable(IUIDIConnection connection) : base(connection)
        { }

        /// <summary>
        /// Builds the whole template in one call, and each helper runs once while the UDOTable
        /// constructor arguments are evaluated, so every call gets new lists.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            #region " Permissions "

            List<DocumentAuthorizationInfo> permissionsTree = new List<DocumentAuthorizationInfo>();

            // This is the only permission entry, keyed by TableName and UdoCode; its description
            // is a fixed text rather than TableDescription.
            permissionsTree.Add(new DocumentAuthorizationInfo(TableName, "Resource Calendar Standard Hours", "DORBEFEN_RTGS", BoUPTOptions.bou_FullReadNone, 4, UdoCode));

            #endregion " Permissions "

            // Deleting and logging are the only actions switched on, and finding is off, which
            // matches the empty list from GetFindColumns.
            var templateTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, permissionsTree)
            };

            return templateTable;
        }

        /// <summary>
        /// Left empty because this header has no lines tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns ten fields, a start and an end for each weekday; Saturday and Sunday have no
        /// columns, so hours for those days cannot be stored in this table.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> headerTableFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("MondayStart");
            field.SetDescription("Monday Start Time");
            // Pairing db_Date with the st_Time subtype makes the column a time-of-day value rather
            // than a calendar date; every field in this list uses that pair.
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("MondayEnd");
            field.SetDescription("Monday End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("TuesdayStart");
            field.SetDescription("Tuesday Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("TuesdayEnd");
            field.SetDescription("Tuesday End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("WednesdayStart");
            field.SetDescription("Wednesday Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("WednesdayEnd");
            field.SetDescription("Wednesday End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("ThursdayStart");
            field.SetDescription("Thursday Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("ThursdayEnd");
            field.SetDescription("Thursday End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("FridayStart");
            field.SetDescription("Friday Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            field = new UDOTableField();
            field.SetName("FridayEnd");
            field.SetDescription("Friday End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            headerTableFields.Add(field);

            return headerTableFields;
        }

        /// <summary>
        /// Returns an empty list, consistent with CanFind being off in CreateUDOTable.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            return new List<IUDOFindColumn>();
        }

        /// <summary>
        /// No key is declared here, so this table does not stop two records from holding identical
        /// hours.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> tableKeys = new List<IUDOTableKey>();

            return tableKeys;
        }
    }
}
