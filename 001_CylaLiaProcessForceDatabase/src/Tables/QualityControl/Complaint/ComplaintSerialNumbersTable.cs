/*
 * Defines the serial-number lines of a complaint as a document-lines user table. It returns the
 * table, with a unique index, to the UDOManager base through CreateUDOTable, and it registers no
 * child tables.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    [TableInstall]
    public partial class ComplaintSerialNumbersTable : UDOManager
    {
        public ComplaintSerialNumbersTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            var table = new UDOTable(GetChildFields(), TableName, "Complaint: Serial Numbers", BoUTBTableType.bott_DocumentLines, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();

            IUDOField udoField = new UDOTableField();

            udoField.SetName("ComplaintNo");
            udoField.SetDescription("Complaint Number");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("SysNumber");
            udoField.SetDescription("System Number");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            // A row that leaves SysNumber unset is stored as 0, and that value still takes part in
            // the unique key below.
            udoField.DefaultValue = "0";
            fields.Add(udoField);

            return fields;
        }

        List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();

            // The unique pair ComplaintNo plus SysNumber allows each system number only once per
            // complaint. For example, two rows for complaint 5 that both keep the default 0 share
            // the key (5, 0), so only one of them fits.
            indexes.Add(new UDOTableKey("Index", TableName, new[] { "ComplaintNo", "SysNumber" }) { Unique = BoYesNoEnum.tYES });

            return indexes;
        }

    }
}
