/*
 * Defines a master-data-lines user table of holiday dates per calendar template, with a date, a
 * memo for remarks and a 20-character template code. CreateUDOTable combines the columns from
 * GetChildFields with a unique index from GetIndexes on the date and template code together. It
 * registers the UDO under UdoCode and TableName and enables logging.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    [TableInstall]
    public partial class HolidaysTable : UDOManager
    {
        public HolidaysTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Unlike the other tables here, this one sets CanLog instead of CanArchive, but it still
        /// assigns ArchiveTableName.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var table = new UDOTable(
                this.GetChildFields(),
                this.TableName, "Cal. Templ.: Holidays",
                SAPbobsCOM.BoUTBTableType.bott_MasterDataLines,
                this.GetIndexes());
            // The code comes from UdoCode, while the name is TableName.
            table.RegisteredUDOCode = UdoCode;
            table.RegisteredUDOName = TableName;
            table.ArchiveTableName = ArchiveTableName;
            table.CanLog = BoYesNoEnum.tYES;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();
            var field = new UDOTableField();
            field.SetName("Date");
            field.SetDescription("Date");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            field.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            result.Add(field);

            var field2 = new UDOTableField();
            field2.SetName("Remarks");
            field2.SetDescription("Remarks");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            result.Add(field2);

            var field3 = new UDOTableField();
            field3.SetName("TemplateCode");
            field3.SetDescription("Template Code");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field3.SetEditSize(20);
            result.Add(field3);
            return result;
        }

        /// <summary>
        /// The unique key spans Date and TemplateCode together. The same date may appear once per
        /// template, so a second holiday row with the same date and template code violates the
        /// index, while the same date under another template does not.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();
            var key = new UDOTableKey("Index", TableName, "Date", "TemplateCode");
            key.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            result.Add(key);
            return result;
        }
    }
}
