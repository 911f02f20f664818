/*
 * Reuses the BusinessPartnerRealtionsTable definition and supplies only the identifiers for an
 * item-property variant: object code, table name, description, archive table and table type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.Database.Tables.ItemProperty
{
    [TableInstall]
    public class ItemPropertyBusinessPartnerRelationsTable : BusinessPartnerRealtionsTable
    {
        public ItemPropertyBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection) { }

        protected override string ObjectCode => "DORBEFEN_IPR2_CODE";        
        protected override string TableName => "DORBEFEN_IPR2";
        protected override string TableDescription => "Item Property: BusPart";        
        protected override string ArchiveTableName => "DORBEFEN_AIPR2";
        /// <summary>
        /// A lines table, so it is created as child rows under a master data object, not as a
        /// stand-alone record.
        /// </summary>
        protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_MasterDataLines;
    }
}
