/*
 * Defines the install-time description of a master-data user-defined object with one row per
 * business partner, transport code and address, holding a priority, an active flag, an add flag
 * and a lead time. CreateUDOTable overrides the UDOManager hook and assembles the object from
 * three private builders: the field list, the Code and Name find columns and one unique key. It
 * then wraps these in a UDOTable and sets the object's capabilities, archive table and permission
 * tree. The table name, object code and archive table come from HEADER_TABLE_NAME, OBJECT_CODE and
 * ARCHIVE_TABLE_NAME, and no child tables are attached.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BPLeadTime
{
    [TableInstall]
    public partial class BPLeadTimeTable : UDOManager
    {
        /// <summary>
        /// Hands the connection to the UDOManager base unchanged.
        /// </summary>
        public BPLeadTimeTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Collects the permission entries for this object; it ends up holding the single entry
            // added below and is passed to the AuthorizationUDO at the end of the method.
            var documentAuthorizationInfo = new List<DocumentAuthorizationInfo>();
            // Uses the same setup permission pattern as the bulk-change scenario: a "DORBEFEN_SETUP"
            // parent with full, read-only or none.
            documentAuthorizationInfo.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION
                                                           , "DORBEFEN_SETUP", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2,
                                                           new string[] { HEADER_TABLE_NAME }));

            var UDOTableFieldList = CreateFieldsForHeaderTable();
            var udoTableFindColumns = CreateFindColumnsList();

            // bott_MasterData gives the table built-in Code and Name columns, which is why the
            // find columns refer to them by plain name; the fields from CreateFieldsForHeaderTable
            // are added beside them, and CreateKeys supplies the unique index.
            IUDOTable message = (IUDOTable)new UDOTable(UDOTableFieldList, udoTableFindColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());
            // The registered name reuses the table name, but the object code is the separate
            // OBJECT_CODE value.
            message.RegisteredUDOName = HEADER_TABLE_NAME;
            message.RegisteredUDOCode = OBJECT_CODE;
            // Records can be archived, deleted, searched and logged, but not cancelled, closed or
            // carried into a new year, and no default form is generated.
            message.CanArchive = BoYesNoEnum.tYES;
            message.CanCancel = BoYesNoEnum.tNO;
            message.CanClose = BoYesNoEnum.tNO;
            message.CanCreateDefaultForm = BoYesNoEnum.tNO;
            message.CanDelete = BoYesNoEnum.tYES;
            message.CanFind = BoYesNoEnum.tYES;
            message.CanLog = BoYesNoEnum.tYES;
            message.CanYearTransfer = BoYesNoEnum.tNO;
            message.ArchiveTableName = ARCHIVE_TABLE_NAME;
            // The single entry built at the start of the method is grouped under the
            // "CT_ProcessForce" node labelled "Process Force", again with full, read-only or none
            // as the choices.
            message.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfo);

            return message;
        }

        /// <summary>
        /// Search columns for the find dialog: the built-in Code and Name columns, in that order.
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

            return list;
        }

        /// <summary>
        /// Builds the seven user fields in the order they are added to the list; each one is a
        /// fresh UDOTableField, so the setters on one field never touch another.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var UDOTableFieldList = new List<IUDOField>();
            UDOTableField UDOTableField = new UDOTableField();

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Priority");
            UDOTableField.SetDescription("Priority");
            UDOTableField.SetType(BoFieldTypes.db_Numeric);
            UDOTableField.SetEditSize(11);
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("CardCode");
            UDOTableField.SetDescription("Card Code");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(20);
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("TrnspCode");
            UDOTableField.SetDescription("Transport Code");
            // TrnspCode is numeric with size 6, so it stores a number rather than text; it is one
            // of the three unique-key columns.
            UDOTableField.SetType(BoFieldTypes.db_Numeric);
            UDOTableField.SetEditSize(6);
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Address");
            UDOTableField.SetDescription("Address");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(50);
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Active");
            UDOTableField.SetDescription("Active");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(1);
            // ValidValuesMD limits Active to "Y" or "N", with "Yes" and "No" as their
            // descriptions; the Add field below uses the same pair.
            UDOTableField.ValidValuesMD = new Dictionary<string, string> { { "Y", "Yes" }, { "N", "No" } };
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Add");
            UDOTableField.SetDescription("Add");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(1);
            UDOTableField.ValidValuesMD = new Dictionary<string, string> { { "Y", "Yes" }, { "N", "No" } };
            UDOTableFieldList.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            // LeadTime is a plain numeric of size 11, like Priority, with no unit given in its
            // definition.
            UDOTableField.SetName("LeadTime");
            UDOTableField.SetDescription("Lead Time");
            UDOTableField.SetType(BoFieldTypes.db_Numeric);
            UDOTableField.SetEditSize(11);
            UDOTableFieldList.Add(UDOTableField);

            return UDOTableFieldList;
        }

        /// <summary>
        /// Declares one unique index named "Index" over CardCode, TrnspCode and Address. Two rows
        /// may share a business partner and transport code only if their addresses differ: for
        /// example, C001/1/Main and C001/1/Depot can both exist, but a second C001/1/Main is
        /// rejected.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            List<IUDOTableKey> iudoTableKeyList = new List<IUDOTableKey>();
            UDOTableKey iudoTableKey = new UDOTableKey("Index", HEADER_TABLE_NAME, new string[3] { "CardCode", "TrnspCode", "Address" });
            iudoTableKey.Unique = BoYesNoEnum.tYES;
            iudoTableKeyList.Add(iudoTableKey);
            return iudoTableKeyList;
        }

        /// <summary>
        /// No child tables: the object consists of the header table alone.
        /// </summary>
        protected override void SetChildTables() { }
    }
}
