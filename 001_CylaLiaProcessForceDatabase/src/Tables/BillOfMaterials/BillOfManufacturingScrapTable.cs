/*
 * Defines a user-defined master-data-lines table for item lines of a bill of materials, registered
 * under the BOM SCRUPS row-table name and code. CreateUDOTable calls CreateFields for 24 field
 * definitions and wraps them in a UDOTable with archiving turned on. The fields cover an item with
 * its revision and sequence, quantity factors and results, a formula, unit of measure, type,
 * warehouse, five distribution or costing codes, project, yield and cost settings. Unlike the
 * routings table, no key collection is passed, so no unique index is declared here. SetChildTables
 * is empty, so this table has no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Attributes;
using CylaLia.ProcessForce.Database.Costing;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    /// <summary>
    /// Table manager for the SCRUPS row table of a bill of materials; its whole definition comes
    /// from CreateUDOTable and CreateFields.
    /// </summary>
    [TableInstall]
    public class BillOfManufacturingScrapTable : UDOManager
    {
        public BillOfManufacturingScrapTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Fields are built first because the UDOTable constructor takes them as its first
            // argument.
            List<IUDOField> fields = CreateFields();
            // The four-argument constructor takes no key list, so rows here are not held unique by
            // any field combination.
            var table = new UDOTable(fields, TableNames.ROW_TABLE_BOM_SCRUPS_NAME, TableNames.ROW_TABLE_BOM_SCRUPS_DESCRIPTION, BoUTBTableType.bott_MasterDataLines) { RegisteredUDOName = TableNames.ROW_TABLE_BOM_SCRUPS_NAME, RegisteredUDOCode = UDOCodes.ROW_TABLE_BOM_SCRUPS_DEFAULT_CODE };
            // Archiving is enabled, and the next line names the table that archived rows go to.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_ABOM4";
            return table;
        }

        /// <summary>
        /// Returns a new list each call, with the fields in the order they are added below.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // Numeric sequence number, up to 10 digits by edit size.
            var sequence = new UDOTableField();
            sequence.SetName("Sequence");
            sequence.SetDescription("Sequence");
            sequence.SetType(BoFieldTypes.db_Numeric);
            sequence.SetEditSize(10);
            fields.Add(sequence);

            // Item codes allow 50 characters, the same width as BomCode in the routings table.
            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var description = new UDOTableField();
            description.SetName("Description");
            description.SetDescription("Item Description");
            description.SetType(BoFieldTypes.db_Alpha);
            description.SetEditSize(200);
            fields.Add(description);

            var revision = new UDOTableField();
            revision.SetName("Revision");
            revision.SetDescription("Revision");
            revision.SetType(BoFieldTypes.db_Alpha);
            revision.SetEditSize(20);
            fields.Add(revision);

            // Float with the quantity subtype, so the value is handled as a quantity rather than a
            // plain number.
            var factor = new UDOTableField();
            factor.SetName("Factor");
            factor.SetDescription("Factor");
            factor.SetType(BoFieldTypes.db_Float);
            factor.SetSubType(BoFldSubTypes.st_Quantity);
            factor.SetEditSize(50);
            fields.Add(factor);

            var factorDescription = new UDOTableField();
            factorDescription.SetName("FactorDescription");
            factorDescription.SetDescription("Factor Description");
            factorDescription.SetType(BoFieldTypes.db_Alpha);
            factorDescription.SetEditSize(100);
            fields.Add(factorDescription);

            // Quantity, Result and BatchResult share one shape: float, quantity subtype, edit size
            // 30.
            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(30);
            fields.Add(quantity);

            var result = new UDOTableField();
            result.SetName("Result");
            result.SetDescription("Result");
            result.SetType(BoFieldTypes.db_Float);
            result.SetSubType(BoFldSubTypes.st_Quantity);
            result.SetEditSize(30);
            fields.Add(result);

            var batchResult = new UDOTableField();
            batchResult.SetName("BatchResult");
            batchResult.SetDescription("Batch Result");
            batchResult.SetType(BoFieldTypes.db_Float);
            batchResult.SetSubType(BoFldSubTypes.st_Quantity);
            batchResult.SetEditSize(30);
            fields.Add(batchResult);

            // Formula is a memo field, so its text is not limited to a short alpha length.
            var formula = new UDOTableField();
            formula.SetName("Formula");
            formula.SetDescription("Formula");
            formula.SetType(BoFieldTypes.db_Memo);
            formula.SetEditSize(50);
            fields.Add(formula);

            // Unit of measure is stored as text of up to 100 characters.
            var inventoryUoM = new UDOTableField();
            inventoryUoM.SetName("InventoryUoM");
            inventoryUoM.SetDescription("Inventory Unit of Measure");
            inventoryUoM.SetType(BoFieldTypes.db_Alpha);
            inventoryUoM.SetEditSize(100);
            fields.Add(inventoryUoM);

            var type = new UDOTableField();
            type.SetName("Type");
            type.SetDescription("Type");
            type.SetType(BoFieldTypes.db_Alpha);
            type.SetEditSize(15);
            fields.Add(type);

            UDOTableField issueType = new UDOTableField();
            issueType.SetName("IssueType");
            issueType.SetDescription("Issue Type");
            issueType.SetEditSize(15);
            fields.Add(issueType);

            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(remarks);

            // Warehouse code is limited to 8 characters.
            var warehouse = new UDOTableField();
            warehouse.SetName("WhsCode");
            warehouse.SetDescription("Warehouse");
            warehouse.SetType(BoFieldTypes.db_Alpha);
            warehouse.SetEditSize(8);
            fields.Add(warehouse);

            // Five costing-code columns follow with the same 8-character alpha shape; only the
            // first has no number suffix in its name.
            var ocrCode1 = new UDOTableField();
            ocrCode1.SetName("OcrCode");
            ocrCode1.SetDescription("Distribution Rule");
            ocrCode1.SetEditSize(8);
            ocrCode1.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ocrCode1);

            var ocrCode2 = new UDOTableField();
            ocrCode2.SetName("OcrCode2");
            ocrCode2.SetDescription("Costing Code 2");
            ocrCode2.SetEditSize(8);
            ocrCode2.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ocrCode2);

            var ocrCode3 = new UDOTableField();
            ocrCode3.SetName("OcrCode3");
            ocrCode3.SetDescription("Costing Code 3");
            ocrCode3.SetEditSize(8);
            ocrCode3.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ocrCode3);

            var ocrCode4 = new UDOTableField();
            ocrCode4.SetName("OcrCode4");
            ocrCode4.SetDescription("Costing Code 4");
            ocrCode4.SetEditSize(8);
            ocrCode4.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ocrCode4);

            var ocrCode5 = new UDOTableField();
            ocrCode5.SetName("OcrCode5");
            ocrCode5.SetDescription("Costing Code 5");
            ocrCode5.SetEditSize(8);
            ocrCode5.SetType(BoFieldTypes.db_Alpha);
            fields.Add(ocrCode5);

            // Project code is alpha with a 20-character limit.
            var project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetEditSize(20);
            project.SetType(BoFieldTypes.db_Alpha);
            fields.Add(project);

            // From here on, fields are set through property initializers instead of Set method
            // calls; Yield uses the percentage subtype of the float type.
            var Yield = new UDOTableField()
            {
                Name = "Yield",
                Description = "Yield Percentage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Percentage,
                EditSize = 11
            };
            fields.Add(Yield);

            // A one-character alpha field whose declared default is "S", so a row saved without a
            // value gets that letter.
            var CostType = new UDOTableField()
            {
                Name = "CostType",
                Description = "CostType",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "S",
                EditSize = 1
            };
            fields.Add(CostType);

            // Float with the percentage subtype, like Yield.
            var CostPrcnt = new UDOTableField()
            {
                Name = "CostPrcnt",
                Description = "CostPrcnt",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Percentage,
                EditSize = 1
            };
            fields.Add(CostPrcnt);

            // The list goes straight into the UDOTable constructor in CreateUDOTable.
            return fields;
        }

        /// <summary>
        /// Left empty: this table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }
    }
}
