/*
 * Describes the holiday lines of an employee calendar as a master-data-lines user-defined object.
 * Each row holds a date, free remarks and a ParentCode. CreateUDOTable combines the field list and
 * the single unique index from the private helpers and turns on logging. SetChildTables adds
 * nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.EmployeeCalendar
{
    [TableInstall]
    public partial class HolidaysTable : UDOManager
    {
        public HolidaysTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // A line table with a fixed description. RegisteredUDOName reuses TableName, and
            // logging is the only ability set here.
            var table = new UDOTable(GetChildFields(), TableName, "Emp. Cal.: Holidays", SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, GetIndexes());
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
                // A plain date with no time subtype. These rows carry no from or to time fields.
                field.SetName("Date");
                field.SetDescription("Date");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
                field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
                fields.Add(field);
            }
            {
                IUDOField f = new UDOTableField();
                f.SetName("Remarks");
                f.SetDescription("Remarks");
                f.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
                fields.Add(f);
            }
            {
                // ParentCode, up to 8 characters, links the row to its parent. The employee
                // calendar's other line tables use the same field name and size.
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
            // Unique on Date and ParentCode. For example, a second holiday row for the same parent
            // on the same date is rejected, whatever its remarks say.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "Date", "ParentCode" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
