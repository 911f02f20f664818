/*
 * Describes the date-specific exception lines of an employee calendar as a master-data-lines
 * user-defined object. CreateUDOTable combines the helpers' field list and single unique index and
 * turns on logging. SetChildTables adds nothing. Each row holds a date, from and to times, free
 * remarks and a ParentCode, which is 8 characters here where the template's exception lines use a
 * 20-character TemplateCode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.EmployeeCalendar
{
    [TableInstall]
    public partial class WorkingHoursExceptionsTable : UDOManager
    {
        public WorkingHoursExceptionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // A line table with a fixed description. RegisteredUDOName reuses TableName, and only
            // logging is set among the ability flags.
            var table = new UDOTable(GetChildFields(), TableName, "Emp. Cal.: Work. Hours Ex.", SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, GetIndexes());
            table.RegisteredUDOCode = UdoCode;
            table.RegisteredUDOName = TableName;
            table.ArchiveTableName = ArchiveTableName;
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();
            {
                IUDOField field = new UDOTableField();
                // A plain calendar date with no time subtype.
                field.SetName("Date");
                field.SetDescription("Date");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
                field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                // FromTime and ToTime are db_Date with the st_Time subtype, so they hold times of
                // day.
                field.SetName("FromTime");
                field.SetDescription("From Time");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
                field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                field.SetName("ToTime");
                field.SetDescription("To Time");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
                field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
                fields.Add(field);
            }
            {
                // Memo holds free text and takes no part in the unique index.
                IUDOField f = new UDOTableField();
                f.SetName("Remarks");
                f.SetDescription("Remarks");
                f.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
                fields.Add(f);
            }
            {
                // Links the row to its parent record, limited to 8 characters.
                IUDOField f = new UDOTableField();
                f.SetName("ParentCode");
                f.SetDescription("Parent Code");
                f.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
                f.SetEditSize(8);
                fields.Add(f);
            }
            return fields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // Unique over all four columns. For one parent, two rows on the same date with
            // 09:00–13:00 are rejected, but 09:00–13:00 and 10:00–13:00 are both accepted, because
            // their FromTime differs.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "Date", "FromTime", "ToTime", "ParentCode" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
