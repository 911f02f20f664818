/*
 * Declares the third-level business-partner relations table for QC test item properties. It
 * supplies only its object code, table name, description and archive name, and marks itself as
 * document lines. It takes its structure from BusinessPartnerRealtionsThirdLevelTable.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;
    using SAPbobsCOM;
    [TableInstall]
    public class QualityControlTestItemPropertyBusinessPartnerRelationsTable : BusinessPartnerRealtionsThirdLevelTable
    {
        public QualityControlTestItemPropertyBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string ObjectCode => "DORBEFEN_QCT10_CODE";
        protected override string TableName => "DORBEFEN_QCT10";
        protected override string TableDescription => "QC Test: It. Prop. BussPart";
        protected override string ArchiveTableName => "DORBEFEN_AQCT10";

        /// <summary>
        /// The base class reads this property to pick the table type. Here it is set to document
        /// lines.
        /// </summary>
        protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_DocumentLines;
    }
}
