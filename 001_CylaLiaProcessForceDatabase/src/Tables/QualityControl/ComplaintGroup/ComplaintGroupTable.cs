/*
 * Defines the complaint group master-data UDO: six header fields, six find columns and a unique
 * key on the group code. CreateUDOTable builds the definition from the private builders and
 * registers it under UdoCode and TableName. It adds one authorization entry in the DORBEFEN_CMSET
 * group below the CT_ProcessForce parent, the same group the complaint reason table uses. The
 * object can be found, logged and deleted, but not archived, cancelled or closed, and it has no
 * child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ComplaintGroup
{
    /// <summary>
    /// Master-data UDO for complaint groups, set up the same way as complaint reasons and sharing
    /// the DORBEFEN_CMSET authorization group.
    /// </summary>
    [TableInstall]
    public partial class ComplaintGroupTable : UDOManager
    {
        public ComplaintGroupTable(IUIDIConnection connection) : base(connection)
        { }
        /// <summary>
        /// The description Complaint Group is written out separately for the authorization entry
        /// and for the table, so changing one does not change the other.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> authorizationInfos = new List<DocumentAuthorizationInfo>();
            authorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Complaint Group", "DORBEFEN_CMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), base.TableName, "Complaint Group", BoUTBTableType.bott_MasterData, this.GetIndexes());
            // The registered code comes from UdoCode, the same value listed in the authorization
            // entry, while the registered name comes from TableName.
            udoTable.RegisteredUDOCode = UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = this.ArchiveTableName;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos);
            return udoTable;
        }

        /// <summary>
        /// Empty, because groups have no line table.
        /// </summary>
        protected override void SetChildTables()
        { }

        /// <summary>
        /// GrpCode takes up to 20 characters, the same size as the GrpCode field of complaint
        /// reasons, and GrpName takes up to 100. Customer, Supplier and Internal are one-character
        /// alpha fields, so each holds a single character.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField field = (IUDOField)new UDOTableField();
            field.SetName("GrpCode");
            field.SetDescription("Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            IUDOField field1 = (IUDOField)new UDOTableField();
            field1.SetName("GrpName");
            field1.SetDescription("Group Name");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(100);
            fields.Add(field1);

            IUDOField field2 = (IUDOField)new UDOTableField();
            field2.SetName("Customer");
            field2.SetDescription("Customer");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(1);
            fields.Add(field2);

            IUDOField field3 = (IUDOField)new UDOTableField();
            field3.SetName("Supplier");
            field3.SetDescription("Supplier");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(1);
            fields.Add(field3);

            IUDOField field4 = (IUDOField)new UDOTableField();
            field4.SetName("Internal");
            field4.SetDescription("Internal");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(1);
            fields.Add(field4);

            IUDOField field5 = (IUDOField)new UDOTableField();
            field5.SetName("Remarks");
            field5.SetDescription("Remarks");
            field5.SetType(BoFieldTypes.db_Memo);
            fields.Add(field5);

            return fields;
        }

        /// <summary>
        /// Searches cover the built-in Code plus every user field except Remarks, each addressed
        /// with the U_ prefix. The memo stays out of the list.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn column = (IUDOFindColumn)new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);

            IUDOFindColumn column1 = (IUDOFindColumn)new UDOFindColumn();
            column1.SetColumnAlias("U_GrpCode");
            column1.SetColumnDescription("Group Code");
            columns.Add(column1);

            IUDOFindColumn column2 = (IUDOFindColumn)new UDOFindColumn();
            column2.SetColumnAlias("U_GrpName");
            column2.SetColumnDescription("Group Name");
            columns.Add(column2);

            IUDOFindColumn column3 = (IUDOFindColumn)new UDOFindColumn();
            column3.SetColumnAlias("U_Customer");
            column3.SetColumnDescription("Customer");
            columns.Add(column3);

            IUDOFindColumn column4 = (IUDOFindColumn)new UDOFindColumn();
            column4.SetColumnAlias("U_Supplier");
            column4.SetColumnDescription("Supplier");
            columns.Add(column4);

            IUDOFindColumn column5 = (IUDOFindColumn)new UDOFindColumn();
            column5.SetColumnAlias("U_Internal");
            column5.SetColumnDescription("Internal");
            columns.Add(column5);

            return columns;
        }

        /// <summary>
        /// The key names GrpCode as written in GetHeaderFields, without the U_ prefix the find
        /// columns use. Because it is marked unique, it rejects a second group whose group code is
        /// already stored, whatever that group's built-in Code is.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> udoTableKeyList = new List<IUDOTableKey>();
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "GrpCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            udoTableKeyList.Add(udoTableKey);

            return udoTableKeyList;
        }
    }
}
