/*
 * Defines the allergen master-data object. CreateUDOTable combines the header fields, the find
 * columns and a unique index on Code into a bott_MasterData table, sets which operations users may
 * perform, and attaches an authorization entry so access can be granted to each user. The three
 * fields (code, description and memo remarks) are mirrored by three find columns. Their aliases
 * carry the U_ prefix that SAP Business One adds to user-defined fields. Find, delete and logging
 * are enabled, while archive, cancel, close, default form and year transfer are disabled.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Allergens
{
    [TableInstall]
    public partial class AllergenTable:UDOManager
    {
        public AllergenTable(IUIDIConnection connection):base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The list built here is passed, together with its own id, label and option set, to
            // the AuthorizationUDO assigned below.
            var authorizations = new List<DocumentAuthorizationInfo>();


            // Access to allergens is granted per user through authorization DORBEFEN_IGSET, with
            // full, read or none as the options.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, "Allergen", "DORBEFEN_IGSET",BoUPTOptions.bou_FullReadNone, 4, UdoCode));

            // The helper methods run inside the constructor call, so fields, find columns and
            // indexes are all ready before the object settings are applied. CanArchive is tNO even
            // though an ArchiveTableName is still set.
            IUDOTable table =
                new UDOTable(GetHeaderFields(), GetFindColumns(), TableName,TableDescription,BoUTBTableType.bott_MasterData, GetIndexes())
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
                    Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations)
                };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> headerFields = new List<IUDOField>();
           
            // Code is limited to 10 characters, and the unique index from GetIndexes rejects a
            // second row with the same code.
            IUDOField codeField = new UDOTableField
            { 
                Description = "Allergen Code",
                Name = "Code",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 10
            };
            headerFields.Add(codeField);

            IUDOField nameField = new UDOTableField
            {
                Description = "Allergen description",
                Name = "Name",
                Type = BoFieldTypes.db_Alpha,
                SubType = BoFldSubTypes.st_None,
                EditSize = 100
            };
            headerFields.Add(nameField);

            // A memo field takes no EditSize, so remarks have no fixed length limit.
            IUDOField IsMandatoryField = new UDOTableField()
            {
                Description = "Allergen remarks",
                Name = "Remarks",
                Type = BoFieldTypes.db_Memo
            };
            headerFields.Add(IsMandatoryField);

            return headerFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            // Each alias must equal the name of a field in GetHeaderFields prefixed with U_. If a
            // field is renamed without updating its alias, the alias points at no column.
            IUDOFindColumn codeField = new UDOFindColumn
            {
                ColumnAlias = "U_Code",
                ColumnDescription = "Allergen Code"
            };
            findColumns.Add(codeField);

            IUDOFindColumn nameField = new UDOFindColumn
            {
                ColumnAlias = "U_Name",
                ColumnDescription = "Allergen description"
            };
            findColumns.Add(nameField);

            IUDOFindColumn remarksField = new UDOFindColumn
            {
                ColumnAlias = "U_Remarks",
                ColumnDescription = "Allergen Remarks"
            };
            findColumns.Add(remarksField);

            return findColumns;
        }


        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> indexes = new List<IUDOTableKey>();


            // The unique index named "Index" covers only Code. Two allergens may therefore share a
            // description, but inserting a duplicate code is refused.
            var indexCode = new UDOTableKey("Index", TableName, "Code") { Unique = BoYesNoEnum.tYES };

            indexes.Add(indexCode);
            return indexes;
        }

    }
}
