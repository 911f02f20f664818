/*
 * Registers the business-partner relations lines table for item detail properties. It reuses the
 * BusinessPartnerRealtionsThirdLevelTable layout and overrides only its identity: object code,
 * table and archive names, description and table type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public class ItemDetailsPropertiesBusinessPartnerRelationsTable : BusinessPartnerRealtionsThirdLevelTable
    {
        public ItemDetailsPropertiesBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string ObjectCode
        {
            get { return "DORBEFEN_IDT11_CODE"; }
        }

        protected override string TableName
        {
            get { return "DORBEFEN_IDT11"; }
        }

        protected override string TableDescription
        {
            get { return "Item Det.Prop.: BussPart"; }
        }

        protected override string ArchiveTableName
        {
            get { return "DORBEFEN_AIDT11"; }
        }

        /// <summary>
        /// This is a lines type, so rows of this table belong to a master-data parent record rather
        /// than standing alone.
        /// </summary>
        protected override BoUTBTableType BoUtbTableType
        {
            get { return BoUTBTableType.bott_MasterDataLines; }
        }
    }
}
