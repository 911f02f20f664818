/*
 * Defines a master-data-lines user table for a bill of manufacturing, named and registered through
 * the ROW_TABLE_BOM_FANTOMY constants declared elsewhere in the class and archived into
 * "DORBEFEN_ABOM5". CreateUDOTable takes its twelve columns from CreateFieldsForTable. The same
 * twelve column names also appear in the co-product table, but this table has no warehouse,
 * costing code, project, yield or cost columns. Some edit sizes also differ between the two
 * tables. SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingFantomyTable : UDOManager
    {
        /// <summary>
        /// Stores the connection through UDOManager; the parameterless constructor below relies on
        /// the base's parameterless constructor instead.
        /// </summary>
        public BillOfManufacturingFantomyTable(IUIDIConnection connection) : base(connection)
        {
        }

        public BillOfManufacturingFantomyTable()
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Overwritten on the next line, so the list passed to UDOTable is never null.
            List<IUDOField> fields = null;

            fields = CreateFieldsForTable();

            var tbl = new UDOTable(fields, ROW_TABLE_BOM_FANTOMY_NAME, ROW_TABLE_BOM_FANTOMY_DESCRIPTION,
                                   BoUTBTableType.bott_MasterDataLines);
            tbl.RegisteredUDOName = ROW_TABLE_BOM_FANTOMY_NAME;
            tbl.RegisteredUDOCode = ROW_TABLE_BOM_FANTOMY_DEFAULT_CODE;
            tbl.CanArchive = BoYesNoEnum.tYES;
            tbl.ArchiveTableName = "DORBEFEN_ABOM5";
            return tbl;
        }

        /// <summary>
        /// Columns are added in a fixed order, each from a new UDOTableField, so setting one never
        /// changes a field already in the list.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var lstFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("Sequence");
            field.SetDescription("Sequence");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            lstFields.Add(field);

            // Factor here is a quantity float with edit size 20, whereas the co-product table
            // gives the same column 50.
            field = new UDOTableField();
            field.SetName("Factor");
            field.SetDescription("Factor");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(20);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Description");
            field.SetDescription("Item Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("FactorDescription");
            field.SetDescription("Factor Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(20);
            lstFields.Add(field);

            // Result and BatchResult share the same definition here: quantity floats with edit
            // size 30.
            field = new UDOTableField();
            field.SetName("Result");
            field.SetDescription("Result");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(30);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("BatchResult");
            field.SetDescription("Batch Result");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(30);
            lstFields.Add(field);

            // Formula is a memo with edit size 250; in the co-product table the same column uses
            // 50.
            field = new UDOTableField();
            field.SetName("Formula");
            field.SetDescription("Formula");
            field.SetType(BoFieldTypes.db_Memo);
            field.SetEditSize(250);
            lstFields.Add(field);


            // Remarks is a memo with no edit size set.
            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("InventoryUoM");
            field.SetDescription("Unit of measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            return lstFields;
        }

        /// <summary>
        /// No child tables are registered for these lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
