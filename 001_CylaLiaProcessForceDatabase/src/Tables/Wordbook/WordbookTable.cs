/*
 * Declares a master-data user-defined object holding words and their remarks. Each word also
 * carries five one-character property flags for item, test, resource, operation and operation I/O
 * use. CreateUDOTable combines three helpers: DefineHeaderFields, DefineFindColumns and
 * DefineKeys. The helpers supply eight fields, nine find columns and a unique index on WordCode.
 * The table names come from TableName, TableDescription, ObjectCode and ArchiveTableName. The
 * object sits under the shared "CT_ProcessForce" authorization group with its own "DORBEFEN_PSET"
 * permission. SetChildTables is empty, so the wordbook has no child tables.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Translations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Wordbook
{
    [TableInstall]
    public partial class WordbookTable : UDOManager
    {
        #region Constructors

        public WordbookTable(IUIDIConnection connection) : base(connection) { }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the permission entry first, then the table, then the options, and finally
        /// attaches the authorization.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> docsAuth = new List<DocumentAuthorizationInfo>();
            // Access to this table is granted through the "DORBEFEN_PSET" permission; the value 4 and
            // the object code list are passed to the authorization entry as given.
            docsAuth.Add(new DocumentAuthorizationInfo(this.TableName,
                                                     "Property Reference Library",
                                                     "DORBEFEN_PSET",
                                                     BoUPTOptions.bou_FullReadNone,
                                                     4, new string[] { ObjectCode }));

            // A bott_MasterData table is keyed by its system Code column rather than DocEntry.
            // This is why the first find column is "Code" rather than DocNum.
            IUDOTable table = new UDOTable(DefineHeaderFields(), DefineFindColumns(),
                               this.TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, DefineKeys());
            // The registered name reuses the table name itself, not a separate object name.
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.ArchiveTableName = ArchiveTableName;
            // Log, find and delete are enabled. Unlike the weight document, a wordbook record can
            // be deleted through the object. Archive, cancel, close, year transfer and the default
            // form stay off.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Same group id, name and options as WeightDocumentTable, so the wordbook permission
            // sits beside the weight document permission.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, docsAuth);
            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Reuses one variable but assigns a new UDOTableField before each field. Reassigning is
        /// required: adding the same object twice would put one instance in the list and let later
        /// Set calls overwrite earlier settings.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();
            IUDOField field = new UDOTableField();
            field.SetName("WordCode");
            field.SetDescription("Word Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // WordCode is limited to 20 characters and is the column the unique index in
            // DefineKeys covers.
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("WordName");
            field.SetDescription("Word Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("WordRemarks");
            field.SetDescription("Word Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ItemProp");
            field.SetDescription("Item Property");
            field.SetType(BoFieldTypes.db_Alpha);
            // The five property flags take one character each. They have no valid values or
            // default set here, so no particular letter is enforced.
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("TestProp");
            field.SetDescription("Test Property");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RscProp");
            field.SetDescription("Resource Property");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OperProp");
            field.SetDescription("Operation Property");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OperIoProp");
            field.SetDescription("Operation I/O Property");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            return fields;
        }

        /// <summary>
        /// Lists the Code system column, then every header field under its U_-prefixed column name,
        /// in the same order as DefineHeaderFields. The memo field WordRemarks is included.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();
            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_WordCode");
            column.SetColumnDescription("Word Code");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_WordName");
            column.SetColumnDescription("Word Name");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_WordRemarks");
            column.SetColumnDescription("Word Remarks");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_ItemProp");
            column.SetColumnDescription("Item Property");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_TestProp");
            column.SetColumnDescription("Test Property");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RscProp");
            column.SetColumnDescription("Resource Property");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_OperProp");
            column.SetColumnDescription("Operation Property");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_OperIoProp");
            column.SetColumnDescription("Operation I/O Property");
            columns.Add(column);

            return columns;
        }

        /// <summary>
        /// Declares one index named "Index" over WordCode. The field is given without the U_
        /// prefix, matching how fields are named in DefineHeaderFields.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            List<IUDOTableKey> keysList = new List<IUDOTableKey>();
            UDOTableKey key = new UDOTableKey("Index", TableName, new string[] { "WordCode" });
            // Marking the key unique makes the database reject a second record whose WordCode
            // matches an existing one.
            key.Unique = BoYesNoEnum.tYES;
            keysList.Add(key);
            return keysList;
        }

        #endregion
    }

}
