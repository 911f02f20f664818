/*
 * Defines the vehicle-inspection group master-data object. CreateUDOTable combines a two-field
 * header, three find columns and a unique index on the group code into one UDOTable registered
 * under UdoCode. It also attaches a permission tree so access can be set per user. There are no
 * child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    [TableInstall]
    public class VehicleInspectionGroupTable : UDOManager
    {
        public VehicleInspectionGroupTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // The permission entry sits under the "DORBEFEN_VHSET" parent, with level 2 and the UDO
            // code attached, so that access to this object can be granted on its own.
            var authorizationItems = new List<DocumentAuthorizationInfo>();
            authorizationItems.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_VHSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            // The authorization root uses the "CT_ProcessForce" id with the full/read/none option
            // set and holds the single item built above. Archive, cancel and close are off, so
            // records can be found, logged and deleted but not archived, cancelled or closed.
            IUDOTable udo = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsCollection(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes())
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
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationItems)
            };
            return udo;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fieldList = new List<IUDOField>();

            // Group codes are up to 20 characters and group names up to 100.
            IUDOField field1 = new UDOTableField();
            field1.SetName("VGrpCode");
            field1.SetDescription("Vehicle Inspection Group Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            fieldList.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("VGrpName");
            field2.SetDescription("Vehicle Inspection Group Name");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            fieldList.Add(field2);

            return fieldList;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var columnCollection = new List<IUDOFindColumn>();

            // Code has no U_ prefix because it is the table's own key column. U_VGrpCode and
            // U_VGrpName point at the two user-defined fields, so a user can search by any of the
            // three.
            IUDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("Code");
            column1.SetColumnDescription("Code");
            columnCollection.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_VGrpCode");
            column2.SetColumnDescription("Vehicle Inspection Group Code");
            columnCollection.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_VGrpName");
            column3.SetColumnDescription("Vehicle Inspection Group Name");
            columnCollection.Add(column3);

            return columnCollection;
        }

        /// <summary>
        /// The unique key on VGrpCode makes the database reject a second group with the same group
        /// code, even when its Code differs. For example, two rows with VGrpCode "G1" cannot both
        /// be saved.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            var vehicleGroupTableKeyf = new UDOTableKey("Index", TableName, new[] { "VGrpCode" })
            {
                Unique = BoYesNoEnum.tYES
            };

            indexes.Add(vehicleGroupTableKeyf);

            return indexes;
        }
    }
}
