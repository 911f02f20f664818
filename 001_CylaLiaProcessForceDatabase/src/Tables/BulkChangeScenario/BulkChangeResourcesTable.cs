/*
 * Describes a master-data-lines user table built on the inherited routing operation resources
 * table, adding nine BC-prefixed columns: a base line number, three one-character flags, the
 * parent BOM code, item code and revision, a new resource code, and a memo of changed fields.
 * CreateUDOTable gets the columns from GetFieldsForTable, which appends them to the list returned
 * by CreateFieldsForTable, then creates the table under one literal name and registers it as a UDO
 * with archiving enabled. SetChildTables is left empty, so this table attaches no children.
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
    public class BulkChangeResourcesTable : BillOfManufacturingRoutingOperationResourcesTable
    {
        public BulkChangeResourcesTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Overrides the inherited definition but still takes TableDescription and
        /// ARCHIVE_TABLE_NAME from the base class.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFieldsForTable();
            // The table and UDO name are fixed to DORBEFEN_BCS5 instead of the inherited name, so
            // this table does not collide with the inherited resources table. No index list is
            // passed.
            var table = new UDOTable(fields, "DORBEFEN_BCS5", TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);

            // Registered UDO name and code are the same literal as the table name, so a rename has
            // to touch all three places.
            table.RegisteredUDOName = "DORBEFEN_BCS5";
            table.RegisteredUDOCode = "DORBEFEN_BCS5";
            // Archiving is switched on and directed to the inherited archive table name.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        /// <summary>
        /// Empty override with no base call, so the inherited resources table's child tables are
        /// not set up here.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        /// <summary>
        /// Returns the inherited columns followed by nine added ones in a fixed order. The layout
        /// matches the operations and routings bulk-change tables except for the new-value column.
        /// </summary>
        private List<IUDOField> GetFieldsForTable()
        {
            var result = this.CreateFieldsForTable();

                //Base Line Num
            var baseLineNumField = new UDOTableField();
            baseLineNumField.SetName("BCBaseLineNum");
            baseLineNumField.SetDescription("Base LineNum");
            baseLineNumField.SetType(BoFieldTypes.db_Numeric);
            // Numeric, edit size 11; this is the only added column that is not alphanumeric or
            // memo.
            baseLineNumField.SetEditSize(11);

            result.Add(baseLineNumField);
                //Selected?

            var selectedField = new UDOTableField();
            selectedField.SetName("BCSelected");
            selectedField.SetDescription("Selected");
            selectedField.SetType(BoFieldTypes.db_Alpha);
            selectedField.SetEditSize(1);
            // A new row gets "Y" here unless a value is supplied; the two flags below default to
            // "N" instead.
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
            // BOM code and item code are 50 characters wide and the revision 20, the same widths
            // as in the other bulk-change tables.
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
            var newRscCodeField = new UDOTableField();
            newRscCodeField.SetName("BCNewRscCode");
            newRscCodeField.SetDescription("New Resource Code");
            newRscCodeField.SetType(BoFieldTypes.db_Alpha);
            // The new resource code is limited to 20 characters.
            newRscCodeField.SetEditSize(20);
            result.Add(newRscCodeField);

           
            //changed fields
            var changedFieldsField = new UDOTableField();
            changedFieldsField.SetName("BCChangedFields");
            changedFieldsField.SetDescription("Changed Fields");
            // The memo column sets no edit size, unlike each other column this method adds.
            changedFieldsField.SetType(BoFieldTypes.db_Memo);
            result.Add(changedFieldsField);
            return result;
        }
    }
}
