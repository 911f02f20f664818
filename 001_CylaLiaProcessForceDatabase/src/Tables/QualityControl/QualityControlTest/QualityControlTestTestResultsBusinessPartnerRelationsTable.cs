/*
 * Declares the third-level business-partner relations table for QC test results. Like the
 * item-property variant, it supplies only its codes, its names and the document-lines type to
 * BusinessPartnerRealtionsThirdLevelTable.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;
    using SAPbobsCOM;
    [TableInstall]
    public class QualityControlTestTestResultsBusinessPartnerRelationsTable : BusinessPartnerRealtionsThirdLevelTable
    {
        public QualityControlTestTestResultsBusinessPartnerRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string ObjectCode => "DORBEFEN_QCT11_CODE";
        protected override string TableName => "DORBEFEN_QCT11";
        protected override string TableDescription => "QC Test: Res. BussPart";
        protected override string ArchiveTableName => "DORBEFEN_AQCT11";

        /// <summary>
        /// The base class uses this value as the table type. It is document lines here.
        /// </summary>
        protected override BoUTBTableType BoUtbTableType => BoUTBTableType.bott_DocumentLines;
    }
}
