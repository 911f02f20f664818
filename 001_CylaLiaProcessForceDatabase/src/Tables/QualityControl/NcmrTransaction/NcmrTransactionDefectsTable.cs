/*
 * Defines the defect lines of an NCMR transaction as a document-lines UDO table sharing the
 * header's UdoCode, and NcmrTransactionTable names this class among its child tables. Each line
 * pairs an NCMR number with a defect code. A unique index over both fields keeps a given defect
 * from being recorded twice for the same NCMR.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    [TableInstall]
    public partial class NcmrTransactionDefectsTable : UDOManager
    {
        public NcmrTransactionDefectsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the attachments table, this call passes GetIndexes, so the composite key is
            // created together with the table.
            IUDOTable udoTable = new UDOTable(GetChildFields(), TableName, "NCMR Transaction: Defects", BoUTBTableType.bott_DocumentLines, GetIndexes());
            udoTable.RegisteredUDOCode = UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();
            IUDOField field1 = new UDOTableField();
            field1.SetName("NcmrNo");
            field1.SetDescription("NCMR Number");
            field1.SetType(BoFieldTypes.db_Numeric);
            // Numeric with edit size 11, the same as the header's NcmrNo, so this field can hold
            // any NCMR number the header allows.
            field1.SetEditSize(11);
            result.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("DefCode");
            field2.SetDescription("Defect Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            result.Add(field2);
            return result;
        }


        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();
            // Columns are named without the U_ prefix. For example, rows (5, D01) and (5, D02) are
            // accepted, but a second (5, D01) is rejected.
            var index1 = new UDOTableKey("Index", TableName, "NcmrNo", "DefCode");
            index1.Unique = BoYesNoEnum.tYES;
            result.Add(index1);
            return result;
        }
    }
}
