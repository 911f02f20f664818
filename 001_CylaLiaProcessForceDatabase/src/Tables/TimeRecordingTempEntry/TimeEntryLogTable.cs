/*
 * Defines a lines-type user table for time-entry log rows and builds its registration description
 * when the base manager asks for it. CreateUDOTable wraps the fields from GetChildFields in a
 * UDOTable of type bott_MasterDataLines, so rows belong to a parent master-data object rather than
 * standing alone. It copies the UDO code, name and archive table name onto the table and turns
 * logging on. SetChildTables is empty, so this table declares no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Tables.TimeRecordingTempEntry;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.TimeRecordingTempEntry
{
    [TableInstall]
    public partial class TimeEntryLogTable : UDOManager
    {
        public TimeEntryLogTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The field list is built fresh on every call, and the columns are handed on in the
            // order GetChildFields adds them.
            IUDOTable tabel = new UDOTable(GetChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            tabel.RegisteredUDOCode = UdoCode;
            tabel.RegisteredUDOName = TableName;
            tabel.ArchiveTableName = ArchiveTableName;
            tabel.CanLog = BoYesNoEnum.tYES;
            return tabel;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();
            IUDOField udotablefield = new UDOTableField();

            udotablefield.SetName("StartDate");
            udotablefield.SetDescription("StartDate");
            udotablefield.SetType(BoFieldTypes.db_Date);
            fields.Add(udotablefield);
            IUDOField udotablefield2 = new UDOTableField();

            udotablefield2.SetName("EndDate");
            udotablefield2.SetDescription("EndDate");
            udotablefield2.SetType(BoFieldTypes.db_Date);
            fields.Add(udotablefield2);
            IUDOField udotablefield3 = new UDOTableField();

            udotablefield3.SetName("StartTime");
            udotablefield3.SetDescription("StartTime");
            udotablefield3.SetType(BoFieldTypes.db_Date);
            // SAP Business One holds time-only values in a date-typed field with the st_Time
            // subtype, so StartTime and EndTime keep db_Date and differ from StartDate and EndDate
            // only by this subtype.
            udotablefield3.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(udotablefield3);
            IUDOField udotablefield4 = new UDOTableField();

            udotablefield4.SetName("EndTime");
            udotablefield4.SetDescription("EndTime");
            udotablefield4.SetType(BoFieldTypes.db_Date);
            udotablefield4.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(udotablefield4);
            IUDOField udotablefield5 = new UDOTableField();

            udotablefield5.SetName("Type");
            udotablefield5.SetDescription("Type");
            udotablefield5.SetType(BoFieldTypes.db_Alpha);
            // Type is the only text column in this table, and values longer than 100 characters do
            // not fit it.
            udotablefield5.SetEditSize(100);
            fields.Add(udotablefield5);
            return fields;
        }
    }
}
