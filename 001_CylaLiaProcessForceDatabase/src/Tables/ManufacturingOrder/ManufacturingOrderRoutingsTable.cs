/*
 * Defines a document-lines user table holding the routings attached to a manufacturing order. Each
 * row stores MorCode, RevCode, RtgCode and a one-character IsDefault flag. CreateUDOTable builds
 * these four fields and registers the table, with archiving enabled. It uses the
 * ROW_TABLE_MOR_ROUTING_NAME, ROW_TABLE_MOR_ROUTING_DESCRIPTION and
 * ROW_TABLE_MOR_ROUTING_DEFAULT_CODE constants rather than TableName and ObjectCode.
 * SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    public partial class ManufacturingOrderRoutingsTable : UDOManager
    {
        public ManufacturingOrderRoutingsTable(IUIDIConnection connection) : base(connection)
        {
        }

        // no childs
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// The key sizes (50, 20 and 20 characters) match the routing-operations table, so codes
        /// copied between the two tables fit. IsDefault sets no DefaultValue.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>
            {
            new UDOTableField
            {
                Name = "MorCode",
                Description = "MOR Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "RevCode",
                Description = "Revision Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name = "RtgCode",
                Description = "Routing Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20,
                ValuesHashtable = null
            },

            new UDOTableField
            {
                Name="IsDefault",
                Description="Default",
                Type= BoFieldTypes.db_Alpha,
                EditSize = 1
                },
            };

            return fields;
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The same constant names the table and the registered UDO, so the two cannot drift
            // apart.
            var table = new CylaLia.Core.DI.Setup.UDO.Model.UDOTable(fields,
                ROW_TABLE_MOR_ROUTING_NAME, ROW_TABLE_MOR_ROUTING_DESCRIPTION, BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = ROW_TABLE_MOR_ROUTING_NAME;
            table.RegisteredUDOCode = ROW_TABLE_MOR_ROUTING_DEFAULT_CODE;
            table.CanArchive = BoYesNoEnum.tYES;
            // Archived rows from this table go to the archive table named here.
            table.ArchiveTableName = "DORBEFEN_AMOR11";
            return table;
        }
    }
}
