/*
 * Defines operations as a master-data user object. CreateUDOTable builds eight header fields,
 * three search columns and a unique key on the operation code, then sets object flags, an archive
 * table and authorizations. SetChildTables names three child table classes by string, so the
 * object consists of this header plus those tables. Four header fields are one-character flags
 * that default to "N".
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Operations
{
    [TableInstall]
    public partial class OperationTable : UDOManager
    {
        public OperationTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This link list is passed to AuthorizationUDO below, together with the
            // "CT_ProcessForce" id.
            List<DocumentAuthorizationInfo> authorizationLinks = new List<DocumentAuthorizationInfo>();
            // Links this object to the "DORBEFEN_RTGS" permission node with full, read-only or no
            // access as the choices, so a user's rights on operations follow that node.
            authorizationLinks.Add(new DocumentAuthorizationInfo(
                TableName, "Operations", "DORBEFEN_RTGS", BoUPTOptions.bou_FullReadNone, 4
                , ObjectCode));

            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            // The keys are built inline as the last constructor argument. The find columns and the
            // key name fields from CreateFieldsForHeaderTable, so all three must change together.
            IUDOTable udoTable = new UDOTable(fields
                                      , findColumns
                                      , TableName
                                      , TableDescription
                                      , BoUTBTableType.bott_MasterData
                                      , CreateKeysCollection());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging, find, archive, delete and close are on. Cancel, a generated default form
            // and year transfer are off, the same set as the license plate group table.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_AOPR";
            // Authorizations receives the link entries built at the top of this method.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                                                   authorizationLinks);
            return udoTable;
        }

        protected override void SetChildTables()
        {
            // Child tables are given as class-name strings rather than types. Renaming one of
            // those classes means editing this list too, because the compiler cannot catch a
            // mismatch.
            ChildTablesClasses.AddRange(new[] { "OperationPropertiesTable", "OperationResourcesTable", "OperationResourcesPropertiesTable" });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField OprCode = new UDOTableField();
            OprCode.SetName("OprCode");
            OprCode.SetDescription("Operation Code");
            OprCode.SetType(BoFieldTypes.db_Alpha);
            OprCode.SetEditSize(20);
            fields.Add(OprCode);

            IUDOField OprName = new UDOTableField();
            OprName.SetName("OprName");
            OprName.SetDescription("Operation Name");
            OprName.SetType(BoFieldTypes.db_Alpha);
            OprName.SetEditSize(100);
            fields.Add(OprName);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            // Remarks is a memo field, so no edit size is set.
            Remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(Remarks);

            IUDOField IgnoreYield = new UDOTableField();
            IgnoreYield.SetName("IgnoreYield");
            IgnoreYield.SetDescription("Calculate without Yield");
            IgnoreYield.SetType(BoFieldTypes.db_Alpha);
            // Each flag field is one-character text defaulting to "N". With edit size 1, only a
            // single character such as "Y" or "N" fits.
            IgnoreYield.DefaultValue = "N";
            IgnoreYield.SetEditSize(1);
            fields.Add(IgnoreYield);

            IUDOField QCActive = new UDOTableField();
            QCActive.SetName("QCActive");
            QCActive.SetDescription("QC Active");
            QCActive.SetType(BoFieldTypes.db_Alpha);
            QCActive.DefaultValue = "N";
            QCActive.SetEditSize(1);
            fields.Add(QCActive);

            IUDOField Rounding = new UDOTableField();
            Rounding.SetName("Rounding");
            Rounding.SetDescription("Rounding");
            Rounding.SetType(BoFieldTypes.db_Alpha);
            Rounding.DefaultValue = "N";
            Rounding.SetEditSize(1);
            fields.Add(Rounding);

            // The test protocol number is stored as text of up to 20 characters, not as a number,
            // so a value like "007" keeps its leading zeros.
            IUDOField TestProtocolNo = new UDOTableField();
            TestProtocolNo.SetName("TestProtocolNo");
            TestProtocolNo.SetDescription("Test Protocol Number");
            TestProtocolNo.SetType(BoFieldTypes.db_Alpha);
            TestProtocolNo.SetEditSize(20);
            fields.Add(TestProtocolNo);

            IUDOField ForceExecOrder = new UDOTableField();
            ForceExecOrder.SetName("ForceExecOrder");
            ForceExecOrder.SetDescription("Force Execution Order");
            ForceExecOrder.SetType(BoFieldTypes.db_Alpha);
            ForceExecOrder.DefaultValue = "N";
            ForceExecOrder.SetEditSize(1);
            fields.Add(ForceExecOrder);

            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn code = new UDOFindColumn();
            // "Code" needs no prefix because it is the built-in key column. OprCode and OprName
            // are searched through their U_ aliases.
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            findColumns.Add(code);

            IUDOFindColumn OprCode = new UDOFindColumn();
            OprCode.SetColumnAlias("U_OprCode");
            OprCode.SetColumnDescription("Operation Code");
            findColumns.Add(OprCode);

            IUDOFindColumn OprName = new UDOFindColumn();
            OprName.SetColumnAlias("U_OprName");
            OprName.SetColumnDescription("Operation Name");
            findColumns.Add(OprName);

            return findColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // The unique index on OprCode alone rejects a second operation with the same code,
            // such as two rows coded "CUT", whatever their names.
            UDOTableKey key1 = new UDOTableKey("Index", TableName,
                                                new[] { "OprCode" });
            key1.Unique = BoYesNoEnum.tYES;
            keys.Add(key1);

            return keys;
        }
    }
}
