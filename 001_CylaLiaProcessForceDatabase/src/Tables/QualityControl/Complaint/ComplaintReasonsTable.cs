/*
 * Defines the reason lines of a complaint as a document-lines user table keyed by complaint number
 * and reason code. It returns the table, with a unique index, to the UDOManager base through
 * CreateUDOTable, and it registers no child tables of its own.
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
    public partial class ComplaintReasonsTable : UDOManager
    {
        public ComplaintReasonsTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // Uses the inherited table name as both the table name and the registered object name,
            // with a fixed description shown to users.
            var table = new UDOTable(GetChildFields(), TableName, "Complaint: Reasons", BoUTBTableType.bott_DocumentLines, GetIndexes())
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

            udoField.SetName("RsnCode");
            udoField.SetDescription("Reason Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            fields.Add(udoField);

            return fields;
        }

        List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();

            // The unique composite key lets a complaint list a given reason code only once, so a
            // second row with the same ComplaintNo and RsnCode pair is refused by the index.
            indexes.Add(new UDOTableKey("Index", TableName, new[] { "ComplaintNo", "RsnCode" }) { Unique = BoYesNoEnum.tYES });

            return indexes;
        }

    }
}
