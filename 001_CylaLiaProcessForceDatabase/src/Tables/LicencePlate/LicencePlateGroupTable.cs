/*
 * Defines the license plate group as a master-data user table. CreateUDOTable collects header
 * fields, search columns and a unique key into one UDOTable, sets which object services it offers,
 * and attaches an authorization entry. Each group holds a code of up to 20 characters and a name
 * of up to 100. SetChildTables adds nothing, so the object has only this header table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    /// <summary>
    /// License plate group master data.
    /// </summary>
    [TableInstall]
    public partial class LicencePlateGroupTable : UDOManager
    {
        public LicencePlateGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The link entry ties this table and object code to a "CT_ProcessForce" permission,
            // with full, read-only or no access as the choices.
            List<DocumentAuthorizationInfo> authorizationLinks = new List<DocumentAuthorizationInfo>();
            authorizationLinks.Add(new DocumentAuthorizationInfo(
                TableName, "License Plate Group", "CT_ProcessForce", BoUPTOptions.bou_FullReadNone, 2
                , ObjectCode));

            // These helpers run before the constructor because UDOTable takes their results as
            // arguments. The find columns and the key name fields from the first list, so renaming
            // a field there means renaming it in both.
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsList();
            IUDOTable udoTable = new UDOTable(fields
                                      , findColumns
                                      , TableName
                                      , TableDescription
                                      , BoUTBTableType.bott_MasterData
                                      , CreateKeysCollection());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging, find, archive, delete and close are on. Cancel, a generated default form
            // and year transfer are off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows go to this separately named table.
            udoTable.ArchiveTableName = "DORBEFEN_ALPG";
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                                                   authorizationLinks);
            return udoTable;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // With edit size 20, a code longer than 20 characters does not fit the column.
            IUDOField LplGrpCode = new UDOTableField();
            LplGrpCode.SetName("LplGrpCode");
            LplGrpCode.SetDescription("License Plate Group Code");
            LplGrpCode.SetType(BoFieldTypes.db_Alpha);
            LplGrpCode.SetEditSize(20);
            fields.Add(LplGrpCode);

            IUDOField LplGrpName = new UDOTableField();
            LplGrpName.SetName("LplGrpName");
            LplGrpName.SetDescription("LicensePlate Group Name");
            LplGrpName.SetType(BoFieldTypes.db_Alpha);
            LplGrpName.SetEditSize(100);
            fields.Add(LplGrpName);
            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn code = new UDOFindColumn();
            // "Code" is the built-in key column of a master-data table and takes no prefix. User
            // fields are searched through U_ plus the name given in CreateFieldsForHeaderTable.
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            findColumns.Add(code);

            IUDOFindColumn LplGrpCode = new UDOFindColumn();
            LplGrpCode.SetColumnAlias("U_LplGrpCode");
            LplGrpCode.SetColumnDescription("License Plate Group Code");
            findColumns.Add(LplGrpCode);

            IUDOFindColumn LplGrpName = new UDOFindColumn();
            LplGrpName.SetColumnAlias("U_LplGrpName");
            LplGrpName.SetColumnDescription("License Plate Group Name");
            findColumns.Add(LplGrpName);

            return findColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // The index covers only LplGrpCode and is unique. A second group with the same code,
            // such as two rows coded "PAL", is rejected even if the names differ.
            UDOTableKey key1 = new UDOTableKey("Index", TableName,
                                              new[] { "LplGrpCode" });
            key1.Unique = BoYesNoEnum.tYES;
            keys.Add(key1);

            return keys;
        }

        /// <summary>
        /// Left empty, so no child tables are registered for this object.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
