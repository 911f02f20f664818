/*
 * Describes the date-specific exception lines of a calendar template as a master-data-lines
 * user-defined object. CreateUDOTable combines the field list and the single unique index built by
 * the private helpers and turns on logging. SetChildTables adds nothing, so no further tables hang
 * below this one. Each row holds a date, a from time, a to time, free remarks and the TemplateCode
 * of its template.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    [TableInstall]
    public partial class WorkingHoursExceptionsTable : UDOManager
    {
        public WorkingHoursExceptionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines makes this a line table. The description is fixed text rather
            // than inherited. RegisteredUDOName below reuses TableName instead of a separate UDO
            // description, and of the ability flags only logging is set here.
            var table = new UDOTable(GetChildFields(), TableName, "Cal. Templ.: Work. Hours Ex.", SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, GetIndexes());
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
                // A db_Date with no subtype holds a calendar day. The next two fields are also
                // db_Date but use the st_Time subtype, so they store times of day.
                IUDOField field = new UDOTableField();
                field.SetName("Date");
                field.SetDescription("Date");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
                field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
                fields.Add(field);
            }
            {
                IUDOField field = new UDOTableField();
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
                // Links the row to its template. The size of 20 matches the header's TemplateCode
                // field.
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
            // Uniqueness spans all four columns. In one template, two rows on the same date with
            // 08:00–12:00 are rejected, while 08:00–12:00 and 08:00–16:00 on that date are both
            // accepted, because their ToTime differs.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "Date", "FromTime", "ToTime", "TemplateCode" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
