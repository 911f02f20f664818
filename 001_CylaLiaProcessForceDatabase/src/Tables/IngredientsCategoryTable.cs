/*
 * Builds the Ingredients Category user-defined object as a master-data table with code, name and
 * remarks fields, a find list over the same three columns and a unique index on Code.
 * CreateUDOTable calls the three private builders and then sets the object's permission flags and
 * its authorization tree. SetChildTables adds nothing, so the object has no line tables. The class
 * relies on its TableName, UdoCode and ArchiveTableName values for naming.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables
{
    [TableInstall]
    public partial class IngredientsCategoryTable : UDOManager
    {
        public IngredientsCategoryTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // One child authorization is tied to this object's UdoCode and nested under the root
            // authorization set below. Both use bou_FullReadNone.
            List<DocumentAuthorizationInfo> childAuthorizations = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Ingredient Category", "DORBEFEN_IGSET",
                    BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode })
            };

            // The field, find-column and index lists are built fresh on each call. Deletion, find
            // and change logging are switched on, while archive, cancel, close, default form and
            // year transfer are off.
            var retval = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Ingredients Category",
                BoUTBTableType.bott_MasterData, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                    childAuthorizations)
            };

            return retval;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderFields()
        {
            var retval = new List<IUDOField>();

            // Code is text of up to 10 characters; the unique index from GetIndexes keeps it
            // distinct across categories.
            var field = new UDOTableField
            {
                Name = "Code",
                Description = "Category Code",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 10
            };
            retval.Add(field);

            var field2 = new UDOTableField
            {
                Name = "Name",
                Description = "Category name",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 100
            };
            retval.Add(field2);

            // Remarks is a memo field, so it is given no EditSize.
            var field3 = new UDOTableField
            {
                Name = "Remarks",
                Description = "Category remarks",
                Type = BoFieldTypes.db_Memo
            };
            retval.Add(field3);
            return retval;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var retval = new List<IUDOFindColumn>();
            // Each alias is a header field name with a U_ prefix, so renaming a field in
            // GetHeaderFields means changing its alias here as well.
            var findColumn = new UDOFindColumn {
                ColumnAlias = "U_Code",
                ColumnDescription = "Category Code"
            };
            retval.Add(findColumn);

            var findColumn2 = new UDOFindColumn
            {
                ColumnAlias = "U_Name",
                ColumnDescription = "Category Name"
            };
            retval.Add(findColumn2);

            var findColumn3 = new UDOFindColumn
            {
                ColumnAlias = "U_Remarks",
                ColumnDescription = "Category Remarks"
            };
            retval.Add(findColumn3);

            return retval;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            // A single key named Index over the Code column is flagged unique, so two categories
            // can't share a code; the column name must match the header field name.
            var retval = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, "Code")
                {
                    Unique = BoYesNoEnum.tYES
                }
            };
            return retval;
        }
    }
}
