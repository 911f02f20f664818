/*
 * Defines the ingredient daily value object: a master data UDO whose header holds a code, a name
 * and remarks, with its rows kept in the IngredientDailyValueIngredients line table.
 * CreateUDOTable combines the header fields, find columns and unique index from the private
 * helpers, sets the object flags and attaches the authorization group. SetChildTables names the
 * line table class. The flags allow find, delete and logging, and turn off archiving, cancelling,
 * closing, year transfer and default form creation.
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
    public partial class IngredientDailyValueTable : UDOManager
    {
        public IngredientDailyValueTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The authorization entry ties this object to the DORBEFEN_INGRDS group under the Process
            // Force root given below; its ID must stay unique among the entries registered there.
            List<DocumentAuthorizationInfo> docauth = new List<DocumentAuthorizationInfo>();
            docauth.Add(new DocumentAuthorizationInfo(TableName, "Ingredient Daily Value",
                "DORBEFEN_INGRDS", BoUPTOptions.bou_FullReadNone, 2, new string[1] { "DORBEFEN_IdgDV" }));
            // Uses the master data type, unlike the lines type of its child. This constructor also
            // takes find columns and indexes, which the line tables do not pass.
            IUDOTable UDOTable = new UDOTable(GetHeaderFields(), GetFindColumns(),
                    TableName, "Ingredient Daily Value", BoUTBTableType.bott_MasterData, GetIndexes());
            UDOTable.RegisteredUDOCode = UdoCode;
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.ArchiveTableName = ArchiveTableName;

            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            // With default form creation off, the object gets no generated form.
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tYES;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Sets the root category CT_ProcessForce with full, read-only and none as the
            // permission choices, and places the docauth entry built above beneath it.
            UDOTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, docauth);
            return UDOTable;
        }

        protected override void SetChildTables()
        {
            // The string equals the class name of the line table defined alongside this one, not a
            // database table name.
            ChildTablesClasses.AddRange(new string[] { "IngredientDailyValueIngredients" });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();

            IUDOField codeField = new UDOTableField();
            codeField.SetName("Code");
            codeField.SetDescription("Daily Value code");
            codeField.SetType(BoFieldTypes.db_Alpha);
            codeField.SetSubType(BoFldSubTypes.st_None);
            codeField.SetEditSize(10);
            fieldsCol.Add(codeField);

            IUDOField nameField = new UDOTableField();
            nameField.SetName("Name");
            nameField.SetDescription("Daily Value name");
            nameField.SetType(BoFieldTypes.db_Alpha);
            nameField.SetSubType(BoFldSubTypes.st_None);
            nameField.SetEditSize(254);
            fieldsCol.Add(nameField);

            IUDOField RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("DailyValue remarks");
            RemarksField.SetType(BoFieldTypes.db_Memo);
            fieldsCol.Add(RemarksField);

            return fieldsCol;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findCols = new List<IUDOFindColumn>();

            IUDOFindColumn col = new UDOFindColumn();
            // Find columns name fields by their database alias: the declared name with the U_
            // prefix that user-defined fields receive. So U_Code refers to the Code field above.
            col.SetColumnAlias("U_Code");
            col.SetColumnDescription("Daily Value code");
            findCols.Add(col);

            col = new UDOFindColumn();
            col.SetColumnAlias("U_Name");
            col.SetColumnDescription("Daily Value name");
            findCols.Add(col);

            col = new UDOFindColumn();
            col.SetColumnAlias("U_Remarks");
            col.SetColumnDescription("Daily Value remarks");
            findCols.Add(col);

            return findCols;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> indexes = new List<IUDOTableKey>();

            // A unique index on Code, so two daily value records cannot share a code. The key name
            // "Index" is also used by the ingredient master data table.
            UDOTableKey index = new UDOTableKey("Index", TableName, new string[] { "Code" });
            index.Unique = BoYesNoEnum.tYES;
            indexes.Add(index);

            return indexes;
        }
    }
}
