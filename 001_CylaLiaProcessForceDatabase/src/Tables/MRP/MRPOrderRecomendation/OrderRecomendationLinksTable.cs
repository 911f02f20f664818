/*
 * Declares a master-data lines table. Each row records a source recommendation code against a base
 * document entry, line number and document type, along with an inventory quantity, item, revision,
 * classification, project and five costing codes. Its name, description and registered code come
 * from ROW_TABLE_NAME, ROW_TABLE_DESCRIPTION and ROW_TABLE_DEFAULT_CODE rather than TableName and
 * ObjectCode. It passes no find columns or keys. Only the registration and archive settings are
 * assigned, and every other flag keeps the value the UDOTable constructor gives it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.MRP.MRPOrderRecomendation
{
    [TableInstall(1)]
    public partial class OrderRecomendationLinksTable : UDOManager
    {
        public OrderRecomendationLinksTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// RegisteredUDOName reuses the table name, and the code comes from ROW_TABLE_DEFAULT_CODE.
        /// Logging, find, delete, cancel and close are not assigned here, unlike the forecast and
        /// link tables.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var columns = CreateFields();
            IUDOTable udoTable = new UDOTable(columns, ROW_TABLE_NAME, ROW_TABLE_DESCRIPTION,
                                              BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = ROW_TABLE_NAME;
            udoTable.RegisteredUDOCode = ROW_TABLE_DEFAULT_CODE;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            // The archive table name is a fixed literal, not the ArchiveTableName property the
            // other tables use, so a change to that property does not reach this table.
            udoTable.ArchiveTableName = "DORBEFEN_AMRC1";

            return udoTable;
        }

        /// <summary>
        /// Alpha edit sizes cap text length: 200 for the identifier name, 100 for item code and
        /// revision, 50 for source code and document type, 20 for project, 10 for classification
        /// and 8 for each costing code. The numeric sizes bound the base entry to 10 digits and the
        /// line number to 11.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>();

            // BaseDocEntry and BaseLineNum are numeric, while SourceRecCode and DocType are text.
            IUDOField baseDocEntry = new UDOTableField();
            baseDocEntry.SetName("BaseDocEntry");
            baseDocEntry.SetDescription("DocEntry");
            baseDocEntry.SetType(BoFieldTypes.db_Numeric);
            baseDocEntry.SetEditSize(10);
            fields.Add(baseDocEntry);

            IUDOField identifierName = new UDOTableField();
            identifierName.SetName("IdentifierName");
            identifierName.SetDescription("Document Number");
            identifierName.SetType(BoFieldTypes.db_Alpha);
            identifierName.SetEditSize(200);
            fields.Add(identifierName);

            IUDOField baseLineNum = new UDOTableField();
            baseLineNum.SetName("BaseLineNum");
            baseLineNum.SetDescription("BaseLineNum");
            baseLineNum.SetType(BoFieldTypes.db_Numeric);
            baseLineNum.SetEditSize(11);
            fields.Add(baseLineNum);
            
            var sourceRecommendationCode = new UDOTableField();
            sourceRecommendationCode.SetName("SourceRecCode");
            sourceRecommendationCode.SetDescription("SourceRecommendationCode");
            sourceRecommendationCode.SetType(BoFieldTypes.db_Alpha);
            sourceRecommendationCode.SetEditSize(50);
            fields.Add(sourceRecommendationCode);

            // The field is named InverntoryQty, so queries and code reading this column must use
            // that exact name with the U_ prefix. It is a float with the quantity subtype and an
            // edit size of 10.
            var quantityInInventoryUoM = new UDOTableField();
            quantityInInventoryUoM.SetName("InverntoryQty");
            quantityInInventoryUoM.SetDescription("InverntoryQty");
            quantityInInventoryUoM.SetType(BoFieldTypes.db_Float);
            quantityInInventoryUoM.SetSubType(BoFldSubTypes.st_Quantity);
            quantityInInventoryUoM.SetEditSize(10);
            fields.Add(quantityInInventoryUoM);
          
            var baseDoctyp = new UDOTableField();
            baseDoctyp.SetName("DocType");
            baseDoctyp.SetDescription("DocType");
            baseDoctyp.SetType(BoFieldTypes.db_Alpha);
            baseDoctyp.SetEditSize(50);
            fields.Add(baseDoctyp);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("ItemCode");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(100);
            fields.Add(itemCode);

            // Declares the Revision field, 100 characters, the same width as ItemCode.
            var baseLinenum = new UDOTableField();
            baseLinenum.SetName("Revision");
            baseLinenum.SetDescription("Revision");
            baseLinenum.SetType(BoFieldTypes.db_Alpha);
            baseLinenum.SetEditSize(100);
            fields.Add(baseLinenum);

            var class1 = new UDOTableField();
            class1.SetName("Classification");
            class1.SetDescription("Classification");
            class1.SetType(BoFieldTypes.db_Alpha);
            class1.SetEditSize(10);
            fields.Add(class1);

            var project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetType(BoFieldTypes.db_Alpha);
            project.SetEditSize(20);
            fields.Add(project);

            // OcrCode through OcrCode5 hold the distribution rule and costing codes 2 to 5. Each
            // is 8 characters, the same width as WhsCode in RowsTable.
            var ocrCode1 = new UDOTableField();
            ocrCode1.SetName("OcrCode");
            ocrCode1.SetDescription("Distribution Rule");
            ocrCode1.SetType(BoFieldTypes.db_Alpha);
            ocrCode1.SetEditSize(8);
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

            return fields;
        }

        /// <summary>
        /// Adds nothing to ChildTablesClasses, so this table declares no children.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
