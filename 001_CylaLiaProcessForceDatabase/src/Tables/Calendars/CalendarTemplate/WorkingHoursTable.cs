/*
 * Describes the weekly working-hour lines of a calendar template as a master-data-lines
 * user-defined object with logging on. The private helpers build the field list and a single
 * unique index, and CreateUDOTable passes both to the UDOTable constructor. SetChildTables adds no
 * tables. Unlike the exception lines, these rows are keyed by a short Day text instead of a date
 * and carry no remarks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    [TableInstall]
    public partial class WorkingHoursTable : UDOManager
    {
        public WorkingHoursTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // A line table with a fixed description. RegisteredUDOName reuses TableName, and only
            // logging is set among the ability flags.
            var table = new UDOTable(GetChildFields(), TableName, "Cal. Templ.: Work. Hours", SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, GetIndexes());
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
                // Day is text of at most three characters, not a date, so a row is identified by
                // that text rather than by a calendar date.
                field.SetName("Day");
                field.SetDescription("Day");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
                field.SetEditSize(3);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
                // The from and to times are db_Date with the st_Time subtype, so they hold times
                // of day.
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
                // Links the row to its template, using 20 characters like the header's
                // TemplateCode.
                IUDOField f = new UDOTableField();
                f.SetName("TemplateCode");
                f.SetDescription("Template Code");
                f.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
                f.SetEditSize(20);
                fields.Add(f);
            }
            return fields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // Unique over Day, FromTime, ToTime and TemplateCode. A given day and time span may
            // appear once per template, but the same span on another day or in another template is
            // accepted.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "Day", "FromTime", "ToTime", "TemplateCode" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
