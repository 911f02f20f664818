/*
 * Defines the schema of the item-property filter lines table "DORBEFEN_BCS11", a master-data lines
 * user-defined table with archiving enabled. CreateUDOTable gets its two fields from
 * CreateFieldsForTable and returns the configured UDOTable to the UDOManager base. SetChildTables
 * adds no children.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    /// <summary>
    /// Item property filter lines, stored as "DORBEFEN_BCS11".
    /// </summary>
    [TableInstall]
    public class BulkChangeScenarioFilterItemPropertiesTable : UDOManager
    {
        public BulkChangeScenarioFilterItemPropertiesTable(IUIDIConnection connection) : base(connection)
        {           
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // One literal is used for table name, registered name and registered code, so a rename
            // must change all three together.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_BCS11", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_BCS11";
            table.RegisteredUDOCode = "DORBEFEN_BCS11";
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
            field.SetName("PropertyCode");
            field.SetDescription("Property Code");
            // PropertyCode is the only numeric field among these tables, with an edit size of 6.
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(6);
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("Selected");
            field.SetDescription("Selected");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            // The BOM table's Selected flag defaults to "Y", but property rows default to "N".
            field.DefaultValue = "N";
            fieldList.Add(field);

            return fieldList;
        }
    }
}
