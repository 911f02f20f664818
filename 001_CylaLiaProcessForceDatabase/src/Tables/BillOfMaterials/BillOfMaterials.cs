/*
 * Defines four SAP Business One user-defined lines tables for bill-of-manufacturing data by
 * overriding the UDOManager hooks. Each manager builds a list of UDOTableField definitions. It
 * passes that list, with a name, a description and the bott_MasterDataLines table type, to a
 * UDOTable, then sets the registered UDO name and code and turns on archiving into a named archive
 * table. The two routing input/output managers also pass a unique composite key built by
 * CreateKeysCollection, whose column names must match field names defined in the same class.
 * SetChildTables is left empty in all four, so none of them declares child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;
using CylaLia.ProcessForce.Database;


namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingItemsTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; this class keeps no state of its own, and
        /// all table shape comes from the overrides below.
        /// </summary>
        public BillOfManufacturingItemsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Builds the item-lines table from CreateFieldsForTable's list. ROW_TABLE_BOM_ITEMS_NAME
        /// serves as both the table name and the registered UDO name, so the table and the
        /// registered object share one identifier. Archiving is switched on, targeting the
        /// DORBEFEN_ABOM1 table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var createFieldsForTable = CreateFieldsForTable();

            var tbl = new UDOTable(createFieldsForTable, ROW_TABLE_BOM_ITEMS_NAME, ROW_TABLE_BOM_ITEMS_DESCRIPTION, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = ROW_TABLE_BOM_ITEMS_NAME,
                RegisteredUDOCode = ROW_TABLE_BOM_ITEMS_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM1"
            };
            return tbl;
        }

        /// <summary>
        /// Returns a new list on each call, holding 28 field definitions in the order they are
        /// added. It is protected, so derived classes can call it. Every field follows the same
        /// steps (create, name, describe, type, size, add), and a field that is never added to the
        /// list never reaches UDOTable.
        /// </summary>
        protected List<IUDOField> CreateFieldsForTable()
        {
            var list = new List<IUDOField>();

            var fld1 = new UDOTableField();
            fld1.SetName("Sequence");
            fld1.SetDescription("Sequence");
            // Sequence is the only numeric field in this list apart from PriceList; both have an
            // edit size of 10.
            fld1.SetType(BoFieldTypes.db_Numeric);
            fld1.SetEditSize(10);
            list.Add(fld1);

            var fld2 = new UDOTableField();
            fld2.SetName("ItemCode");
            fld2.SetDescription("ItemCode");
            // ItemCode allows 50 characters, the same width the routing input/output table uses
            // for its own ItemCode.
            fld2.SetType(BoFieldTypes.db_Alpha);
            fld2.SetEditSize(50);
            list.Add(fld2);

            var fldItemDescription = new UDOTableField();
            fldItemDescription.SetName("Description");
            fldItemDescription.SetDescription("Item Description");
            fldItemDescription.SetType(BoFieldTypes.db_Alpha);
            // The item description gets the widest alpha column in this table, 200 characters,
            // against 50 for ItemCode.
            fldItemDescription.SetEditSize(200);
            list.Add(fldItemDescription);

            var fldRevision = new UDOTableField();
            fldRevision.SetName("Revision");
            fldRevision.SetDescription("Revision");
            fldRevision.SetType(BoFieldTypes.db_Alpha);
            fldRevision.SetEditSize(20);
            list.Add(fldRevision);

            var fld3 = new UDOTableField();
            fld3.SetName("FactorDescription");
            fld3.SetDescription("FactorDescription");
            fld3.SetType(BoFieldTypes.db_Alpha);
            fld3.SetEditSize(50);
            list.Add(fld3);

            var fld4 = new UDOTableField();
            fld4.SetName("Factor");
            fld4.SetDescription("Factor");
            // Factor, Quantity, Result and BatchResult are all floats with the st_Quantity
            // subtype. Factor and Quantity have an edit size of 20, while Result and BatchResult
            // get 30.
            fld4.SetType(BoFieldTypes.db_Float);
            fld4.SetSubType(BoFldSubTypes.st_Quantity);
            fld4.SetEditSize(20);
            list.Add(fld4);

            var fld5 = new UDOTableField();
            fld5.SetName("Quantity");
            fld5.SetDescription("Quantity");
            fld5.SetType(BoFieldTypes.db_Float);
            fld5.SetSubType(BoFldSubTypes.st_Quantity);
            fld5.SetEditSize(20);
            list.Add(fld5);

            var fld6 = new UDOTableField();
            fld6.SetName("Result");
            fld6.SetDescription("Result");
            fld6.SetType(BoFieldTypes.db_Float);
            fld6.SetSubType(BoFldSubTypes.st_Quantity);
            fld6.SetEditSize(30);
            list.Add(fld6);

            var fldBatchResult = new UDOTableField();
            fldBatchResult.SetName("BatchResult");
            fldBatchResult.SetDescription("Batch Result");
            fldBatchResult.SetType(BoFieldTypes.db_Float);
            fldBatchResult.SetSubType(BoFldSubTypes.st_Quantity);
            fldBatchResult.SetEditSize(30);
            list.Add(fldBatchResult);

            var fld7 = new UDOTableField();
            fld7.SetName("Formula");
            fld7.SetDescription("Formula");
            // Formula is a memo field that still sets an edit size of 250. Remarks below is a memo
            // field with no edit size set.
            fld7.SetType(BoFieldTypes.db_Memo);
            fld7.SetEditSize(250);
            list.Add(fld7);

            var fld8 = new UDOTableField();
            fld8.SetName("InventoryUoM");
            fld8.SetDescription("Unit of measure");
            fld8.SetType(BoFieldTypes.db_Alpha);
            fld8.SetEditSize(100);
            list.Add(fld8);

            var fld9 = new UDOTableField();
            fld9.SetName("ScrapPercentage");
            fld9.SetDescription("ScrapPercentage");
            fld9.SetType(BoFieldTypes.db_Float);
            // ScrapPercentage and Yield share one shape: a float with the st_Percentage subtype
            // and an edit size of 11.
            fld9.SetSubType(BoFldSubTypes.st_Percentage);
            fld9.SetEditSize(11);
            list.Add(fld9);

            var fld10 = new UDOTableField();
            fld10.SetName("IssueType");
            fld10.SetDescription("Issue Type");
            // IssueType is given a name, description and edit size of 15, but SetType is not
            // called for it.
            fld10.SetEditSize(15);
            list.Add(fld10);

            var fldRemarks = new UDOTableField();
            fldRemarks.SetName("Remarks");
            fldRemarks.SetDescription("Remarks");
            fldRemarks.SetType(BoFieldTypes.db_Memo);
            list.Add(fldRemarks);

            var fldWarehouse = new UDOTableField();
            fldWarehouse.SetName("WhsCode");
            fldWarehouse.SetDescription("Warehouse");
            fldWarehouse.SetType(BoFieldTypes.db_Alpha);
            // WhsCode holds at most 8 characters, the same width used for the distribution rule
            // and costing code columns below.
            fldWarehouse.SetEditSize(8);
            list.Add(fldWarehouse);

            var fldPrice = new UDOTableField();
            fldPrice.SetName("Price");
            fldPrice.SetDescription("Price");
            fldPrice.SetEditSize(20);
            fldPrice.SetType(BoFieldTypes.db_Float);
            // Price uses the st_Price subtype, unlike the other floats here, which use st_Quantity
            // or st_Percentage. The edit size is set before the type for this field and the next
            // few; the other fields set the type first.
            fldPrice.SetSubType(BoFldSubTypes.st_Price);
            list.Add(fldPrice);

            var fldPriceList = new UDOTableField();
            fldPriceList.SetName("PriceList");
            fldPriceList.SetDescription("Price List");
            fldPriceList.SetEditSize(10);
            fldPriceList.SetType(BoFieldTypes.db_Numeric);
            list.Add(fldPriceList);

            var fldCurrency = new UDOTableField();
            fldCurrency.SetName("Currency");
            fldCurrency.SetDescription("Currency");
            // Currency holds at most three characters.
            fldCurrency.SetEditSize(3);
            fldCurrency.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldCurrency);

            var fldOccrCode = new UDOTableField();
            // OccrCode, OcrCode and OcrCode2 through OcrCode5 are six alpha columns with the same
            // 8-character width. They differ only in name and description.
            fldOccrCode.SetName("OccrCode");
            fldOccrCode.SetDescription("Distribution Rule");
            fldOccrCode.SetEditSize(8);
            fldOccrCode.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOccrCode);

            var fldOcrCode = new UDOTableField();
            fldOcrCode.SetName("OcrCode");
            fldOcrCode.SetDescription("Distribution Rule");
            fldOcrCode.SetEditSize(8);
            fldOcrCode.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOcrCode);

            var fldOcrCode2 = new UDOTableField();
            fldOcrCode2.SetName("OcrCode2");
            fldOcrCode2.SetDescription("Costing Code 2");
            fldOcrCode2.SetEditSize(8);
            fldOcrCode2.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOcrCode2);

            var fldOcrCode3 = new UDOTableField();
            fldOcrCode3.SetName("OcrCode3");
            fldOcrCode3.SetDescription("Costing Code 3");
            fldOcrCode3.SetEditSize(8);
            fldOcrCode3.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOcrCode3);

            var fldOcrCode4 = new UDOTableField();
            fldOcrCode4.SetName("OcrCode4");
            fldOcrCode4.SetDescription("Costing Code 4");
            fldOcrCode4.SetEditSize(8);
            fldOcrCode4.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOcrCode4);

            var fldOcrCode5 = new UDOTableField();
            fldOcrCode5.SetName("OcrCode5");
            fldOcrCode5.SetDescription("Costing Code 5");
            fldOcrCode5.SetEditSize(8);
            fldOcrCode5.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldOcrCode5);

            var fldProject = new UDOTableField();
            fldProject.SetName("Project");
            fldProject.SetDescription("Project");
            // Project allows 20 characters, matching the width of Revision in this table.
            fldProject.SetEditSize(20);
            fldProject.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldProject);

            var subRecepitItem = new UDOTableField();
            subRecepitItem.SetName("SubRecepitItem");
            subRecepitItem.SetDescription("Subcontract Item");
            subRecepitItem.SetEditSize(1);
            subRecepitItem.SetType(BoFieldTypes.db_Alpha);
            // This is a one-character alpha field with a default of "N", so a line saved without a
            // value for it holds "N".
            subRecepitItem.DefaultValue = "N";
            list.Add(subRecepitItem);

            var fldYield = new UDOTableField();
            fldYield.SetName("Yield");
            fldYield.SetDescription("Yield Percentage");
            fldYield.SetType(BoFieldTypes.db_Float);
            fldYield.SetSubType(BoFldSubTypes.st_Percentage);
            fldYield.SetEditSize(11);
            list.Add(fldYield);

            var fldBinCode = new UDOTableField();
            fldBinCode.SetName("BinCode");
            fldBinCode.SetDescription("BinCode");
            // BinCode is a 100-character alpha field, the same width as InventoryUoM.
            fldBinCode.SetEditSize(100);
            fldBinCode.SetType(BoFieldTypes.db_Alpha);
            list.Add(fldBinCode);

            return list;
        }

        /// <summary>
        /// Left empty, so the item-lines table registers no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }

    /// <summary>
    /// This manager registers the operation-binding lines table, which archives to DORBEFEN_ABOM6. It
    /// adds no fields of its own beyond those the table type provides.
    /// </summary>
    public partial class BillOfManufacturingOperationBind : UDOManager
    {
        public BillOfManufacturingOperationBind(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Uses the same construction as the item-lines manager, but with the OPERATIONBIND name,
        /// description and default-code constants. The table type is also bott_MasterDataLines.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var createFieldsForTable = CreateFieldsForTable();

            var tbl = new UDOTable(createFieldsForTable, ROW_TABLE_BOM_OPERATIONBIND_NAME, ROW_TABLE_BOM_OPERATIONBIND_DESCRIPTION, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = ROW_TABLE_BOM_OPERATIONBIND_NAME,
                RegisteredUDOCode = ROW_TABLE_BOM_OPERATIONBIND_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM6"
            };
            return tbl;
        }
        /// <summary>
        /// Returns a new, empty list on each call. A field added here would reach UDOTable through
        /// CreateUDOTable, just as the item table's fields do.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var list = new List<IUDOField>();

            return list;
        }

        protected override void SetChildTables()
        {
        }
    }

    [TableInstall]
    public partial class BillOfManufacturingRoutingOperationInputOutputParametersTable : UDOManager
    { 
        /// <summary>
        /// Only forwards the connection to UDOManager; the table shape comes from CreateUDOTable
        /// and its helpers.
        /// </summary>
        public BillOfManufacturingRoutingOperationInputOutputParametersTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Empty, so this parameters table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        /// <summary>
        /// Returns 13 field definitions. The first seven (BomCode through PrpCode) are the columns
        /// named by the unique key in CreateKeysCollection. Renaming any of them here without
        /// changing the key's column list would leave the key pointing at a name that does not
        /// exist.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var list = new List<IUDOField>();

            var fldBomCode = new UDOTableField();
            fldBomCode.SetName("BomCode");
            fldBomCode.SetDescription("BOM Code");
            fldBomCode.SetType(BoFieldTypes.db_Alpha);
            fldBomCode.SetEditSize(50);
            list.Add(fldBomCode);

            var fldRevCode = new UDOTableField();
            fldRevCode.SetName("RevCode");
            fldRevCode.SetDescription("Revision Code");
            fldRevCode.SetType(BoFieldTypes.db_Alpha);
            fldRevCode.SetEditSize(20);
            list.Add(fldRevCode);

            var fldRtgCode = new UDOTableField();
            fldRtgCode.SetName("RtgCode");
            fldRtgCode.SetDescription("Routing Code");
            fldRtgCode.SetType(BoFieldTypes.db_Alpha);
            fldRtgCode.SetEditSize(20);
            list.Add(fldRtgCode);

            var fldRtgOprCode = new UDOTableField();
            fldRtgOprCode.SetName("RtgOprCode");
            fldRtgOprCode.SetDescription("Routing-Operation Code");
            // RtgOprCode and IOOprCode are numeric with size 10, while the other key columns are
            // alpha. A key lookup therefore compares these two as numbers.
            fldRtgOprCode.SetType(BoFieldTypes.db_Numeric);
            fldRtgOprCode.SetEditSize(10);
            list.Add(fldRtgOprCode);

            var fldOprCode = new UDOTableField();
            fldOprCode.SetName("OprCode");
            fldOprCode.SetDescription("Operation Code");
            fldOprCode.SetType(BoFieldTypes.db_Alpha);
            fldOprCode.SetEditSize(20);
            list.Add(fldOprCode);

            var fldIOOprCode = new UDOTableField();
            fldIOOprCode.SetName("IOOprCode");
            fldIOOprCode.SetDescription("IO Code");
            fldIOOprCode.SetType(BoFieldTypes.db_Numeric);
            fldIOOprCode.SetEditSize(10);
            list.Add(fldIOOprCode);

            var fldPrpCode = new UDOTableField();
            fldPrpCode.SetName("PrpCode");
            fldPrpCode.SetDescription("Property Code");
            fldPrpCode.SetType(BoFieldTypes.db_Alpha);
            fldPrpCode.SetEditSize(20);
            list.Add(fldPrpCode);

            var fldPrpConType = new UDOTableField();
            fldPrpConType.SetName("PrpConType");
            fldPrpConType.SetDescription("Condition Type");
            fldPrpConType.SetType(BoFieldTypes.db_Alpha);
            fldPrpConType.SetEditSize(2);
            // PrpConType is limited to the values ConditionTypes.ValidValues returns. Its edit
            // size of 2 means each of those values must fit in two characters.
            fldPrpConType.ValidValuesMD = ConditionTypes.ValidValues();
            list.Add(fldPrpConType);

            var fldPrpConValue = new UDOTableField();
            fldPrpConValue.SetName("PrpConValue");
            fldPrpConValue.SetDescription("Condition Value");
            fldPrpConValue.SetType(BoFieldTypes.db_Float);
            fldPrpConValue.SetSubType(BoFldSubTypes.st_Quantity);
            fldPrpConValue.SetEditSize(20);
            list.Add(fldPrpConValue);

            // PrpConValueTo has exactly the same float, st_Quantity, size-20 shape as PrpConValue,
            // so both can hold values at the same precision.
            var fldPrpConValueTo = new UDOTableField();
            fldPrpConValueTo.SetName("PrpConValueTo");
            fldPrpConValueTo.SetDescription("Condition Value To");
            fldPrpConValueTo.SetType(BoFieldTypes.db_Float);
            fldPrpConValueTo.SetSubType(BoFldSubTypes.st_Quantity);
            fldPrpConValueTo.SetEditSize(20);
            list.Add(fldPrpConValueTo);

            var fldUoM = new UDOTableField();
            fldUoM.SetName("UnitOfMeasure");
            fldUoM.SetDescription("Unit of Measure");
            fldUoM.SetType(BoFieldTypes.db_Alpha);
            fldUoM.SetEditSize(20);
            list.Add(fldUoM);

            var fldWordCode = new UDOTableField();
            fldWordCode.SetName("WordCode");
            fldWordCode.SetDescription("Word Code");
            fldWordCode.SetType(BoFieldTypes.db_Alpha);
            // WordCode is a 100-character alpha field, five times the width of the 20-character
            // code columns above.
            fldWordCode.SetEditSize(100);
            list.Add(fldWordCode);

            var fldRemarks = new UDOTableField();
            fldRemarks.SetName("Remarks");
            fldRemarks.SetDescription("Remarks");
            fldRemarks.SetType(BoFieldTypes.db_Memo);
            list.Add(fldRemarks);
            return list;
        }

        /// <summary>
        /// Builds one unique key named "Index" over seven columns. For example, two rows that share
        /// BomCode, RevCode, RtgCode, RtgOprCode, OprCode and IOOprCode but differ in PrpCode are
        /// both allowed. A second row that also repeats PrpCode is rejected.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var list = new List<IUDOTableKey>();
            // The key is built against TableName, the same member CreateUDOTable passes as the
            // table name, so the key lands on the table being created.
            var _IndexUDOTableKey = new UDOTableKey("Index", TableName, new string[] { "BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode", "IOOprCode", "PrpCode" });
            _IndexUDOTableKey.Unique = BoYesNoEnum.tYES;
            list.Add(_IndexUDOTableKey);

            return list;
        }

        /// <summary>
        /// Unlike the item and operation-bind managers, this one takes its name, description and
        /// code from the TableName, TableDescription and ObjectCode members rather than ROW_TABLE
        /// constants. It passes CreateKeysCollection's result as the fifth UDOTable argument.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var createFieldsForTable = CreateFieldsForTable();

            var tbl = new UDOTable(createFieldsForTable, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM15"
            };
            return tbl;
        }
    }
    [TableInstall]
    public partial class BillOfManufacturingRoutingOperationInputOutputTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; this class holds no fields.
        /// </summary>
        public BillOfManufacturingRoutingOperationInputOutputTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// Empty, so the input/output table declares no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        /// <summary>
        /// Returns 14 field definitions. The first six repeat the parameters table's leading
        /// columns with the same types and sizes, so a row here and its parameter rows can be
        /// matched on those six values.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var list = new List<IUDOField>();

            var fldBomCode = new UDOTableField();
            fldBomCode.SetName("BomCode");
            fldBomCode.SetDescription("BOM Code");
            fldBomCode.SetType(BoFieldTypes.db_Alpha);
            fldBomCode.SetEditSize(50);
            list.Add(fldBomCode);

            var fldRevCode = new UDOTableField();
            fldRevCode.SetName("RevCode");
            fldRevCode.SetDescription("Revision Code");
            fldRevCode.SetType(BoFieldTypes.db_Alpha);
            fldRevCode.SetEditSize(20);
            list.Add(fldRevCode);

            var fldRtgCode = new UDOTableField();
            fldRtgCode.SetName("RtgCode");
            fldRtgCode.SetDescription("Routing Code");
            fldRtgCode.SetType(BoFieldTypes.db_Alpha);
            fldRtgCode.SetEditSize(20);
            list.Add(fldRtgCode);

            var fldRtgOprCode = new UDOTableField();
            fldRtgOprCode.SetName("RtgOprCode");
            fldRtgOprCode.SetDescription("Routing-Operation Code");
            fldRtgOprCode.SetType(BoFieldTypes.db_Numeric);
            fldRtgOprCode.SetEditSize(10);
            list.Add(fldRtgOprCode);

            var fldOprCode = new UDOTableField();
            fldOprCode.SetName("OprCode");
            fldOprCode.SetDescription("Operation Code");
            fldOprCode.SetType(BoFieldTypes.db_Alpha);
            fldOprCode.SetEditSize(20);
            list.Add(fldOprCode);

            var fldIOOprCode = new UDOTableField();
            fldIOOprCode.SetName("IOOprCode");
            fldIOOprCode.SetDescription("IO Code");
            fldIOOprCode.SetType(BoFieldTypes.db_Numeric);
            fldIOOprCode.SetEditSize(10);
            list.Add(fldIOOprCode);

            var fldItemCode = new UDOTableField();
            fldItemCode.SetName("ItemCode");
            fldItemCode.SetDescription("Item Code");
            fldItemCode.SetType(BoFieldTypes.db_Alpha);
            fldItemCode.SetEditSize(50);
            list.Add(fldItemCode);

            var fldItemRevision = new UDOTableField();
            fldItemRevision.SetName("ItemRevision");
            fldItemRevision.SetDescription("Item Revision");
            fldItemRevision.SetType(BoFieldTypes.db_Alpha);
            fldItemRevision.SetEditSize(20);
            list.Add(fldItemRevision);

            var fldDirection = new UDOTableField();
            fldDirection.SetName("Direction");
            fldDirection.SetDescription("Direction");
            fldDirection.SetType(BoFieldTypes.db_Alpha);
            // Direction is a single-character alpha field with no default. Contrast InTimeCalc
            // below, which defaults to "N".
            fldDirection.SetEditSize(1);
            list.Add(fldDirection);

            var fldItemType = new UDOTableField();
            fldItemType.SetName("ItemType");
            fldItemType.SetDescription("Item Type");
            fldItemType.SetType(BoFieldTypes.db_Alpha);
            // ItemType holds up to two characters.
            fldItemType.SetEditSize(2);
            list.Add(fldItemType);

            var fldBaseLine = new UDOTableField();
            fldBaseLine.SetName("BaseLine");
            fldBaseLine.SetDescription("Base Line");
            // BaseLine is a numeric field with size 10, the same shape as RtgOprCode and
            // IOOprCode.
            fldBaseLine.SetType(BoFieldTypes.db_Numeric);
            fldBaseLine.SetEditSize(10);
            list.Add(fldBaseLine);

            var fldInTimeCalc = new UDOTableField();
            fldInTimeCalc.SetName("InTimeCalc");
            fldInTimeCalc.SetDescription("Used in Time Calculation");
            fldInTimeCalc.SetType(BoFieldTypes.db_Alpha);
            fldInTimeCalc.SetEditSize(1);
            // Rows saved without a value for InTimeCalc get "N".
            fldInTimeCalc.DefaultValue = "N";
            list.Add(fldInTimeCalc);

            var fldQuantity = new UDOTableField();
            fldQuantity.SetName("Quantity");
            fldQuantity.SetDescription("Quantity");
            fldQuantity.SetType(BoFieldTypes.db_Float);
            fldQuantity.SetSubType(BoFldSubTypes.st_Quantity);
            // Quantity and Ratio are floats with the st_Quantity subtype and an edit size of 10,
            // narrower than the 20 used for Quantity in the item table.
            fldQuantity.SetEditSize(10);
            list.Add(fldQuantity);

            var fldRatio = new UDOTableField();
            fldRatio.SetName("Ratio");
            fldRatio.SetDescription("Ratio");
            fldRatio.SetType(BoFieldTypes.db_Float);
            fldRatio.SetSubType(BoFldSubTypes.st_Quantity);
            fldRatio.SetEditSize(10);
            list.Add(fldRatio);
            return list;
        }

        /// <summary>
        /// The unique key covers six columns, leaving out PrpCode. So each combination of BomCode,
        /// RevCode, RtgCode, RtgOprCode, OprCode and IOOprCode appears at most once here. For
        /// example, IOOprCode 1 and 2 under the same operation are separate rows, while a second
        /// row with IOOprCode 1 is rejected.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var list = new List<IUDOTableKey>();
            var _IndexUDOTableKey = new UDOTableKey("Index", TableName, new string[] { "BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode", "IOOprCode" });
            _IndexUDOTableKey.Unique = BoYesNoEnum.tYES;
            list.Add(_IndexUDOTableKey);

            return list;
        }

        /// <summary>
        /// Built the same way as the parameters table, using TableName, TableDescription,
        /// ObjectCode and the six-column key. Archiving targets DORBEFEN_ABOM14.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var createFieldsForTable = CreateFieldsForTable();

            var tbl = new UDOTable(createFieldsForTable, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_ABOM14"
            };
            return tbl;
        }
    }
}
