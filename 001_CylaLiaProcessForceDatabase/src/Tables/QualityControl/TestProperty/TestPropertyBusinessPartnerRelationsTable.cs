/*
 * Reuses the shared business partner relations table definition for test properties, supplying
 * only its own object code, table name, description, archive table and type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    [TableInstall]

    public class TestPropertyBusinessPartnerRelationsTable : BusinessPartnerRealtionsTable
    {
        public TestPropertyBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override string ObjectCode => "DORBEFEN_TPR2_CODE";
        protected override string TableName => "DORBEFEN_TPR2";
        protected override string TableDescription => "Test Property: BP Relations";
        protected override string ArchiveTableName => "DORBEFEN_ATPR2";
        /// <summary>
        /// Lines type, matching its listing as a child table of TestPropertyTable.
        /// </summary>
        protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_MasterDataLines;
    }
}
