/*
 * Defines the license plate journal as a master-data user table. CreateUDOTable combines thirteen
 * event fields, nine search columns and a unique key on EventNo into one UDOTable, then sets the
 * object flags and archive table. Each row describes one event on a plate: its type, the creating
 * document entry and line, date and time, item, in and out quantities, warehouse, user sign and a
 * GUID. Unlike the group and operation tables, delete and close are off. No authorization is
 * attached, and SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.LicensePlate
{
    public class LicencePlateJournalTable : UDOManager
    {
        public LicencePlateJournalTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            List<IUDOTableKey> keys = CreateKeysCollection();
            
            // All three lists are built before this call because the constructor takes them. Find
            // aliases refer to fields with the U_ prefix, while the key names them without it.
            IUDOTable udoTable = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, keys);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            // With delete and close off, journal entries cannot be removed or closed through the
            // object's services.
            udoTable.CanDelete = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ALPJ";

            return udoTable;
        }

        /// <summary>
        /// Empty, so the journal has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // EventNo is the only column in the unique key. Two events with the same number, such
            // as 100, cannot both be stored.
            IUDOField eventNo = new UDOTableField();
            eventNo.SetName("EventNo");
            eventNo.SetDescription("Event No.");
            eventNo.SetType(BoFieldTypes.db_Numeric);
            eventNo.SetEditSize(10);
            fields.Add(eventNo);

            IUDOField LplCode = new UDOTableField();
            LplCode.SetName("LplCode");
            LplCode.SetDescription("License Plate Code");
            LplCode.SetType(BoFieldTypes.db_Alpha);
            LplCode.SetEditSize(30);
            fields.Add(LplCode);

            // The event type is stored as a number, not as text.
            IUDOField EventType = new UDOTableField();
            EventType.SetName("EventType");
            EventType.SetDescription("Event Type");
            EventType.SetType(BoFieldTypes.db_Numeric);
            EventType.SetEditSize(10);
            fields.Add(EventType);

            // CreatedBy and CreatedByLineNo are numeric, size 10 each. Their descriptions mark
            // them as a document entry and its line number.
            IUDOField CreatedBy = new UDOTableField();
            CreatedBy.SetName("CreatedBy");
            CreatedBy.SetDescription("Created By (DocEntry)");
            CreatedBy.SetType(BoFieldTypes.db_Numeric);
            CreatedBy.SetEditSize(10);
            fields.Add(CreatedBy);

            IUDOField CreatedByLineNo = new UDOTableField();
            CreatedByLineNo.SetName("CreatedByLineNo");
            CreatedByLineNo.SetDescription("Created By (LineNo)");
            CreatedByLineNo.SetType(BoFieldTypes.db_Numeric);
            CreatedByLineNo.SetEditSize(10);
            fields.Add(CreatedByLineNo);

            IUDOField EventDate = new UDOTableField();
            EventDate.SetName("EventDate");
            EventDate.SetDescription("Event Date");
            EventDate.SetType(BoFieldTypes.db_Date);
            fields.Add(EventDate);

            // Date and time are kept in two columns. EventTime uses the date type with the time
            // subtype, so reading the full moment of an event needs both values.
            IUDOField EventTime = new UDOTableField();
            EventTime.SetName("EventTime");
            EventTime.SetDescription("Event Time");
            EventTime.SetType(BoFieldTypes.db_Date);
            EventTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(EventTime);

            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            fields.Add(ItemCode);

            // Incoming and outgoing amounts are two separate float columns with the quantity
            // subtype, rather than one signed value.
            IUDOField InQuantity = new UDOTableField();
            InQuantity.SetName("InQuantity");
            InQuantity.SetDescription("In Quantity");
            InQuantity.SetType(BoFieldTypes.db_Float);
            InQuantity.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(InQuantity);

            IUDOField OutQuantity = new UDOTableField();
            OutQuantity.SetName("OutQuantity");
            OutQuantity.SetDescription("Out Quantity");
            OutQuantity.SetType(BoFieldTypes.db_Float);
            OutQuantity.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(OutQuantity);

            IUDOField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            WhsCode.SetEditSize(20);
            fields.Add(WhsCode);

            // This UserSign is a user field of the journal, reached in searches through the alias
            // U_UserSign.
            IUDOField UserSign = new UDOTableField();
            UserSign.SetName("UserSign");
            UserSign.SetDescription("User Sign");
            UserSign.SetType(BoFieldTypes.db_Numeric);
            UserSign.SetEditSize(10);
            fields.Add(UserSign);

            // GUID is plain text of up to 40 characters. It is not part of the key, and no find
            // column searches it.
            IUDOField GUID = new UDOTableField();
            GUID.SetName("GUID");
            GUID.SetDescription("GUID");
            GUID.SetType(BoFieldTypes.db_Alpha);
            GUID.SetEditSize(40);
            fields.Add(GUID);

            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn code = new UDOFindColumn();
            // "Code" is the table's built-in key column and takes no prefix. Every other alias
            // here adds U_ to a field name from CreateFieldsForHeaderTable.
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            findColumns.Add(code);

            IUDOFindColumn eventNo = new UDOFindColumn();
            eventNo.SetColumnAlias("U_EventNo");
            eventNo.SetColumnDescription("Event No.");
            findColumns.Add(eventNo);

            IUDOFindColumn plateCode = new UDOFindColumn();
            plateCode.SetColumnAlias("U_LplCode");
            plateCode.SetColumnDescription("License Plate Code");
            findColumns.Add(plateCode);

            IUDOFindColumn EventType = new UDOFindColumn();
            EventType.SetColumnAlias("U_EventType");
            EventType.SetColumnDescription("Event Type");
            findColumns.Add(EventType);

            IUDOFindColumn ItemCode = new UDOFindColumn();
            ItemCode.SetColumnAlias("U_ItemCode");
            ItemCode.SetColumnDescription("Item Code");
            findColumns.Add(ItemCode);

            // Quantities are searchable alongside the codes. EventDate, EventTime, CreatedBy,
            // CreatedByLineNo and GUID are left out of the find list.
            IUDOFindColumn InQty = new UDOFindColumn();
            InQty.SetColumnAlias("U_InQuantity");
            InQty.SetColumnDescription("In Quantity");
            findColumns.Add(InQty);

            IUDOFindColumn OutQty = new UDOFindColumn();
            OutQty.SetColumnAlias("U_OutQuantity");
            OutQty.SetColumnDescription("Out Quantity");
            findColumns.Add(OutQty);

            IUDOFindColumn WhsCode = new UDOFindColumn();
            WhsCode.SetColumnAlias("U_WhsCode");
            WhsCode.SetColumnDescription("Warehouse Code");
            findColumns.Add(WhsCode);

            IUDOFindColumn UserSign = new UDOFindColumn();
            UserSign.SetColumnAlias("U_UserSign");
            UserSign.SetColumnDescription("User Sign");
            findColumns.Add(UserSign);

            return findColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Only EventNo is indexed, so uniqueness does not depend on LplCode. The same event
            // number under two different plates still counts as a duplicate.
            UDOTableKey key1 = new UDOTableKey("Index", TableName, new[] { "EventNo" });
            key1.Unique = BoYesNoEnum.tYES;

            keys.Add(key1);

            return keys;
        }
    }
}
