/*
 * Defines the master-data table of vehicle inspection groups and registers it as a user-defined
 * object with find columns, a unique key and a permission entry. CreateUDOTable gathers the two
 * header fields, the three find columns and the index, then sets the object's options and attaches
 * a Process Force authorization. Each group is identified by its unique VGrpCode, a field name
 * that the reasons table also uses.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    [TableInstall]
    public partial class VehicleInspectionGroupTable : UDOManager
    {
        public VehicleInspectionGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Adds a permission entry under the shared "DORBEFEN_VHSET" parent with full-read-none
            // options. The reason table uses the same parent, so both appear together in the
            // permission tree.
            var AuthInfo = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_VHSET", BoUPTOptions.bou_FullReadNone, 2, new[] {UdoCode}),
            };

            // Unlike the resource checklist table, this table passes an index list and an
            // authorization. Finding, deleting and logging are on, while archiving, cancelling,
            // closing, default form and year transfer are off.
            var TableUDO = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsCollection(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes())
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
                Authorizations =
                    new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, AuthInfo),
            };

            return TableUDO;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Both fields are alpha: the group code is 20 characters and the name 100.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            IUDOField VGrpCode = new UDOTableField();
            VGrpCode.SetName("VGrpCode");
            VGrpCode.SetDescription("Vehicle Inspection Group Code");
            VGrpCode.SetType(BoFieldTypes.db_Alpha);
            VGrpCode.SetEditSize(20);
            fields.Add(VGrpCode);

            IUDOField VGrpName = new UDOTableField();
            VGrpName.SetName("VGrpName");
            VGrpName.SetDescription("Vehicle Inspection Group Name");
            VGrpName.SetType(BoFieldTypes.db_Alpha);
            VGrpName.SetEditSize(100);
            fields.Add(VGrpName);

            return fields;
        }

        /// <summary>
        /// Find aliases name database columns. Code is the built-in key column of a master-data
        /// table, and user fields carry the U_ prefix, so the field VGrpCode is searched as
        /// U_VGrpCode. Renaming a field in CreateFieldsForHeaderTable means changing the matching
        /// alias here too.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn findColumn1 = new UDOFindColumn();
            findColumn1.SetColumnAlias("Code");
            findColumn1.SetColumnDescription("Code");
            findColumns.Add(findColumn1);

            IUDOFindColumn findColumn2 = new UDOFindColumn();
            findColumn2.SetColumnAlias("U_VGrpCode");
            findColumn2.SetColumnDescription("Vehicle Inspection Group Code");
            findColumns.Add(findColumn2);

            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_VGrpName");
            findColumn3.SetColumnDescription("Vehicle Inspection Group Name");
            findColumns.Add(findColumn3);

            return findColumns;
        }

        /// <summary>
        /// Declares one unique key named Index over VGrpCode. A second group whose code already
        /// exists, for example two rows both with G01, is rejected by the database.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var list = new List<IUDOTableKey>();
            UDOTableKey index = new UDOTableKey("Index", TableName, new[] { "VGrpCode" })
            {
                Unique = BoYesNoEnum.tYES,
            };

            list.Add(index);
            return list;
        }
    }
}
