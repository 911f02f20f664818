/*
 * Defines the schema of the item filter lines table "DORBEFEN_BCS15", a master-data lines
 * user-defined table with archiving enabled, whose rows pair a component type with an item code.
 * CreateUDOTable builds the field list through CreateFieldsForTable and returns the configured
 * UDOTable to the UDOManager base. No child tables are added.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    /// <summary>
    /// Item filter lines, stored as "DORBEFEN_BCS15".
    /// </summary>
    [TableInstall]
    public class BulkChangeScenarioFilterItemsTable : UDOManager
    {
        public BulkChangeScenarioFilterItemsTable(IUIDIConnection connection) : base(connection)
        {           
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // Name, registered name and registered code share one literal, so a rename has to
            // touch all three.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_BCS15", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_BCS15";
            table.RegisteredUDOCode = "DORBEFEN_BCS15";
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
            UDOTableField field;

            field = new UDOTableField();
            field.SetName("ComponentType");
            field.SetDescription("ComponentType");
            field.SetType(BoFieldTypes.db_Alpha);
            // The edit size of 2 is exactly as long as the default "IT", so a type code longer
            // than two characters would not fit.
            field.SetEditSize(2);
            field.DefaultValue = "IT";
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // Uses the same 50-character size as ItemCode in the BOM table, so codes moved between
            // the two tables fit.
            field.SetEditSize(50);
            fieldList.Add(field);

            return fieldList;
        }
    }
}
