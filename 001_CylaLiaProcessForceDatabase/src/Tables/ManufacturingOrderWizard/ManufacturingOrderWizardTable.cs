/*
 * Defines the wizard's header table as a master-data UDO and ties five lines tables to it by class
 * name. CreateUDOTable works in this order: it builds an authorization entry for the header table,
 * then the header fields, the find columns and an empty key list. It then sets the UDO flags,
 * which allow archive, delete, find and logging but not cancel, close, year transfer or a default
 * form. SetChildTables supplies the child table class names. The table name, description, object
 * code and archive table come from HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, OBJECT_CODE and
 * ARCHIVE_TABLE_NAME.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    [global::CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public partial class ManufacturingOrderWizardTable : UDOManager
    {
        public ManufacturingOrderWizardTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // authorizationPermission is passed both to the document entry and to the
            // AuthorizationUDO below. The path and the level value 2 go only to the document
            // entry, and the namespace and name go only to AuthorizationUDO.
            var authorizationNS = "CT_ProcessForce";
            var authorizationName = "Process Force";
            var authorizationPermission = global::SAPbobsCOM.BoUPTOptions.bou_FullReadNone;
            var authorizationPath = "DORBEFEN_SETUP";
            var authorizationPL = 2;
            var documentAuthorizations = new List<DocumentAuthorizationInfo>();
            // This single document authorization covers HEADER_TABLE_NAME, and its array lists
            // only that table, so the lines tables get no authorization entry of their own here.
            documentAuthorizations.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, authorizationPath,
                                                                     authorizationPermission, authorizationPL, new[] { HEADER_TABLE_NAME }));
            var layouts = new List<DocumentLayoutInfo>();
            var fields = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsList();
            var udoTable = new UDOTable(fields,
                                        findColumns,
                                        HEADER_TABLE_NAME,
                                        HEADER_TABLE_DESCRIPTION,
                                        global::SAPbobsCOM.BoUTBTableType.bott_MasterData,
                                        CreateKeys());
            udoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            // The UDO name and the UDO code come from different constants: the name is
            // HEADER_TABLE_NAME and the code is OBJECT_CODE. The lines tables, by contrast, use
            // one literal for the table name, UDO name and code.
            udoTable.RegisteredUDOCode = OBJECT_CODE;
            udoTable.CanArchive = global::SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanCancel = global::SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanClose = global::SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = global::SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = global::SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanFind = global::SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanLog = global::SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = global::SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            udoTable.Authorizations = new AuthorizationUDO(authorizationNS, authorizationName, authorizationPermission, documentAuthorizations);

            return udoTable;
        }

        /// <summary>
        /// Returns an empty list, so no additional keys are declared for the header table.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        /// <summary>
        /// Find columns are referenced by column alias. Code and Name are the built-in columns of a
        /// master-data user table, while user fields carry the U_ prefix. U_Status and U_UserSign2
        /// therefore have to match the Status and UserSign2 field names set in
        /// CreateFieldsForHeaderTable.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var FindColumns = new List<IUDOFindColumn>();

            var findCol1 = new UDOFindColumn();
            findCol1.SetColumnAlias("Code");
            findCol1.SetColumnDescription("Code");
            FindColumns.Add(findCol1);

            var findCol2 = new UDOFindColumn();
            findCol2.SetColumnAlias("Name");
            findCol2.SetColumnDescription("Name");
            FindColumns.Add(findCol2);

            var findCol3 = new UDOFindColumn();
            findCol3.SetColumnAlias("U_Status");
            findCol3.SetColumnDescription("Status");
            FindColumns.Add(findCol3);

            var findCol4 = new UDOFindColumn();
            findCol4.SetColumnAlias("U_UserSign2");
            findCol4.SetColumnDescription("UserSign2");
            FindColumns.Add(findCol4);

            return FindColumns;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> FieldsList = new List<IUDOField>();

            // Status, IntGenReady and LinkSOToAllMORs are all one-character fields that default to
            // "N" when no value is supplied.
            var field = new UDOTableField();
            field.SetName("Status");
            field.SetDescription("Status");
            field.SetType(BoFieldTypes.db_Alpha);
            field.DefaultValue = "N";
            field.SetEditSize(1);
            FieldsList.Add(field);

            var field2 = new UDOTableField();
            field2.SetName("IntGenReady");
            field2.SetDescription("Internal Gen Ready");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.DefaultValue = "N";
            field2.SetEditSize(1);
            FieldsList.Add(field2);

            // LastErrorMsg uses db_Memo, so unlike the alpha fields it sets no edit size on the
            // stored message.
            var field3 = new UDOTableField();
            field3.SetName("LastErrorMsg");
            field3.SetDescription("Last Error Message");
            field3.SetType(global::SAPbobsCOM.BoFieldTypes.db_Memo);
            FieldsList.Add(field3);

            var field4 = new UDOTableField();
            field4.SetName("UserSign2");
            field4.SetDescription("UserSign2");
            field4.SetType(BoFieldTypes.db_Numeric);
            field4.SetEditSize(11);
            FieldsList.Add(field4);

            var field5 = new UDOTableField();
            field5.SetName("LinkSOToAllMORs");
            field5.SetDescription("Link SO To All Mors");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.DefaultValue = "N";
            field5.SetEditSize(1);
            FieldsList.Add(field5);

            var field6 = new UDOTableField();
            field6.SetName("Version");
            field6.SetDescription("Version used to create this Scenario");
            field6.SetType(global::SAPbobsCOM.BoFieldTypes.db_Alpha);
            field6.SetEditSize(20);
            FieldsList.Add(field6);

            // CurrentGuid holds up to 50 characters, which is enough for a GUID in its usual
            // 36-character hyphenated text form.
            var field7 = new UDOTableField();
            field7.SetName("CurrentGuid");
            field7.SetDescription("Current Guid");
            field7.SetType(global::SAPbobsCOM.BoFieldTypes.db_Alpha);
            field7.SetEditSize(50);
            FieldsList.Add(field7);

            return FieldsList;
        }

        /// <summary>
        /// Child tables are named by strings, which the compiler does not check against class
        /// names. Renaming any listed class without updating this array breaks the link. The
        /// sources, relations and recommendations links tables, whose own SetChildTables are empty,
        /// are among the names listed here.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[] { "ManufacturingOrderWizardSalesOrdersLinesTable", "ManufacturingOrderWizardOrdersTable", "ManufacturingOrderWizardOrdersRelationsTable", "ManufacturingOrderWizardSourcesTable", "ManufacturingOrderWizardOrdersRecommendationsLinksTable" });
        }
    }
}
