/*
 * Defines the ingredient master data object, the parent of the allergen, classification,
 * certificate and specification line tables. CreateUDOTable joins the header fields, find columns
 * and unique Code index from the private helpers into a master data UDOTable. It sets the same
 * object flags as the daily value object and registers the authorization entry under the Process
 * Force root. SetChildTables lists the four line table classes by name. The header columns Code
 * and UoM have the same widths that the daily value rows use for their ingredient code and unit.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientMasterDataTable : UDOManager
    {
        public IngredientMasterDataTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> docauth = new List<DocumentAuthorizationInfo>();
            // Shares the DORBEFEN_INGRDS group with the daily value object, using ID 4 where that
            // object uses 2, so the two stay distinct.
            docauth.Add(new DocumentAuthorizationInfo(TableName, "Ingredient Master Data",
                "DORBEFEN_INGRDS", BoUPTOptions.bou_FullReadNone, 4, new string[1] { "DORBEFEN_IgdMasterData" }));
            // The header description is the literal "Ingredient master data", not the inherited
            // TableDescription.
            IUDOTable UDOTable = new UDOTable(GetHeaderFields(), GetFindColumns(),
                    TableName, "Ingredient master data", BoUTBTableType.bott_MasterData, GetIndexes());
            UDOTable.RegisteredUDOCode = UdoCode;
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.ArchiveTableName = ArchiveTableName;

            // Archive, cancel, close and year transfer are turned off here, while delete, find and
            // logging stay on, the same combination as the daily value object.
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tYES;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            UDOTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, docauth);
            return UDOTable;
        }

        protected override void SetChildTables()
        {
            // Each name equals a line table class in this folder. IngredientDailyValueIngredients
            // is not listed here because it belongs to the daily value object.
            ChildTablesClasses.AddRange(new string[] { "IngredientAllergenTable", "IngredientClassificationsTable"
            , "IngredientCertificatesTable", "IngredientSpecificationsTable" });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();

            IUDOField codeField = new UDOTableField();
            codeField.SetName("Code");
            codeField.SetDescription("Code");
            codeField.SetType(BoFieldTypes.db_Alpha);
            codeField.SetSubType(BoFldSubTypes.st_None);
            // Ten characters, the same width as IdgCode in the daily value rows, which refer to
            // ingredients by this code.
            codeField.SetEditSize(10);
            fieldsCol.Add(codeField);

            IUDOField altCodeField = new UDOTableField();
            altCodeField.SetName("AltCode");
            altCodeField.SetDescription("Alternative code");
            altCodeField.SetType(BoFieldTypes.db_Alpha);
            altCodeField.SetSubType(BoFldSubTypes.st_None);
            // The alternative code gets the full 254 characters, far wider than Code, and is also
            // offered as a find column.
            altCodeField.SetEditSize(254);
            fieldsCol.Add(altCodeField);

            IUDOField descField = new UDOTableField();
            descField.SetName("Desc");
            descField.SetDescription("Description");
            descField.SetType(BoFieldTypes.db_Alpha);
            descField.SetSubType(BoFldSubTypes.st_None);
            descField.SetEditSize(254);
            fieldsCol.Add(descField);

            IUDOField catField = new UDOTableField();
            catField.SetName("Category");
            catField.SetDescription("Category");
            catField.SetType(BoFieldTypes.db_Alpha);
            catField.SetSubType(BoFldSubTypes.st_None);
            // Category holds a 10-character code rather than a description.
            catField.SetEditSize(10);
            fieldsCol.Add(catField);

            IUDOField uomField = new UDOTableField();
            uomField.SetName("UoM");
            uomField.SetDescription("Unit of Measure");
            uomField.SetType(BoFieldTypes.db_Alpha);
            uomField.SetSubType(BoFldSubTypes.st_None);
            // Twenty characters, the width the daily value rows also use for their Uom column.
            uomField.SetEditSize(20);
            fieldsCol.Add(uomField);

            IUDOField RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            RemarksField.SetType(BoFieldTypes.db_Memo);
            fieldsCol.Add(RemarksField);

            return fieldsCol;
        }

        /// <summary>
        /// Lets users search by code, alternative code or description. Category, unit and remarks
        /// are not find columns.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findCols = new List<IUDOFindColumn>();

            IUDOFindColumn col = new UDOFindColumn();
            col.SetColumnAlias("U_Code");
            col.SetColumnDescription("Ingredient code");
            findCols.Add(col);

            col = new UDOFindColumn();
            col.SetColumnAlias("U_AltCode");
            col.SetColumnDescription("Alternative code");
            findCols.Add(col);

            col = new UDOFindColumn();
            col.SetColumnAlias("U_Desc");
            col.SetColumnDescription("Description");
            findCols.Add(col);

            return findCols;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> indexes = new List<IUDOTableKey>();

            // A unique index on Code, so a second ingredient with an existing code cannot be
            // saved.
            UDOTableKey index = new UDOTableKey("Index", TableName, new string[] { "Code" });
            index.Unique = BoYesNoEnum.tYES;
            indexes.Add(index);

            return indexes;
        }
    }
}
