/*
 * Defines the schema and registration settings for a ReasonNcmr master-data object. CreateUDOTable
 * overrides the base hook and combines the header fields, find columns and a unique key on RsnCode
 * from the private Define methods. It then sets the same registration flags as the inspector table
 * and an authorization bound to this object's code. SetChildTables is empty, so the object has no
 * lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ReasonNcmr
{
    [TableInstall]
    public partial class ReasonNcmrTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager, which supplies TableName, TableDescription,
        /// ObjectCode and ArchiveTableName.
        /// </summary>
        public ReasonNcmrTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // A single-entry list, filled and then handed to the AuthorizationUDO inside the
            // initializer below.
            List<DocumentAuthorizationInfo> docAuths = new List<DocumentAuthorizationInfo>();
            // The document authorization uses the table description as its display name and is
            // placed in the same DORBEFEN_QCSET group as the inspectors.
            docAuths.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));

            // The flags match the inspector table: logging, find and delete are enabled, while
            // archive, cancel, close, default form and year transfer are disabled.
            var result = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                BoUTBTableType.bott_MasterData, DefineKeys())
            {

                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, docAuths)
            };
            return result;
        }

        /// <summary>
        /// Left empty because the reason object has no lines tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineHeaderFields()
        {
            var result = new List<IUDOField>
            {
                new UDOTableField
                {
                    // Field names carry no U_ prefix here, but the find columns must use it.
                    // RsnName allows up to 100 characters, and RsnRemarks is a memo field with no
                    // edit size.
                    Name = "RsnCode",
                    Description = "Reason Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 20
                },
                new UDOTableField
                {
                    Name = "RsnName",
                    Description = "Reason Name",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 100
                },
                new UDOTableField
                {
                    Name = "RsnRemarks",
                    Description = "Reason Remarks",
                    Type = BoFieldTypes.db_Memo
                },
                new UDOTableField
                {
                    Name = "RsnGrpCode",
                    Description = "Reason Group Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 20
                },
            };
            return result;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>
            {
                new UDOFindColumn
                {
                    // Code is the built-in key column and takes no prefix. The remaining four
                    // aliases mirror the four header fields, including the memo field RsnRemarks.
                    ColumnAlias = "Code",
                    ColumnDescription = "Code"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_RsnCode",
                    ColumnDescription = "Reason Code"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_RsnName",
                    ColumnDescription = "Reason Name"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_RsnRemarks",
                    ColumnDescription = "Reason Remarks"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_RsnGrpCode",
                    ColumnDescription = "Reason Group Code"
                },
            };
            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, new string[] { "RsnCode" })
                {
                    // A second reason record with an existing RsnCode cannot be stored, although
                    // Code remains the object's key.
                    Unique = BoYesNoEnum.tYES
                }

            };
            return result;
        }
    }
}
