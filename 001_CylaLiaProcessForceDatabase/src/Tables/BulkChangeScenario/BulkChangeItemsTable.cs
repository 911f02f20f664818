/*
 * Builds the definition of a master-data-lines user table that keeps every column of the inherited
 * bill-of-manufacturing items table and appends eleven BC-prefixed columns: a component type, a
 * base line number, three one-character flags, the parent BOM code, item code and revision, a
 * replacement item code and revision, and a memo of changed fields. CreateUDOTable first calls
 * GetFieldsForTable, which takes the list from CreateFieldsForTable and adds these columns in a
 * fixed order. It then wraps them in a table registered under one literal name, with archiving
 * switched on and no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.BillOfMaterials;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    [TableInstall]
    public class BulkChangeItemsTable : BillOfManufacturingItemsTable
    {
        public BulkChangeItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Overrides the inherited definition. The inherited columns are kept, the extra columns
        /// below are added, and the table gets its own name, while the inherited TableDescription
        /// and ARCHIVE_TABLE_NAME are still used.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFieldsForTable();
            // The name is fixed to DORBEFEN_BCS2, separate from the inherited items table. It is
            // created without an index.
            var table = new UDOTable(fields, "DORBEFEN_BCS2", TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            // The registered UDO name and code repeat the same literal as the table name above, so
            // renaming means editing all three literals together.
            table.RegisteredUDOName = "DORBEFEN_BCS2";
            table.RegisteredUDOCode = "DORBEFEN_BCS2";
            // Archiving is enabled and points at the archive table name taken from the inherited
            // ARCHIVE_TABLE_NAME member rather than at a name of its own.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        
        /// <summary>
        /// Left empty and not calling the base, so this table attaches no child tables, whatever
        /// the inherited items table would otherwise set up.
        /// </summary>
        protected override void SetChildTables()
        {

        }
        /// <summary>
        /// Returns the inherited column list with eleven columns appended after it. Their position
        /// in the final list therefore depends on how many columns CreateFieldsForTable supplies
        /// first.
        /// </summary>
        private List<IUDOField> GetFieldsForTable()
        {
            var result = this.CreateFieldsForTable();
                //BCComponentType
            var bcComponentTypeField = new UDOTableField();
            bcComponentTypeField.SetName("BCComponentType");
            bcComponentTypeField.SetDescription("BCComponentType");
            bcComponentTypeField.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Two characters wide, exactly the length of the default value "IT" set on the next
            // line.
            bcComponentTypeField.SetEditSize(2);
            bcComponentTypeField.DefaultValue = "IT";

            result.Add(bcComponentTypeField);
                //Base Line Num
            var baseLineNumField = new UDOTableField();
            baseLineNumField.SetName("BCBaseLineNum");
            baseLineNumField.SetDescription("Base LineNum");
            baseLineNumField.SetType(BoFieldTypes.db_Numeric);
            // The only numeric column added here. Every other added column is alphanumeric or
            // memo.
            baseLineNumField.SetEditSize(11);

            result.Add(baseLineNumField);
                //Selected?

            var selectedField = new UDOTableField();
            selectedField.SetName("BCSelected");
            selectedField.SetDescription("BCSelected");
            selectedField.SetType(BoFieldTypes.db_Alpha);
            // One-character flag; new rows get "Y" unless a value is supplied, whereas BCIsNew and
            // BCToDelete below default to "N".
            selectedField.SetEditSize(1);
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

            //Parent BOM

            var bomCodeField = new UDOTableField();
            bomCodeField.SetName("BCBOMCode");
            bomCodeField.SetDescription("BOM Code");
            bomCodeField.SetType(BoFieldTypes.db_Alpha);
            // BOM code and BOM item code are 50 characters wide and the revision 20. BCNewItemCode
            // and BCNewRevision below use the same widths, so a value moved between an old and a
            // new column fits.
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
            var newItemCodeField = new UDOTableField();
            newItemCodeField.SetName("BCNewItemCode");
            newItemCodeField.SetDescription("New ItemCode");
            newItemCodeField.SetType(BoFieldTypes.db_Alpha);
            newItemCodeField.SetEditSize(50);
            result.Add(newItemCodeField);

            var newRevisionCodeField = new UDOTableField();
            newRevisionCodeField.SetName("BCNewRevision");
            newRevisionCodeField.SetDescription("New Revision");
            newRevisionCodeField.SetType(BoFieldTypes.db_Alpha);
            newRevisionCodeField.SetEditSize(20);
            result.Add(newRevisionCodeField);

           
            //changed fields
            var changedFieldsField = new UDOTableField();
            changedFieldsField.SetName("BCChangedFields");
            changedFieldsField.SetDescription("Changed Fields");
            // Memo column with no edit size, unlike every other column added in this method.
            changedFieldsField.SetType(BoFieldTypes.db_Memo);
            result.Add(changedFieldsField);
            return result;
        }
    }
}
