/*
 * Defines a lines-type user table whose rows hold a document type plus two numeric target
 * references, and builds its registration description on request. CreateUDOTable puts the three
 * fields from GetChildFields into a bott_MasterDataLines table, so each row hangs off a parent
 * master-data record. It then sets the UDO code, name and archive table name and turns logging on.
 * No child tables are declared.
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
    public partial class TimeEntryMaterialsTable : UDOManager
    {
        public TimeEntryMaterialsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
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

            udotablefield.SetName("DocType");
            udotablefield.SetDescription("Document Type");
            udotablefield.SetType(BoFieldTypes.db_Alpha);
            // DocType is free text capped at 20 characters, and nothing here limits it to a fixed
            // set of values.
            udotablefield.SetEditSize(20);
            fields.Add(udotablefield);

            IUDOField udotablefield2 = new UDOTableField();

            udotablefield2.SetName("TargetEntry");
            udotablefield2.SetDescription("TargetEntry");
            udotablefield2.SetType(BoFieldTypes.db_Numeric);
            // TargetEntry and TargetNumber are both numeric with edit size 11, so they take whole
            // numbers rather than text codes.
            udotablefield2.SetEditSize(11);
            fields.Add(udotablefield2);

            IUDOField udotablefield3 = new UDOTableField();

            udotablefield3.SetName("TargetNumber");
            udotablefield3.SetDescription("TargetNumber");
            udotablefield3.SetType(BoFieldTypes.db_Numeric);
            udotablefield3.SetEditSize(11);
            fields.Add(udotablefield3);

            return fields;
        }
    }
}
