/*
 * Defines the master-data table of vehicle inspection reasons and registers it as a user-defined
 * object with find columns, a unique key and a permission entry. CreateUDOTable combines the
 * header fields, twelve find columns and the index into a UDOTable with the same options and
 * Process Force authorization as the group table. Each reason stores a group code, a set of
 * inspection markers and free-text remarks, and only the reason code is kept unique.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    [TableInstall]
    public partial class VehicleInspectionReasonsTable : UDOManager
    {
        public VehicleInspectionReasonsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Shares the "DORBEFEN_VHSET" parent with the group table, but its description is given
            // directly here rather than taken from TableDescription.
            var AuthInfo = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(TableName, "Vehicle Insp. Reason", "DORBEFEN_VHSET", BoUPTOptions.bou_FullReadNone, 2, new[] {UdoCode}),
            };

            // The options match the group table: find, delete and log are on; archive, cancel,
            // close, default form and year transfer are off. The table itself takes
            // TableDescription, while the permission entry above uses its own text.
            var TableUDO = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetIndexes())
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
        /// Builds eleven header fields. The reason code and name are 20 and 100 characters, the
        /// same sizes as the group table's code and name pair.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            var list = new List<IUDOField>();
            IUDOField RsnCode = new UDOTableField();
            RsnCode.SetName("RsnCode");
            RsnCode.SetDescription("Reason Code");
            RsnCode.SetType(BoFieldTypes.db_Alpha);
            RsnCode.SetEditSize(20);
            list.Add(RsnCode);

            IUDOField RsnName = new UDOTableField();
            RsnName.SetName("RsnName");
            RsnName.SetDescription("Reason Name");
            RsnName.SetType(BoFieldTypes.db_Alpha);
            RsnName.SetEditSize(100);
            list.Add(RsnName);

            // VGrpCode has the same name and 20-character size as the group table's unique code,
            // but no key declared here ties the two tables together, so any text up to 20
            // characters is stored as given.
            IUDOField VGrpCode = new UDOTableField();
            VGrpCode.SetName("VGrpCode");
            VGrpCode.SetDescription("Vehicle Insp Rsn Grp Code");
            VGrpCode.SetType(BoFieldTypes.db_Alpha);
            VGrpCode.SetEditSize(20);
            list.Add(VGrpCode);

            // ChSpills and the other one-character inspection markers have no default value,
            // unlike the resource checklist's Checked flag, so an unset marker stays empty.
            IUDOField ChSpills = new UDOTableField();
            ChSpills.SetName("ChSpills");
            ChSpills.SetDescription("Chemical Spills");
            ChSpills.SetType(BoFieldTypes.db_Alpha);
            ChSpills.SetEditSize(1);
            list.Add(ChSpills);

            IUDOField Rubbish = new UDOTableField();
            Rubbish.SetName("Rubbish");
            Rubbish.SetDescription("Rubbish");
            Rubbish.SetType(BoFieldTypes.db_Alpha);
            Rubbish.SetEditSize(1);
            list.Add(Rubbish);

            // The C# variable is SpoiledProd, but the stored field name is SpProd, so find columns
            // and queries must use U_SpProd. This field holds up to 250 characters, unlike the
            // one-character markers around it.
            IUDOField SpoiledProd = new UDOTableField();
            SpoiledProd.SetName("SpProd");
            SpoiledProd.SetDescription("Spoiled Product");
            SpoiledProd.SetType(BoFieldTypes.db_Alpha);
            SpoiledProd.SetEditSize(250);
            list.Add(SpoiledProd);

            IUDOField OdorInsp = new UDOTableField();
            OdorInsp.SetName("OdorInsp");
            OdorInsp.SetDescription("Odor Inspection");
            OdorInsp.SetType(BoFieldTypes.db_Alpha);
            OdorInsp.SetEditSize(1);
            list.Add(OdorInsp);

            IUDOField PestInsp = new UDOTableField();
            PestInsp.SetName("PestInsp");
            PestInsp.SetDescription("Pest Inspection");
            PestInsp.SetType(BoFieldTypes.db_Alpha);
            PestInsp.SetEditSize(1);
            list.Add(PestInsp);

            IUDOField PgInsp = new UDOTableField();
            PgInsp.SetName("PgInsp");
            PgInsp.SetDescription("Package Inspection");
            PgInsp.SetType(BoFieldTypes.db_Alpha);
            PgInsp.SetEditSize(1);
            list.Add(PgInsp);

            // Likewise, the variable TempInsp maps to the field named Temp, which is a single
            // alpha character rather than a numeric reading.
            IUDOField TempInsp = new UDOTableField();
            TempInsp.SetName("Temp");
            TempInsp.SetDescription("Temperature");
            TempInsp.SetType(BoFieldTypes.db_Alpha);
            TempInsp.SetEditSize(1);
            list.Add(TempInsp);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            list.Add(Remarks);

            return list;
        }

        /// <summary>
        /// Offers Code plus every header field as a find column, twelve in all. Each alias is a
        /// field name from GetHeaderFields with the U_ prefix, so renaming a field there means
        /// changing its alias here too.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var list = new List<IUDOFindColumn>();
            IUDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("Code");
            column1.SetColumnDescription("Code");
            list.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_RsnCode");
            column2.SetColumnDescription("Reason Code");
            list.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_RsnName");
            column3.SetColumnDescription("Reason Name");
            list.Add(column3);

            IUDOFindColumn column4 = new UDOFindColumn();
            column4.SetColumnAlias("U_VGrpCode");
            column4.SetColumnDescription("Group Code");
            list.Add(column4);

            IUDOFindColumn column5 = new UDOFindColumn();
            column5.SetColumnAlias("U_ChSpills");
            column5.SetColumnDescription("Chemical Spills");
            list.Add(column5);

            IUDOFindColumn column6 = new UDOFindColumn();
            column6.SetColumnAlias("U_Rubbish");
            column6.SetColumnDescription("Rubbish");
            list.Add(column6);

            IUDOFindColumn column7 = new UDOFindColumn();
            column7.SetColumnAlias("U_SpProd");
            column7.SetColumnDescription("Spoiled Products");
            list.Add(column7);

            IUDOFindColumn column8 = new UDOFindColumn();
            column8.SetColumnAlias("U_OdorInsp");
            column8.SetColumnDescription("Odor Inspection");
            list.Add(column8);

            IUDOFindColumn column9 = new UDOFindColumn();
            column9.SetColumnAlias("U_PestInsp");
            column9.SetColumnDescription("Pest Inspection");
            list.Add(column9);

            IUDOFindColumn column10 = new UDOFindColumn();
            column10.SetColumnAlias("U_PgInsp");
            column10.SetColumnDescription("Package Inspection");
            list.Add(column10);

            IUDOFindColumn column11 = new UDOFindColumn();
            column11.SetColumnAlias("U_Temp");
            column11.SetColumnDescription("Temperature");
            list.Add(column11);

            IUDOFindColumn column12 = new UDOFindColumn();
            column12.SetColumnAlias("U_Remarks");
            column12.SetColumnDescription("Remarks");
            list.Add(column12);

            return list;
        }

        /// <summary>
        /// The unique key covers RsnCode alone, not RsnCode together with VGrpCode, so a reason
        /// code can appear only once across all groups. For example, adding R1 under group G1 and
        /// then R1 under G2 fails on the second insert.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var list = new List<IUDOTableKey>();
            UDOTableKey index = new UDOTableKey("Index", TableName, new[] { "RsnCode" })
            {
                Unique = BoYesNoEnum.tYES,
            };

            list.Add(index);
            return list;
        }
    }
}
