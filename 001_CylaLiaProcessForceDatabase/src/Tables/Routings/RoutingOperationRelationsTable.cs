/*
 * Defines the routing operation relations lines table as a master-data lines UDO table with two
 * columns: a numeric base operation line and a 20-character parent operation line. CreateUDOTable
 * builds the field and key lists, creates the table from them, then sets the UDO registration and
 * archive options. SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    /// <summary>
    /// Installs the routing operation relations lines table, archived to DORBEFEN_ARTG5; name and code
    /// come from the inherited TableName and ObjectCode.
    /// </summary>
    [TableInstall]
    public partial class RoutingOperationRelationsTable : UDOManager
    {
        public RoutingOperationRelationsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Returns an empty list, so this table is created with no index over BaseLine or POprLine.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

        List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField Field = new UDOTableField();
            Field.SetName("BaseLine");
            Field.SetDescription("Base Operation Line");
            Field.SetType(BoFieldTypes.db_Numeric);
            Field.SetEditSize(10);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("POprLine");
            // Unlike the numeric BaseLine, the parent operation line is held as text of up to 20
            // characters.
            Field.SetDescription("Parent Operation Line");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(20);
            fields.Add(Field);

            return fields;
        }

        protected override void SetChildTables()
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Fields and keys are built before the table object because the constructor takes both
            // lists.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_ARTG5";
            return table;
        }
    }
}
