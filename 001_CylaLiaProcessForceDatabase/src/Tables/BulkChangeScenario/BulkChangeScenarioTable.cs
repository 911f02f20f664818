/*
 * Describes the master-data object for a bulk-change scenario. Its header fields hold run
 * bookkeeping (who last ran it and when, status, scope, result text and result sign) together with
 * the filter settings for item codes, item groups, revisions, properties and production-process
 * parts. CreateUDOTable gathers one authorization entry, the header fields and six find columns,
 * wraps them in a UDOTable with an empty key list, and sets the capabilities, archive table and
 * permissions. SetChildTables lists ten child table classes by name, so the object spans more than
 * its header table.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;

using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    [TableInstall]
    public partial class BulkChangeScenarioTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager.
        /// </summary>
        public BulkChangeScenarioTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var documentAuthorizationInfo = new List<DocumentAuthorizationInfo>();
            // One permission entry for this object, placed under the "DORBEFEN_SETUP" parent, with
            // full, read-only or none as the choices.
            documentAuthorizationInfo.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION
                                                           , "DORBEFEN_SETUP", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2,
                                                           new string[] { HEADER_TABLE_NAME }));
            var udoChildTables = new List<DocumentLayoutInfo>();

            var UDOTableFieldList = CreateFieldsForHeaderTable();
            var udoTableFindColumns = CreateFindColumnsList();

            // As a master-data table it has built-in Code and Name columns; CreateKeys returns an
            // empty list, so no user field is covered by a unique index.
            IUDOTable message = (IUDOTable)new UDOTable(UDOTableFieldList, udoTableFindColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());
            // The registered name is the header table name, while the object code is the separate
            // OBJECT_CODE value.
            message.RegisteredUDOName = HEADER_TABLE_NAME;
            message.RegisteredUDOCode = OBJECT_CODE;
            // The capabilities match BPLeadTimeTable: archive, delete, find and log are allowed;
            // cancel, close, year transfer and a default form are not.
            message.CanArchive = BoYesNoEnum.tYES;
            message.CanCancel = BoYesNoEnum.tNO;
            message.CanClose = BoYesNoEnum.tNO;
            message.CanCreateDefaultForm = BoYesNoEnum.tNO;
            message.CanDelete = BoYesNoEnum.tYES;
            message.CanFind = BoYesNoEnum.tYES;
            message.CanLog = BoYesNoEnum.tYES;
            message.CanYearTransfer = BoYesNoEnum.tNO;
            message.ArchiveTableName = ARCHIVE_TABLE_NAME;
            // The single authorization entry is grouped under the "CT_ProcessForce" node labelled
            // "Process Force".
            message.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfo);

            return message;
        }

        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        /// <summary>
        /// Six search columns: the built-in Code and Name, then four user fields. These are
        /// addressed with the U_ prefix that user fields carry in the database, so "U_Status"
        /// refers to the Status field defined below.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> list = new List<IUDOFindColumn>();
            IUDOFindColumn UDOFindColumn = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            UDOFindColumn.SetColumnAlias("Code");
            UDOFindColumn.SetColumnDescription("Code");

            list.Add(UDOFindColumn);

            IUDOFindColumn iudoFindColumn2 = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            iudoFindColumn2.SetColumnAlias("Name");
            iudoFindColumn2.SetColumnDescription("Name");
            list.Add(iudoFindColumn2);

            IUDOFindColumn iudoFindColumn3 = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            iudoFindColumn3.SetColumnAlias("U_Status");
            iudoFindColumn3.SetColumnDescription("Status");
            list.Add(iudoFindColumn3);

            IUDOFindColumn iudoFindColumn4 = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            // The aliases are plain strings, so renaming LastExecutedBy, LastExecutedDate,
            // ChangeScope or Status in CreateFieldsForHeaderTable means changing the matching
            // alias here as well.
            iudoFindColumn4.SetColumnAlias("U_LastExecutedBy");
            iudoFindColumn4.SetColumnDescription("LastExecutedBy");
            list.Add(iudoFindColumn4);

            IUDOFindColumn iudoFindColumn5 = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            iudoFindColumn5.SetColumnAlias("U_LastExecutedDate");
            iudoFindColumn5.SetColumnDescription("LastExecutedDate");
            list.Add(iudoFindColumn5);

            IUDOFindColumn iudoFindColumn6 = (IUDOFindColumn)new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            iudoFindColumn6.SetColumnAlias("U_ChangeScope");
            iudoFindColumn6.SetColumnDescription("ChangeScope");
            list.Add(iudoFindColumn6);

            return list;
        }

        /// <summary>
        /// Builds 23 header fields in list order; each is a new UDOTableField, whether it is held
        /// in the reused field variable or in a separately named one.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var UDOTableFieldList = new List<IUDOField>();
            UDOTableField field = new UDOTableField();

            field = new UDOTableField();
            field.SetName("LastExecutedBy");
            field.SetDescription("LastExecutedBy");
            // LastExecutedBy is numeric rather than text, so it stores a number, not a user code
            // string.
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("LastExecutedDate");
            field.SetDescription("Last Executed On");
            // The date field is given no edit size.
            field.SetType(BoFieldTypes.db_Date);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("ChangeScope");
            field.SetDescription("Change Scope");
            field.SetType(BoFieldTypes.db_Alpha);
            // New scenarios start with ChangeScope "RT" and, just below, Status "N"; both fields
            // are two characters wide.
            field.DefaultValue = "RT";
            field.SetEditSize(2);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("Status");
            field.SetDescription("Status");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.DefaultValue = "N";
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            // FItemCodeFrom and FItemCodeTo are the two ends of an item code range, each up to 50
            // characters.
            field.SetName("FItemCodeFrom");
            field.SetDescription("Filter Item Code From");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FItemCodeTo");
            field.SetDescription("Filter Item Code To");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FItmsGrpCod");
            field.SetDescription("Filter Item Group");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(11);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FRevStatus");
            field.SetDescription("FRevStatus");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FRevDefault");
            field.SetDescription("Default Revision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FRevMrpDefault");
            field.SetDescription("Is MRP Default");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            // The one-character flags from here on have Y or N defaults. Unlike the Active field
            // in BPLeadTimeTable, they carry no valid-values list, so this definition alone does
            // not restrict them to those two letters.
            UDOTableField UDOTableField1 = new UDOTableField();
            UDOTableField1.SetName("FIgnoreProperties");
            UDOTableField1.SetDescription("Ignore Properties");
            UDOTableField1.SetType(BoFieldTypes.db_Alpha);
            UDOTableField1.SetEditSize(1);
            UDOTableField1.DefaultValue = "Y";
            UDOTableFieldList.Add(UDOTableField1);

            UDOTableField UDOTableField2 = new UDOTableField();
            UDOTableField2.SetName("FPropExactlyMatch");
            UDOTableField2.SetDescription("Properties Exactly Match");
            UDOTableField2.SetType(BoFieldTypes.db_Alpha);
            UDOTableField2.SetEditSize(1);
            UDOTableField2.DefaultValue = "N";
            UDOTableFieldList.Add(UDOTableField2);

            UDOTableField field2 = new UDOTableField();
            field2.SetName("FPropLinkAnd");
            field2.SetDescription("Is MRP Default");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(1);
            field2.DefaultValue = "Y";
            UDOTableFieldList.Add(field2);

            // FTPPRtgAnd and FTPPOprAnd default to N, while FPropLinkAnd above defaults to Y, so a
            // new scenario starts with these joins set differently.
            UDOTableField UDOTableField3 = new UDOTableField();
            UDOTableField3.SetName("FTPPRtgAnd");
            UDOTableField3.SetDescription("Routing And");
            UDOTableField3.SetType(BoFieldTypes.db_Alpha);
            UDOTableField3.SetEditSize(1);
            UDOTableField3.DefaultValue = "N";
            UDOTableFieldList.Add(UDOTableField3);

            UDOTableField UDOTableField4 = new UDOTableField();
            UDOTableField4.SetName("FTPPOprAnd");
            UDOTableField4.SetDescription("Operation And");
            UDOTableField4.SetType(BoFieldTypes.db_Alpha);
            UDOTableField4.SetEditSize(1);
            UDOTableField4.DefaultValue = "N";
            UDOTableFieldList.Add(UDOTableField4);

            // FTItmRevStatus, FTCpRevStatus and FTScRevStatus have the same three-character shape
            // as FRevStatus.
            field = new UDOTableField();
            field.SetName("FTItmRevStatus");
            field.SetDescription("FTItmRevStatus");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FTCpRevStatus");
            field.SetDescription("FTCpRevStatus");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("FTScRevStatus");
            field.SetDescription("FTScRevStatus");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            field.DefaultValue = "";
            UDOTableFieldList.Add(field);

            // Of the three And flags that follow, only FTItemsProdProcesAnd defaults to Y.
            UDOTableField UDOTableField5 = new UDOTableField();
            UDOTableField5.SetName("FTItemsAnd");
            UDOTableField5.SetDescription("Items And");
            UDOTableField5.SetType(BoFieldTypes.db_Alpha);
            UDOTableField5.SetEditSize(1);
            UDOTableField5.DefaultValue = "N";
            UDOTableFieldList.Add(UDOTableField5);

            UDOTableField UDOTableField6 = new UDOTableField();
            UDOTableField6.SetName("FTCoproductsAnd");
            UDOTableField6.SetDescription("Coproducts And");
            UDOTableField6.SetType(BoFieldTypes.db_Alpha);
            UDOTableField6.SetEditSize(1);
            UDOTableField6.DefaultValue = "N";
            UDOTableFieldList.Add(UDOTableField6);

            UDOTableField UDOTableField7 = new UDOTableField();
            UDOTableField7.SetName("FTItemsProdProcesAnd");
            UDOTableField7.SetDescription("Items Prod Proces And");
            UDOTableField7.SetType(BoFieldTypes.db_Alpha);
            UDOTableField7.SetEditSize(1);
            UDOTableField7.DefaultValue = "Y";
            UDOTableFieldList.Add(UDOTableField7);

            field = new UDOTableField();
            field.SetName("Result");
            field.SetDescription("Result");
            // Result is a memo field with no edit size, so it can hold text longer than the alpha
            // fields; ResultSign below is alpha with a width of 32.
            field.SetType(BoFieldTypes.db_Memo);
            UDOTableFieldList.Add(field);

            field = new UDOTableField();
            field.SetName("ResultSign");
            field.SetDescription("Result Sign");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(32);
            UDOTableFieldList.Add(field);

            return UDOTableFieldList;
        }

        /// <summary>
        /// Appends the ten child tables by class name, in this order. Because the names are plain
        /// strings, renaming a child class without updating this list is not caught by the
        /// compiler.
        /// </summary>
        protected override void SetChildTables() =>
            ChildTablesClasses.AddRange(new string[]
            {
                "BulkChangeBOMsTable",
                "BulkChangeScenarioFilterItemPropertiesTable",
                "BulkChangeScenarioFilterProdProcRoutingsTable",
                "BulkChangeScenarioFilterProdProcOperationsTable",
                "BulkChangeScenarioFilterProdProcResourcesTable",
                "BulkChangeScenarioFilterItemsTable",
                "BulkChangeRoutingsTable",
                "BulkChangeItemsTable",
                "BulkChangeOperationsTable",
                "BulkChangeResourcesTable",
            });
    }
}
