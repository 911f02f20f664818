/*
 * Fixes the names, description, archive name and table type for a third-level business-partner
 * relations table under the test protocol template. Every override returns a constant, and the
 * behavior comes from BusinessPartnerRealtionsThirdLevelTable.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolTemplate
{
    [TableInstall]
    public class TestProtocolTemplateTestPropertiesBusinessPartnerRelationsTable :
        BusinessPartnerRealtionsThirdLevelTable
    {
        public TestProtocolTemplateTestPropertiesBusinessPartnerRelationsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// The object code is the table name with "_CODE" appended.
        /// </summary>
        protected override String ObjectCode
        {
            get { return "DORBEFEN_TPT2_CODE"; }
        }

        protected override String TableName
        {
            get { return "DORBEFEN_TPT2"; }
        }

        protected override String TableDescription
        {
            get { return "Test Pr. Template: BussPart"; }
        }

        protected override String ArchiveTableName
        {
            // The archive name is the table name with "A" added after the "DORBEFEN_" prefix.
            get { return "DORBEFEN_ATPT2"; }
        }

        protected override BoUTBTableType BoUtbTableType
        {
            // bott_MasterDataLines makes the rows line records under a master-data object, not
            // standalone records.
            get { return BoUTBTableType.bott_MasterDataLines; }
        }
    }
}
