/*
 * Declares the line table that holds reason codes for NCMR transactions. CreateUDOTable builds a
 * document-lines UDOTable from the two fields in GetChildFields and the index in GetIndexes. It
 * then attaches the registration code and name, the archive table and logging. The class has no
 * child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    [TableInstall]
    public partial class NcmrTransactionReasonsTable : UDOManager
    {
        public NcmrTransactionReasonsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The description is passed as a literal here, not through TableDescription. This
            // overload also takes the index list, so the unique key is created together with the
            // table.
            var result = new UDOTable(GetChildFields(), TableName,"NCMR Transaction: Reasons", BoUTBTableType.bott_DocumentLines, GetIndexes());
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;
            result.ArchiveTableName = ArchiveTableName;
            // Logging is the only capability flag set for this table. Archive, find and the other
            // flags are left at whatever UDOTable defaults to.
            result.CanLog = BoYesNoEnum.tYES;
            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();
            IUDOField sequence = new UDOTableField();
            sequence.SetName("NcmrNo");
            sequence.SetDescription("NCMR Number");
            sequence.SetType(BoFieldTypes.db_Numeric);
            // An edit size of 11 applies to the numeric NCMR number column.
            sequence.SetEditSize(11);
            result.Add(sequence);

            IUDOField rsnCode = new UDOTableField();
            rsnCode.SetName("NcmrRsnCode");
            rsnCode.SetDescription("NCMR Reason Code");
            rsnCode.SetType(BoFieldTypes.db_Alpha);
            rsnCode.SetEditSize(20);
            result.Add(rsnCode);

            return result;
        }


        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();
            // The column names in the key must match the names set in GetChildFields. The key is
            // unique, so one NCMR number cannot have the same reason code twice. For example, a
            // second row with NcmrNo 5 and NcmrRsnCode "R1" is rejected.
            UDOTableKey idx = new UDOTableKey("Index", TableName, new[] { "NcmrNo", "NcmrRsnCode" });
            idx.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            result.Add(idx);
            return result;
        }
    }
}
