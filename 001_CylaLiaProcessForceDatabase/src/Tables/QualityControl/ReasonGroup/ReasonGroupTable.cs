/*
 * Defines a master-data user-defined object for reason groups. CreateUDOTable builds three header
 * fields, four find columns and a unique key on RsnGrpCode, then sets the registration, flags and
 * a single permission under the CT_ProcessForce group. Its 20-character RsnGrpCode has the same
 * name and size as the field that reasons carry.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ReasonGroup
{
    [TableInstall]
    public partial class ReasonGroupTable : UDOManager
    {
        /// <summary>
        /// No state of its own; the connection only reaches UDOManager.
        /// </summary>
        public ReasonGroupTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The permission entry is labelled with the fixed string "Reason Groups" instead of
            // TableDescription.
            var authorizations = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Reason Groups", "DORBEFEN_QCSET", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };

            var table = new UDOTable(
                DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_MasterData, DefineKeys());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.ArchiveTableName = ArchiveTableName;
            // Logging, find and delete are allowed; archive, cancel, close, year transfer and a
            // default form are not.
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizations);

            return table;
        }

        protected override void SetChildTables()
        {
            // No child tables needed
        }

        /// <summary>
        /// Returns code, name and remarks, in that order.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("RsnGrpCode");
            field.SetDescription("Reason Group Code");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Allows up to 20 characters, matching RsnGrpCode in the reason object.
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("RsnGrpName");
            field2.SetDescription("Reason Group Name");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            result.Add(field2);

            // As a memo field, it takes no edit size.
            IUDOField field3 = new UDOTableField();
            field3.SetName("RsnGrpRemarks");
            field3.SetDescription("Reason Group Remarks");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            result.Add(field3);

            return result;
        }

        /// <summary>
        /// Code comes first without a prefix, followed by one U_ alias for each of the three header
        /// fields.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            IUDOFindColumn column;

            column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnGrpCode");
            column.SetColumnDescription("Reason Group Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnGrpName");
            column.SetColumnDescription("Reason Group Name");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnGrpRemarks");
            column.SetColumnDescription("Reason Group Remarks");
            result.Add(column);

            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();

            // Because the key is unique, a second group with an existing RsnGrpCode is refused. A
            // code stored in the reason object is not tied to this key by anything declared here.
            var key = new UDOTableKey("Index", TableName, "RsnGrpCode")
            {
                Unique = SAPbobsCOM.BoYesNoEnum.tYES
            };
            result.Add(key);

            return result;
        }
    }
}
