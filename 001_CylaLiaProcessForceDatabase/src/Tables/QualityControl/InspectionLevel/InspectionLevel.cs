/*
 * Declares the inspection level master-data object for installation. CreateUDOTable builds a UDO
 * definition from three helper lists: header fields, find columns and a unique key. It then sets
 * the object's registration, capability flags and authorization. The object has no line tables, so
 * SetChildTables adds nothing. Fields are named without a prefix, and the find columns refer to
 * them with U_, so U_Name and U_Remarks point at the Name and Remarks fields defined here.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectionLevel
{
    [TableInstall]
    public partial class InspectionLevel : UDOManager
    {
        public InspectionLevel(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This table uses ObjectCode where the NCMR table uses UdoCode, and it sits under the
            // quality-control setup node DORBEFEN_QCSET.
            var documentAuthorization = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(TableName,TableDescription, "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, ObjectCode),
            };
            // The key from DefineKeys names the Code field by its unprefixed name, the same way
            // DefineHeaderFields names it.
            IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;
            // Changes are logged, and records can be found and deleted. They cannot be archived,
            // cancelled, closed or moved across years, and SAP generates no default form for the
            // object.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The single permission entry sits inside a CT_ProcessForce group titled Process
            // Force, which also offers full, read-only or no access.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorization
                );
            return udoTable;
        }

        /// <summary>
        /// Left empty because inspection levels have no line tables; NcmrTransactionTable shows a
        /// filled version of this override.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        /// <summary>
        /// Code is 50-character text, Name is 100-character text, and Remarks is a memo that is
        /// given no edit size.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            var result = new List<IUDOField>();
            IUDOField field1 = new UDOTableField();
            field1.SetName("Code");
            field1.SetDescription("Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(50);
            result.Add(field1);
            IUDOField field2 = new UDOTableField();
            field2.SetName("Name");
            field2.SetDescription("Name");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            result.Add(field2);
            IUDOField field3 = new UDOTableField();
            field3.SetName("Remarks");
            field3.SetDescription("Remarks");
            field3.SetType(BoFieldTypes.db_Memo);
            result.Add(field3);
            return result;
        }

        /// <summary>
        /// Search columns appear in this order: the built-in Code column, then U_Code, U_Name and
        /// U_Remarks, which are the three header fields under their U_-prefixed names.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");

            result.Add(column);

            IUDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("U_Code");
            column1.SetColumnDescription("Code");

            result.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_Name");
            column2.SetColumnDescription("Name");

            result.Add(column2);
            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_Remarks");
            column3.SetColumnDescription("Remarks");

            result.Add(column3);

            return result;
        }


        /// <summary>
        /// One unique index on the Code field, so the database rejects a second inspection level
        /// that reuses an existing Code value.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();
            var index1 = new UDOTableKey("Index", TableName, "Code");
            index1.Unique = BoYesNoEnum.tYES;
            result.Add(index1);
            return result;
        }

    }
}
