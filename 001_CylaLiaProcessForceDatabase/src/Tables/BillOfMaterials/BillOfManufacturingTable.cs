/*
 * Defines the bill of materials master-data object. Its header is keyed uniquely on item code plus
 * revision. CreateUDOTable gathers the header fields, thirteen find columns, the unique key and
 * one report layout, which is chosen by the connected database type. It places these in a UDOTable
 * along with archive and permission settings. Two authorization entries share one parent: one for
 * the bill itself and one for a separate technology object. SetChildTables lists thirteen child
 * table names that belong to the same object.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to the base class.
        /// </summary>
        public BillOfManufacturingTable(CylaLia.Core.Connection.IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentLayoutInfo> lLayoutInfos = new List<DocumentLayoutInfo>();
            // A SQL connection gets the SQL report file, and any other database type falls back to
            // the HANA file. Both layouts are flagged true and use English, with the same display
            // name.
            if (CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQL)
                lLayoutInfos.Add(new DocumentLayoutInfo("Bill of Materials (System)", "UI\\Reports\\PF_BOM_SQL_EN.rpt", true, BoLanguages.ln_English));
            else
                lLayoutInfos.Add(new DocumentLayoutInfo("Bill of Materials (System)", "UI\\Reports\\PF_BOM_HANA_EN.rpt", true, BoLanguages.ln_English));
            List<DocumentAuthorizationInfo> _authorizations = new List<DocumentAuthorizationInfo>();
            // Both authorizations sit under the same parent "DORBEFEN_BOMS", which is why the header
            // and the technology entry appear together in the permission tree.
            _authorizations.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Bill of Materials", "DORBEFEN_BOMS", BoUPTOptions.bou_FullReadNone, 4, new string[] { OBJECT_CODE }));
            // This entry links the object code DORBEFEN_OBOMTech rather than OBJECT_CODE, so
            // rights on the technology can be granted apart from rights on the bill. Both entries
            // use level 4.
            _authorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_OBOMT", "Bill of Materials Technology", "DORBEFEN_BOMS", BoUPTOptions.bou_FullReadNone,4, new string[] { "DORBEFEN_OBOMTech" }));
            List<IUDOField> mNestedTableFields = CreateFieldsForHeaderTable();

            List<IUDOFindColumn> _findColumns = CreateFindColumnsList();

            List<IUDOTableKey> nestedTableKeys = CreateKeys();
            

            // The fields, find columns and keys are built first because the constructor takes them
            // as arguments.
            IUDOTable BomTable = new UDOTable(mNestedTableFields, _findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData,nestedTableKeys);

            BomTable.RegisteredUDOName = HEADER_TABLE_NAME;
            BomTable.RegisteredUDOCode = OBJECT_CODE;
            BomTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
            // Cancel is the one capability switched off; close, delete, archive, log and year
            // transfer stay available.
            BomTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            BomTable.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
            BomTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tYES;
            BomTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            BomTable.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            BomTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            BomTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tYES;
            // The report type binds the layout list chosen above to OBJECT_CODE, so the SQL or
            // HANA file picked earlier is the one registered.
            BomTable.ReportType = new ReportTypeUDO("BillOfManufacturingReportType", "", OBJECT_CODE, lLayoutInfos);
            BomTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, _authorizations);
            // The archive table name is a literal here rather than a shared constant.
            BomTable.ArchiveTableName = "DORBEFEN_ABOM";
            return BomTable;
        }

        /// <summary>
        /// Builds one unique index named Index over ItemCode and Revision. For example, item A may
        /// exist as revision 01 and as revision 02, but a second A with revision 01 is refused.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var _nestedTableKeys = new List<IUDOTableKey>();
            var _headerKey1 = new UDOTableKey("Index", HEADER_TABLE_NAME, new string[] { "ItemCode", "Revision" });
            _headerKey1.Unique = BoYesNoEnum.tYES;

            _nestedTableKeys.Add(_headerKey1);
            return _nestedTableKeys;
        }

        /// <summary>
        /// Each column alias is a header field name with the U_ prefix. The thirteen columns here
        /// cover the identifying, quantity, warehouse, price and partner fields, so the find dialog
        /// can search on them.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> _findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn FindCoulmnPrimaryKey = new UDOFindColumn();
            FindCoulmnPrimaryKey.SetColumnAlias("Code");
            FindCoulmnPrimaryKey.SetColumnDescription("Code");

            _findColumns.Add(FindCoulmnPrimaryKey);

            IUDOFindColumn FindCoulmnPrimaryKey1 = new UDOFindColumn();
            FindCoulmnPrimaryKey1.SetColumnAlias("U_ItemCode");
            FindCoulmnPrimaryKey1.SetColumnDescription("Item Code");

            _findColumns.Add(FindCoulmnPrimaryKey1);

            IUDOFindColumn FindCoulmnPrimaryKey2 = new UDOFindColumn();
            FindCoulmnPrimaryKey2.SetColumnAlias("U_InventoryUoM");
            FindCoulmnPrimaryKey2.SetColumnDescription("UoM");

            _findColumns.Add(FindCoulmnPrimaryKey2);

            IUDOFindColumn FindCoulmnPrimaryKey3 = new UDOFindColumn();
            FindCoulmnPrimaryKey3.SetColumnAlias("U_Revision");
            FindCoulmnPrimaryKey3.SetColumnDescription("Revision");

            _findColumns.Add(FindCoulmnPrimaryKey3);

            IUDOFindColumn FindCoulmnPrimaryKey4 = new UDOFindColumn();
            FindCoulmnPrimaryKey4.SetColumnAlias("U_Quantity");
            FindCoulmnPrimaryKey4.SetColumnDescription("Quantity");

            _findColumns.Add(FindCoulmnPrimaryKey4);

            IUDOFindColumn FindCoulmnPrimaryKey5 = new UDOFindColumn();
            FindCoulmnPrimaryKey5.SetColumnAlias("U_Factor");
            FindCoulmnPrimaryKey5.SetColumnDescription("Factor");

            _findColumns.Add(FindCoulmnPrimaryKey5);

            IUDOFindColumn FindCoulmnPrimaryKey6 = new UDOFindColumn();
            FindCoulmnPrimaryKey6.SetColumnAlias("U_WhsCode");
            FindCoulmnPrimaryKey6.SetColumnDescription("Warehouse Code");

            _findColumns.Add(FindCoulmnPrimaryKey6);

            IUDOFindColumn FindCoulmnPrimaryKey7 = new UDOFindColumn();
            // The find dialog searches the OccrCode field; OcrCode, which has the same
            // description, is not offered here.
            FindCoulmnPrimaryKey7.SetColumnAlias("U_OccrCode");
            FindCoulmnPrimaryKey7.SetColumnDescription("Distribution Rule");

            _findColumns.Add(FindCoulmnPrimaryKey7);

            IUDOFindColumn FindCoulmnPrimaryKey8 = new UDOFindColumn();
            FindCoulmnPrimaryKey8.SetColumnAlias("U_Price");
            FindCoulmnPrimaryKey8.SetColumnDescription("Price");

            _findColumns.Add(FindCoulmnPrimaryKey8);

            IUDOFindColumn FindCoulmnPrimaryKey9 = new UDOFindColumn();
            FindCoulmnPrimaryKey9.SetColumnAlias("U_Currency");
            FindCoulmnPrimaryKey9.SetColumnDescription("Currency");

            _findColumns.Add(FindCoulmnPrimaryKey9);

            IUDOFindColumn FindCoulmnPrimaryKey10 = new UDOFindColumn();
            FindCoulmnPrimaryKey10.SetColumnAlias("U_Remarks");
            FindCoulmnPrimaryKey10.SetColumnDescription("Remarks");

            _findColumns.Add(FindCoulmnPrimaryKey10);

            IUDOFindColumn FindCoulmnPrimaryKey11 = new UDOFindColumn();
            FindCoulmnPrimaryKey11.SetColumnAlias("U_Description");
            FindCoulmnPrimaryKey11.SetColumnDescription("Item Description");

            _findColumns.Add(FindCoulmnPrimaryKey11);
            IUDOFindColumn FindCoulmnPrimaryKey12 = new UDOFindColumn();

            // BpCode is searchable through U_BpCode, which ties the find list to the field added
            // at the end of the header.
            FindCoulmnPrimaryKey12.SetColumnAlias("U_BpCode");
            FindCoulmnPrimaryKey12.SetColumnDescription("Business Partner Code");

            _findColumns.Add(FindCoulmnPrimaryKey12);
            return _findColumns;
        }

        /// <summary>
        /// Builds the header field list in the order the fields are added. ItemCode and Revision
        /// are flagged as primary key, matching the unique index built in CreateKeys.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> mNestedTableFields = new List<IUDOField>();

            IUDOField nestedTablePrimaryKey = new UDOTableField();
            nestedTablePrimaryKey.SetName("ItemCode");
            nestedTablePrimaryKey.SetDescription("Item Code");
            nestedTablePrimaryKey.SetEditSize(50);
            nestedTablePrimaryKey.SetType(BoFieldTypes.db_Alpha);
            // ItemCode is alpha 50 and is one half of the item and revision key.
            nestedTablePrimaryKey.SetPrimaryKey(true);
            mNestedTableFields.Add(nestedTablePrimaryKey);

            IUDOField Browser = new UDOTableField();
            Browser.SetName("Browser");
            Browser.SetDescription("Field to browse BOMs");
            Browser.SetEditSize(70);
            Browser.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(Browser);

            IUDOField Description = new UDOTableField();
            Description.SetName("Description");
            Description.SetDescription("Item Description");
            Description.SetEditSize(200);
            Description.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(Description);

            IUDOField UoM = new UDOTableField();
            UoM.SetName("InventoryUoM");
            UoM.SetDescription("Unit of Measure");
            UoM.SetEditSize(100);
            UoM.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(UoM);

            IUDOField Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Revision");
            Revision.SetEditSize(20);
            Revision.SetType(BoFieldTypes.db_Alpha);
            // Revision is alpha 20 and the second half of the key, so one item can hold many
            // revisions.
            Revision.SetPrimaryKey(true);
            mNestedTableFields.Add(Revision);

            IUDOField Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Quantity");
            Quantity.SetEditSize(20);
            // Quantity and Factor are floats with the quantity subtype, so they take the system's
            // quantity precision rather than plain float formatting.
            Quantity.SetType(BoFieldTypes.db_Float);
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            mNestedTableFields.Add(Quantity);

            IUDOField Factor = new UDOTableField();
            Factor.SetName("Factor");
            Factor.SetDescription("Factor");
            Factor.SetEditSize(20);
            Factor.SetType(BoFieldTypes.db_Float);
            Factor.SetSubType(BoFldSubTypes.st_Quantity);
            mNestedTableFields.Add(Factor);

            IUDOField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            WhsCode.SetEditSize(8);
            mNestedTableFields.Add(WhsCode);

            IUDOField OccrCode = new UDOTableField();
            OccrCode.SetName("OccrCode");
            OccrCode.SetDescription("Distribution Rule");
            OccrCode.SetType(BoFieldTypes.db_Alpha);
            OccrCode.SetEditSize(8);
            mNestedTableFields.Add(OccrCode);

            IUDOField OcrCode = new UDOTableField();
            OcrCode.SetName("OcrCode");
            OcrCode.SetDescription("Distribution Rule");
            OcrCode.SetType(BoFieldTypes.db_Alpha);
            OcrCode.SetEditSize(8);
            mNestedTableFields.Add(OcrCode);

            // OcrCode2 to OcrCode5 are four costing code fields, each alpha 8 like OcrCode.
            IUDOField OcrCode2 = new UDOTableField();
            OcrCode2.SetName("OcrCode2");
            OcrCode2.SetDescription("Costing Code 2");
            OcrCode2.SetEditSize(8);
            OcrCode2.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(OcrCode2);

            IUDOField OcrCode3 = new UDOTableField();
            OcrCode3.SetName("OcrCode3");
            OcrCode3.SetDescription("Costing Code 3");
            OcrCode3.SetEditSize(8);
            OcrCode3.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(OcrCode3);

            IUDOField OcrCode4 = new UDOTableField();
            OcrCode4.SetName("OcrCode4");
            OcrCode4.SetDescription("Costing Code 4");
            OcrCode4.SetEditSize(8);
            OcrCode4.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(OcrCode4);

            IUDOField OcrCode5 = new UDOTableField();
            OcrCode5.SetName("OcrCode5");
            OcrCode5.SetDescription("Costing Code 5");
            OcrCode5.SetEditSize(8);
            OcrCode5.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(OcrCode5);

            IUDOField Project = new UDOTableField();
            Project.SetName("Project");
            Project.SetDescription("Project");
            Project.SetEditSize(20);
            Project.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(Project);

            IUDOField Price = new UDOTableField();
            Price.SetName("Price");
            Price.SetDescription("Price");
            Price.SetEditSize(20);
            Price.SetType(BoFieldTypes.db_Float);
            // Price uses the price subtype, which sets its display precision.
            Price.SetSubType(BoFldSubTypes.st_Price);
            mNestedTableFields.Add(Price);

            IUDOField PriceList = new UDOTableField();
            PriceList.SetName("PriceList");
            PriceList.SetDescription("Price List");
            PriceList.SetEditSize(10);
            // PriceList is numeric with an edit size of 10, unlike the alpha code fields around
            // it.
            PriceList.SetType(BoFieldTypes.db_Numeric);
            mNestedTableFields.Add(PriceList);

            IUDOField Currency = new UDOTableField();
            Currency.SetName("Currency");
            Currency.SetDescription("Currency");
            Currency.SetEditSize(3);
            // Currency is an alpha field with an edit size of 3, so the size is the limit of
            // what can be stored here.
            Currency.SetType(BoFieldTypes.db_Alpha);
            mNestedTableFields.Add(Currency);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(Remarks);

            IUDOField BatchSize = new UDOTableField();
            BatchSize.SetName("BatchSize");
            BatchSize.SetDescription("Batch Size");
            BatchSize.SetType(BoFieldTypes.db_Float);
            BatchSize.SetSubType(BoFldSubTypes.st_Quantity);
            // BatchSize defaults to 1 when no value is given.
            BatchSize.DefaultValue = "1";
            mNestedTableFields.Add(BatchSize);

            IUDOField ProdType = new UDOTableField();
            ProdType.SetName("ProdType");
            ProdType.SetDescription("Production Type");
            ProdType.SetEditSize(1);
            ProdType.SetType(BoFieldTypes.db_Alpha);
            ProdType.DefaultValue = "I";
            ProdType.ValidValuesMD.Add("I", Translation.GetTranslatedMessage("ProdTypeFieldI"));
            ProdType.ValidValuesMD.Add("E", Translation.GetTranslatedMessage("ProdTypeFieldE"));
            mNestedTableFields.Add(ProdType);
            var lYield = new UDOTableField();
            lYield.SetName("Yield");
            lYield.SetDescription("Yield Percentage");
            lYield.SetType(BoFieldTypes.db_Float);
            lYield.SetSubType(BoFldSubTypes.st_Percentage);
            lYield.SetEditSize(11);
            // Yield is a percentage float that defaults to 100.
            lYield.DefaultValue = "100";
            mNestedTableFields.Add(lYield);
            // The yield, item, scrap, coproduct and instruction fields are all memos and have no
            // edit size, so their length is not capped by a size setting here.
            var lYieldFormula = new UDOTableField();
            lYieldFormula.SetName("YieldFormula");
            lYieldFormula.SetDescription("Yield Formula");
            lYieldFormula.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(lYieldFormula);
            var lItemFormula = new UDOTableField();
            lItemFormula.SetName("ItemFormula");
            lItemFormula.SetDescription("Item Formula");
            lItemFormula.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(lItemFormula);
            var lScrapFormula = new UDOTableField();
            lScrapFormula.SetName("ScrapFormula");
            lScrapFormula.SetDescription("Scrap Formula");
            lScrapFormula.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(lScrapFormula);
            var lCoProductFormula = new UDOTableField();
            lCoProductFormula.SetName("CoproductFormula");
            lCoProductFormula.SetDescription("Coproduct Formula ");
            lCoProductFormula.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(lCoProductFormula);
            var lInstructionsFormula = new UDOTableField();
            lInstructionsFormula.SetName("Instructions");
            lInstructionsFormula.SetDescription("Instructions");
            lInstructionsFormula.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(lInstructionsFormula);
            var lBpCode = new UDOTableField();
            lBpCode.SetName("BpCode");
            lBpCode.SetDescription("Business Partner Code");
            lBpCode.SetType(BoFieldTypes.db_Alpha);
            // BpCode is alpha 15 and is also offered as a find column.
            lBpCode.SetEditSize(15);
            mNestedTableFields.Add(lBpCode);
            return mNestedTableFields;
        }
        protected override void SetChildTables()
        {
            // The list holds plain strings, so the compiler does not check them against any type.
            // A child name must be kept in step by hand if a child class is renamed.
            ChildTablesClasses.AddRange(new string[] {

        "BillOfManufacturingAttachmentsTable",
        "BillOfManufacturingCoProductsTable",
        "BillOfManufacturingFantomyTable" ,
        "BillOfManufacturingItemsTable" ,
         "BillOfManufacturingRoutingOperationInputOutputParametersTable",
         "BillOfManufacturingRoutingOperationInputOutputTable",
         "BillOfManufacturingRoutingOperationProperiesTable",
         "BillOfmanufacturingRoutingOperationResourcePropertiesTable",
         "BillOfManufacturingRoutingOperationResourcesTable",
        "BillOfManufacturingRoutingOperationsTable",
         "BillOfManufacturingRoutingsTable",
        "BillOfManufacturingRoutingOperationRelationsTable",
        "BillOfManufacturingScrapTable"
        }
           );
        }
    }
}
