/*
 * Defines the user table holding the co-product lines of a bill of manufacturing. CreateUDOTable
 * asks CreateFieldsForTable for the column list and wraps it in a master-data-lines UDOTable. The
 * table is named and registered through constants declared elsewhere in the class and is archived
 * into "DORBEFEN_ABOM3". Its columns cover item identity, formula inputs and results, unit of
 * measure, warehouse, five distribution and costing codes, project, yield and cost settings.
 * SetChildTables adds nothing, so the table has no nested tables of its own.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingCoProductsTable : UDOManager
    {
        /// <summary>
        /// Hands the connection to UDOManager; the parameterless constructor below leaves the base
        /// class to its own parameterless constructor.
        /// </summary>
        public BillOfManufacturingCoProductsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        public BillOfManufacturingCoProductsTable()
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // The null is replaced on the next line, so UDOTable always receives the built list.
            List<IUDOField> fields = null;

            fields = CreateFieldsForTable();

            // bott_MasterDataLines makes this a lines table belonging to a master data object
            // rather than a standalone user table.
            var tbl = new UDOTable(fields, ROW_TABLE_BOM_COPRODUCTS_NAME, ROW_TABLE_BOM_COPRODUCTS_DESCRIPTION,
                                   BoUTBTableType.bott_MasterDataLines);
            tbl.RegisteredUDOName = ROW_TABLE_BOM_COPRODUCTS_NAME;
            tbl.RegisteredUDOCode = ROW_TABLE_BOM_COPRODUCTS_DEFAULT_CODE;
            tbl.CanArchive = BoYesNoEnum.tYES;
            tbl.ArchiveTableName = "DORBEFEN_ABOM3";
            return tbl;
        }

        /// <summary>
        /// Builds the columns in a fixed sequence. Each block creates a fresh UDOTableField, sets
        /// its name, description, type and limits, then adds it. A block that skipped the new
        /// instance would alter the field added just before it.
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
            field.SetName("Description");
            field.SetDescription("Item Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision of Coproducts");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            lstFields.Add(field);

            // Factor, Quantity, Result and BatchResult are all floats with the quantity subtype,
            // but their edit sizes differ: 50, 20, 30 and 30.
            field = new UDOTableField();
            field.SetName("Factor");
            field.SetDescription("Factor of Coproducts");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(50);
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

            field = new UDOTableField();
            field.SetName("Result");
            field.SetDescription("Result of Formula");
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

            field = new UDOTableField();
            field.SetName("Formula");
            field.SetDescription("Formula for Coproducts");
            field.SetType(BoFieldTypes.db_Memo);
            field.SetEditSize(50);
            lstFields.Add(field);


            field = new UDOTableField();
            field.SetName("InventoryUoM");
            field.SetDescription("Unit of measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("IssueType");
            field.SetDescription("Issue Type");
            field.SetEditSize(15);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            lstFields.Add(field);

            field = new UDOTableField();
            // The warehouse column and the five distribution and costing code columns below it are
            // each capped at 8 characters.
            field.SetName("WhsCode");
            field.SetDescription("Warehouse");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode");
            field.SetDescription("Distribution Rule");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode2");
            field.SetDescription("Costing Code 2");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode3");
            field.SetDescription("Costing Code 3");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode4");
            field.SetDescription("Costing Code 4");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode5");
            field.SetDescription("Costing Code 5");
            field.SetEditSize(8);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            // Project is an alphanumeric of up to 20 characters.
            field.SetName("Project");
            field.SetDescription("Project");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            lstFields.Add(field);

            field = new UDOTableField();
            // Yield uses the percentage subtype with an edit size of 11.
            field.SetName("Yield");
            field.SetDescription("Yield Percentage");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            field.SetEditSize(11);
            lstFields.Add(field);

            // CostType is a one-character alphanumeric. Its default "S" is assigned through a cast
            // to the concrete UDOTableField, while every other setting goes through the IUDOField
            // setters.
            field = new UDOTableField();
            field.SetName("CostType");
            field.SetDescription("CostType");
            field.SetType(BoFieldTypes.db_Alpha);
            ((UDOTableField)field).DefaultValue = "S";
            field.SetEditSize(1);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("CostPrcnt");
            field.SetDescription("CostPrcnt");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            field.SetEditSize(1);
            lstFields.Add(field);

            return lstFields;
        }

        /// <summary>
        /// The empty override means the co-product lines table registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
