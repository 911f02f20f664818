/*
 * Defines the complaint reason master-data UDO, built the same way as the complaint group table.
 * CreateUDOTable takes seven header fields, seven find columns and a unique key on the reason code
 * from the private builders. It registers the object under UdoCode and TableName, with an
 * authorization entry in the shared DORBEFEN_CMSET group. Each reason carries a group code of the
 * same 20-character size as the group table's GrpCode, though nothing here declares a link between
 * the two tables. Finding, logging and deleting are on, while archiving, cancelling and closing
 * are off.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ComplaintReason
{
    /// <summary>
    /// Master-data UDO for complaint reasons, registered under the DORBEFEN_CMSET authorization group
    /// and picked up for installation through the TableInstall attribute.
    /// </summary>
    [TableInstall]
    public partial class ComplaintReasonTable : UDOManager
    {
        public ComplaintReasonTable(IUIDIConnection connection) : base(connection)
        { }
        /// <summary>
        /// Complaint Reason is written out separately for the authorization entry and for the table
        /// description. The entry lists UdoCode, the same value registered as the UDO code below.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> authorizationInfos = new List<DocumentAuthorizationInfo>();
            authorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Complaint Reason", "DORBEFEN_CMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), base.TableName, "Complaint Reason", BoUTBTableType.bott_MasterData, this.GetIndexes());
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
            // The CT_ProcessForce parent and bou_FullReadNone match the group and acceptance
            // quality limit tables, so all three entries name the same parent.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos);
            return udoTable;
        }

        protected override void SetChildTables()
        { }

        /// <summary>
        /// RsnCode and GrpCode each hold up to 20 characters, and RsnName holds up to 100. GrpCode
        /// is a plain alpha field of the same size as the group table's GrpCode, so any group code
        /// fits.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField field = (IUDOField)new UDOTableField();
            field.SetName("RsnCode");
            field.SetDescription("Reason Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            IUDOField field1 = (IUDOField)new UDOTableField();
            field1.SetName("RsnName");
            field1.SetDescription("Reason Name");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(100);
            fields.Add(field1);

            IUDOField field2 = (IUDOField)new UDOTableField();
            field2.SetName("GrpCode");
            field2.SetDescription("Group Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            fields.Add(field2);

            // Customer, Supplier and Internal are one-character alpha fields, each holding a
            // single character, as in the group table.
            IUDOField field3 = (IUDOField)new UDOTableField();
            field3.SetName("Customer");
            field3.SetDescription("Customer");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(1);
            fields.Add(field3);

            IUDOField field4 = (IUDOField)new UDOTableField();
            field4.SetName("Supplier");
            field4.SetDescription("Supplier");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(1);
            fields.Add(field4);

            IUDOField field5 = (IUDOField)new UDOTableField();
            field5.SetName("Internal");
            field5.SetDescription("Internal");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetEditSize(1);
            fields.Add(field5);

            // Remarks is a memo with no edit size set, and it is the only header field left out of
            // the find columns.
            IUDOField field6 = (IUDOField)new UDOTableField();
            field6.SetName("Remarks");
            field6.SetDescription("Remarks");
            field6.SetType(BoFieldTypes.db_Memo);
            fields.Add(field6);                

            return fields;
        }

        /// <summary>
        /// Besides the built-in Code, every user field except Remarks can be searched through its
        /// U_-prefixed alias, so reasons can also be looked up by group code.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn column = (IUDOFindColumn)new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);

            IUDOFindColumn column1 = (IUDOFindColumn)new UDOFindColumn();
            column1.SetColumnAlias("U_RsnCode");
            column1.SetColumnDescription("Reason Code");
            columns.Add(column1);

            IUDOFindColumn column2 = (IUDOFindColumn)new UDOFindColumn();
            column2.SetColumnAlias("U_RsnName");
            column2.SetColumnDescription("Reason Name");
            columns.Add(column2);

            IUDOFindColumn column3 = (IUDOFindColumn)new UDOFindColumn();
            column3.SetColumnAlias("U_GrpCode");
            column3.SetColumnDescription("Group Code");
            columns.Add(column3);

            IUDOFindColumn column4 = (IUDOFindColumn)new UDOFindColumn();
            column4.SetColumnAlias("U_Customer");
            column4.SetColumnDescription("Customer");
            columns.Add(column4);

            IUDOFindColumn column5 = (IUDOFindColumn)new UDOFindColumn();
            column5.SetColumnAlias("U_Supplier");
            column5.SetColumnDescription("Supplier");
            columns.Add(column5);

            IUDOFindColumn column6 = (IUDOFindColumn)new UDOFindColumn();
            column6.SetColumnAlias("U_Internal");
            column6.SetColumnDescription("Internal");
            columns.Add(column6);

            return columns;
        }

        /// <summary>
        /// A unique key named Index over RsnCode, spelled as in GetHeaderFields, rejects a second
        /// reason with a reason code that is already stored. GrpCode is not part of the key, so
        /// several reasons may share one group.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> udoTableKeyList = new List<IUDOTableKey>();
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "RsnCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            udoTableKeyList.Add(udoTableKey);


            return udoTableKeyList;
        }
    }
}
