/*
 * Defines the schema of the routing filter lines table "DORBEFEN_BCS12", a master-data lines
 * user-defined table with archiving enabled and a single field. CreateUDOTable builds that field
 * through CreateFieldsForTable and returns the configured UDOTable to the UDOManager base.
 * SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    /// <summary>
    /// Routing filter lines, stored as "DORBEFEN_BCS12".
    /// </summary>
    [TableInstall]
    public class BulkChangeScenarioFilterProdProcRoutingsTable : UDOManager
    {
        public BulkChangeScenarioFilterProdProcRoutingsTable(IUIDIConnection connection) : base(connection)
        {           
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // One literal serves as table name, registered name and registered code. It differs
            // from the other filter tables' codes only in its last digits, so all three must
            // change together.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_BCS12", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_BCS12";
            table.RegisteredUDOCode = "DORBEFEN_BCS12";
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldList = new List<IUDOField>();
            IUDOField field;

            field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // RtgCode holds up to 20 characters, the same size as the operation and resource
            // codes.
            field.SetEditSize(20);
            fieldList.Add(field);

            return fieldList;
        }
    }
}
