/*
 * Defines the Item Ingredients Data master-data object, with one header record per item code and
 * revision. The header holds description, quantity, unit, template, category, alternative code,
 * energy, remarks and intake code. CreateUDOTable builds the table from the three private
 * builders, registers it, sets its flags and attaches an authorization entry. SetChildTables names
 * six line tables, for ingredients, nutrients, allergens, classifications, certificates and
 * specifications, so each header carries several kinds of child rows.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData
{
    [TableInstall]
    public partial class ItemMasterIngredientDataTable : UDOManager
    {
        public ItemMasterIngredientDataTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The table is registered under UdoCode and TableName straight away; the authorization
            // list is only built afterwards and attached at the end.
            var result = new UDOTable(GetHeaderFields(),
                GetFindColumns(),
                TableName, "Item Ingredients Data",
                BoUTBTableType.bott_MasterData, GetIndexes());
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;
            
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // The entry lists UdoCode but names DORBEFEN_INGRDS as its parent id, whereas
            // AuthorizationUDO below uses CT_ProcessForce as the root.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName,
                "Item Ingredient Master Data",
                "DORBEFEN_INGRDS", BoUPTOptions.bou_FullReadNone, 4, new[] {UdoCode}));

            result.ArchiveTableName = ArchiveTableName;

            // Only deletion, find mode and logging are enabled. Archive, cancel, close, year
            // transfer and default form creation are turned off.
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanClose = BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanYearTransfer = BoYesNoEnum.tNO;

            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorizationInfos);

            return result;
        }

        protected override void SetChildTables()
        {
            // The six child tables are given only as class name strings, in this order, so a
            // renamed class is not caught at compile time.
            ChildTablesClasses.AddRange(new[]
            {
                "ItemMasterIngredientDataIngredientsTable",
                "ItemMasterIngredientDataNutrientsTable",
                "ItemMasterIngredientDataAllergens",
                "ItemMasterIngredientDataClassificationsTable",
                "ItemMasterIngredientDataCertificatesTable",
                "ItemMasterIngredientDataSpecificationsTable"
            });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();
            // ItemCode, at 50 characters, and Revision, at 20 characters, together form the unique
            // index below, so the width of either field limits the keys that can be stored.
            IUDOField field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(50);
            result.Add(field);
            
            IUDOField field2 = new UDOTableField();
            field2.SetName("Revision");
            field2.SetDescription("Item Revision");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetSubType(BoFldSubTypes.st_None);
            field2.SetEditSize(20);
            result.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("Desc");
            field3.SetDescription("Description");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetSubType(BoFldSubTypes.st_None);
            field3.SetEditSize(254);
            result.Add(field3);

            // Quantity is a float field with the quantity sub type and takes no edit size, unlike
            // the alpha fields.
            IUDOField field4 = new UDOTableField();
            field4.SetName("Quantity");
            field4.SetDescription("Quantity");
            field4.SetType(BoFieldTypes.db_Float);
            field4.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field4);

            // AltUoM, IgdTmpl, Category and AltCode are 20-character alpha fields with no sub
            // type. Their values are free text as far as this table definition goes.
            IUDOField field5 = new UDOTableField();
            field5.SetName("AltUoM");
            field5.SetDescription("Alternative UoM");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetSubType(BoFldSubTypes.st_None);
            field5.SetEditSize(20);
            result.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("IgdTmpl");
            field6.SetDescription("Ingredient Tepmlate");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetSubType(BoFldSubTypes.st_None);
            field6.SetEditSize(20);
            result.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("Category");
            field7.SetDescription("Category");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetSubType(BoFldSubTypes.st_None);
            field7.SetEditSize(20);
            result.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("AltCode");
            field8.SetDescription("Alternative Code");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetSubType(BoFldSubTypes.st_None);
            field8.SetEditSize(20);
            result.Add(field8);

            // KCal uses the same float field and quantity sub type as Quantity.
            IUDOField field9 = new UDOTableField();
            field9.SetName("KCal");
            field9.SetDescription("Energy in kcal");
            field9.SetType(BoFieldTypes.db_Float);
            field9.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field9);
            
            IUDOField field10 = new UDOTableField();
            field10.SetName("Remarks");
            field10.SetDescription("Remarks");
            field10.SetType(BoFieldTypes.db_Memo);
            result.Add(field10);
            
            // IntakeCode is declared after Remarks, and the fields are added to the list in
            // declaration order.
            IUDOField field11 = new UDOTableField();
            field11.SetName("IntakeCode");
            field11.SetDescription("Daily Intake Code");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetSubType(BoFldSubTypes.st_None);
            field11.SetEditSize(20);
            result.Add(field11);

            return result;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();
            // Only ItemCode, Revision and Desc are offered as find columns; the other eight header
            // fields are not.
            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_ItemCode");
            findColumn.SetColumnDescription("Item Code");
            result.Add(findColumn);
            
            IUDOFindColumn findColumn2 = new UDOFindColumn();
            findColumn2.SetColumnAlias("U_Revision");
            findColumn2.SetColumnDescription("Revision");
            result.Add(findColumn2);

            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_Desc");
            findColumn3.SetColumnDescription("Description");
            result.Add(findColumn3);
            
            return result;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();
            // The index is unique over ItemCode and Revision together. For example, item A100 may
            // have one record for revision R1 and another for R2, but a second A100/R1 record is
            // not allowed.
            UDOTableKey index = new UDOTableKey("Index", TableName, new[] {"ItemCode","Revision"});
            index.Unique = BoYesNoEnum.tYES;
            result.Add(index);
            return result;
        }
    }
}
