/*
 * Defines a master-data-lines user table that extends the inherited routing operations table with
 * nine BC-prefixed columns: a base line number, three one-character flags, the parent BOM code,
 * item code and revision, a new operation code, and a memo of changed fields. CreateUDOTable calls
 * GetFieldsForTable, which appends these to the list from CreateFieldsForTable, and then registers
 * the result under one literal name with archiving enabled. SetChildTables is emptied, so no child
 * tables are attached.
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
    public class BulkChangeOperationsTable : BillOfManufacturingRoutingOperationsTable
    {
        public BulkChangeOperationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Keeps the inherited TableDescription and ARCHIVE_TABLE_NAME but replaces the inherited
        /// name and column list with the ones built here.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFieldsForTable();
            // The name is fixed to DORBEFEN_BCS4 so it differs from the inherited operations table.
            // This table gets no extra index.
            var table = new UDOTable(fields, "DORBEFEN_BCS4", TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);

            // Name and code both reuse the table-name literal, so all three must be edited
            // together to rename the table.
            table.RegisteredUDOName = "DORBEFEN_BCS4";
            table.RegisteredUDOCode = "DORBEFEN_BCS4";

            // Archiving is on and uses the archive table name inherited through
            // ARCHIVE_TABLE_NAME.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        /// <summary>
        /// Overridden without calling the base, so none of the inherited child tables are attached
        /// to this one.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Starts from CreateFieldsForTable and adds nine columns after the inherited ones. Unlike
        /// the bulk-change items table, it has no component-type column.
        /// </summary>
        private List<IUDOField> GetFieldsForTable()
        {
            var result = this.CreateFieldsForTable();

                //Base Line Num
            var baseLineNumField = new UDOTableField();
            baseLineNumField.SetName("BCBaseLineNum");
            baseLineNumField.SetDescription("Base LineNum");
            baseLineNumField.SetType(BoFieldTypes.db_Numeric);
            // Numeric with edit size 11. It is the only numeric column this method adds.
            baseLineNumField.SetEditSize(11);

            result.Add(baseLineNumField);
                //Selected?

            var selectedField = new UDOTableField();
            selectedField.SetName("BCSelected");
            selectedField.SetDescription("Selected");
            selectedField.SetType(BoFieldTypes.db_Alpha);
            selectedField.SetEditSize(1);
            // Defaults to "Y", while BCIsNew and BCToDelete below default to "N".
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
            // The parent BOM code and BOM item code take 50 characters and the revision 20,
            // matching the widths used in the other bulk-change tables.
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
            var newOprCodeField = new UDOTableField();
            newOprCodeField.SetName("BCNewOprCode");
            newOprCodeField.SetDescription("Operation Code");
            newOprCodeField.SetType(BoFieldTypes.db_Alpha);
            // The new operation code is 20 characters wide, narrower than the 50-character BOM
            // code columns above.
            newOprCodeField.SetEditSize(20);
            result.Add(newOprCodeField);

           
            //changed fields
            var changedFieldsField = new UDOTableField();
            changedFieldsField.SetName("BCChangedFields");
            changedFieldsField.SetDescription("Changed Fields");
            // A memo type is given no edit size; every other added column sets one.
            changedFieldsField.SetType(BoFieldTypes.db_Memo);
            result.Add(changedFieldsField);
            return result;
        }
    }
}
