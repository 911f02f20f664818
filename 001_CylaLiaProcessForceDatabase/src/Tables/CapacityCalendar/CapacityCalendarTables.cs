/*
 * Defines two line-level user tables for capacity calendars. One holds numbered time periods with
 * an availability percentage. The other links a calendar code to resource codes. Each class's
 * CreateUDOTable first builds its field list and its single unique key, then passes both to a
 * UDOTable of type bott_MasterDataLines and sets the registration and capability flags on it. Both
 * tables start with a 20-character CalCode field and put it first in their unique key, so rows in
 * either table are grouped by that calendar code.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.CapacityCalendar
{
    [TableInstall(2)]
    public partial class CapacityCalendarPeriodsTable : UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager; the table layout is built later, in the
        /// overrides below.
        /// </summary>
        public CapacityCalendarPeriodsTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFieldsForTable();
            // The key list is built here and passed into the constructor, so it has to exist
            // before the UDOTable does; this overload takes no find-column list.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, this.CreateKeysCollection());
            // The registered UDO name reuses TableName, so the object and its table carry the same
            // name, and ObjectCode becomes the object's code.
            udoTable.RegisteredUDOName = this.TableName;
            udoTable.RegisteredUDOCode = this.ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is off, which fits the absence of find columns in this constructor overload.
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Uses a fixed archive table name instead of the base class property the header tables
            // use; CapacityCalendarResourcesTable uses "DORBEFEN_ACAL1".
            udoTable.ArchiveTableName = "DORBEFEN_ACAL2";
            return udoTable;
        }

        /// <summary>
        /// Left empty: this lines table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds seven columns in a fixed order. Dates and times are stored as separate db_Date
        /// fields, and the time halves carry the st_Time subtype. A period's start therefore needs
        /// both StartDate and StartTime to be read, and the same holds for its end.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsResult = new List<IUDOField>();

            IUDOField myColumn = new UDOTableField();
            myColumn.SetName("CalCode");
            myColumn.SetDescription("Capacity Calendar Code");
            myColumn.SetType(BoFieldTypes.db_Alpha);
            myColumn.SetEditSize(20);
            fieldsResult.Add(myColumn);

            IUDOField myColumn_1 = new UDOTableField();
            myColumn_1.SetName("CalPrdCode");
            myColumn_1.SetDescription("Capacity Calendar-Period Code");
            // CalPrdCode is numeric with an edit size of 10. Together with CalCode it forms the
            // unique key below, so period numbers only have to differ within one calendar.
            myColumn_1.SetType(BoFieldTypes.db_Numeric);
            myColumn_1.SetEditSize(10);
            fieldsResult.Add(myColumn_1);

            IUDOField myColumn_2 = new UDOTableField();
            myColumn_2.SetName("StartDate");
            myColumn_2.SetDescription("Start Date");
            myColumn_2.SetType(BoFieldTypes.db_Date);
            fieldsResult.Add(myColumn_2);

            IUDOField myColumn_3 = new UDOTableField();
            myColumn_3.SetName("StartTime");
            myColumn_3.SetDescription("Start Time");
            myColumn_3.SetType(BoFieldTypes.db_Date);
            myColumn_3.SetSubType(BoFldSubTypes.st_Time);
            fieldsResult.Add(myColumn_3);

            IUDOField myColumn_4 = new UDOTableField();
            myColumn_4.SetName("EndDate");
            myColumn_4.SetDescription("End Date");
            myColumn_4.SetType(BoFieldTypes.db_Date);
            fieldsResult.Add(myColumn_4);

            IUDOField myColumn_5 = new UDOTableField();
            myColumn_5.SetName("EndTime");
            myColumn_5.SetDescription("End Time");
            myColumn_5.SetType(BoFieldTypes.db_Date);
            myColumn_5.SetSubType(BoFldSubTypes.st_Time);
            fieldsResult.Add(myColumn_5);


            IUDOField myColumn_6 = new UDOTableField();
            myColumn_6.SetName("Availability");
            myColumn_6.SetDescription("Availability");
            // Availability is a float with the percentage subtype; the code sets no range, valid
            // values or default for it.
            myColumn_6.SetType(BoFieldTypes.db_Float);
            myColumn_6.SetSubType(BoFldSubTypes.st_Percentage);
            fieldsResult.Add(myColumn_6);
            return fieldsResult;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            // Declares one unique index named Index over CalCode and CalPrdCode. For example, a
            // second row with CalCode "C1" and CalPrdCode 3 would clash with an existing one.
            var key1 = new UDOTableKey("Index", this.TableName, new[] { "CalCode", "CalPrdCode" });
            key1.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            result.Add(key1);
            return result;
        }

    }

    [TableInstall(2)]
    public partial class CapacityCalendarResourcesTable : UDOManager
    {
        public CapacityCalendarResourcesTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            // Follows the same build order as the periods table: fields, then keys, then flags.
            var fields = this.CreateFieldsForTable();
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, this.CreateKeysCollection());
            udoTable.RegisteredUDOName = this.TableName;
            udoTable.RegisteredUDOCode = this.ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Fixed archive table separate from the "DORBEFEN_ACAL2" one used by the periods table.
            udoTable.ArchiveTableName = "DORBEFEN_ACAL1";
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds three columns: the calendar code, a resource code sized to 20 like CalCode, and a
        /// memo for remarks, which has no edit size set.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsResult = new List<IUDOField>();

            IUDOField myColumn = new UDOTableField();
            myColumn.SetName("CalCode");
            myColumn.SetDescription("Capacity Calendar Code");
            myColumn.SetType(BoFieldTypes.db_Alpha);
            myColumn.SetEditSize(20);
            fieldsResult.Add(myColumn);

            IUDOField myColumn_1 = new UDOTableField();
            myColumn_1.SetName("RscCode");
            myColumn_1.SetDescription("Resource Code");
            myColumn_1.SetType(BoFieldTypes.db_Alpha);
            myColumn_1.SetEditSize(20);
            fieldsResult.Add(myColumn_1);

            IUDOField myColumn_2 = new UDOTableField();
            myColumn_2.SetName("RscRemarks");
            myColumn_2.SetDescription("Resource Remarks");
            myColumn_2.SetType(BoFieldTypes.db_Memo);
            fieldsResult.Add(myColumn_2);

            return fieldsResult;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            // The key is unique on CalCode plus RscCode. A resource can appear only once per
            // calendar, but the same resource can be assigned to several calendars.
            var key1 = new UDOTableKey("Index", this.TableName, new[] { "CalCode", "RscCode" });
            key1.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            result.Add(key1);
            return result;
        }

    }
}
