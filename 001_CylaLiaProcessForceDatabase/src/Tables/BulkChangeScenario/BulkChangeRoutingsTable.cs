/*
 * Produces the definition of a master-data-lines user table that takes the inherited routings
 * table's columns and appends nine BC-prefixed ones: a base line number, three one-character
 * flags, the parent BOM code, item code and revision, a new routing code, and a memo of changed
 * fields. CreateUDOTable calls GetFieldsForTable, which adds these to the list from
 * CreateFieldsForTable, and then builds the table with one literal name, registers it as a UDO and
 * enables archiving. SetChildTables attaches nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.BillOfMaterials;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    [TableInstall]
    public class BulkChangeRoutingsTable : BillOfManufacturingRoutingsTable
    {
        public BulkChangeRoutingsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Replaces the inherited name and column list but keeps the inherited TableDescription and
        /// ARCHIVE_TABLE_NAME.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFieldsForTable();
            // The name is fixed to DORBEFEN_BCS3 so it differs from the inherited routings table. No
            // index is passed in.
            var table = new UDOTable(fields, "DORBEFEN_BCS3", TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            // UDO name and code are both the table-name literal, so they must be renamed together
            // with it.
            table.RegisteredUDOName = "DORBEFEN_BCS3";
            table.RegisteredUDOCode = "DORBEFEN_BCS3";
            // Archiving is enabled using the archive table name inherited via ARCHIVE_TABLE_NAME.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        /// <summary>
        /// Empty and without a base call, so no child tables of the inherited routings table are
        /// attached.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Appends nine columns after the inherited ones. The order and sizes match the operations
        /// and resources bulk-change tables, apart from the new-value column.
        /// </summary>
        private List<IUDOField> GetFieldsForTable()
        {
            var result = this.CreateFieldsForTable();

                //Base Line Num
            var baseLineNumField = new UDOTableField();
            baseLineNumField.SetName("BCBaseLineNum");
            baseLineNumField.SetDescription("Base LineNum");
            baseLineNumField.SetType(BoFieldTypes.db_Numeric);
            // The only numeric column added, with edit size 11.
            baseLineNumField.SetEditSize(11);

            result.Add(baseLineNumField);
                //Selected?

            var selectedField = new UDOTableField();
            selectedField.SetName("BCSelected");
            selectedField.SetDescription("Selected");
            selectedField.SetType(BoFieldTypes.db_Alpha);
            selectedField.SetEditSize(1);
            // Flag defaulting to "Y"; BCIsNew and BCToDelete below default to "N".
            selectedField.DefaultValue = "Y";
    
            result.Add(selectedField);

                //IsNew?

            var isNewField = new UDOTableField();
            isNewField.SetName("BCIsNew");
            isNewField.SetDescription("Is New");
            isNewField.SetType(BoFieldTypes.db_Alpha);
            isNewField.SetEditSize(1);
            isNewField.DefaultValue = "N";
            result.Add(isNewField);

                //To Delete?
            var toDeleteField = new UDOTableField();
            toDeleteField.SetName("BCToDelete");
            toDeleteField.SetDescription("To Delete");
            toDeleteField.SetType(BoFieldTypes.db_Alpha);
            toDeleteField.SetEditSize(1);
            toDeleteField.DefaultValue = "N";
            result.Add(toDeleteField);

             /// Parent BOM
            var bomCodeField = new UDOTableField();
            bomCodeField.SetName("BCBOMCode");
            bomCodeField.SetDescription("BOM Code");
            bomCodeField.SetType(BoFieldTypes.db_Alpha);
            // Parent BOM columns are 50, 50 and 20 characters wide, as in the other bulk-change
            // tables.
            bomCodeField.SetEditSize(50);
            result.Add(bomCodeField);

            var bomItemCodeField = new UDOTableField();
            bomItemCodeField.SetName("BCBOMItemCode");
            bomItemCodeField.SetDescription("BOM ItemCode");
            bomItemCodeField.SetType(BoFieldTypes.db_Alpha);
            bomItemCodeField.SetEditSize(50);
            result.Add(bomItemCodeField);

            var bomRevisionCodeField = new UDOTableField();
            bomRevisionCodeField.SetName("BCBOMRevision");
            bomRevisionCodeField.SetDescription("BOM Revision");
            bomRevisionCodeField.SetType(BoFieldTypes.db_Alpha);
            bomRevisionCodeField.SetEditSize(20);
            result.Add(bomRevisionCodeField);

            ///New Value
            var newRtgCodeField = new UDOTableField();
            newRtgCodeField.SetName("BCNewRtgCode");
            newRtgCodeField.SetDescription("New Routing Code");
            newRtgCodeField.SetType(BoFieldTypes.db_Alpha);
            // The new routing code takes up to 20 characters.
            newRtgCodeField.SetEditSize(20);
            result.Add(newRtgCodeField);

           
            //changed fields
            var changedFieldsField = new UDOTableField();
            changedFieldsField.SetName("BCChangedFields");
            changedFieldsField.SetDescription("Changed Fields");
            // Memo column with no edit size; each other added column sets one.
            changedFieldsField.SetType(BoFieldTypes.db_Memo);
            result.Add(changedFieldsField);
            return result;
        }
    }
}
