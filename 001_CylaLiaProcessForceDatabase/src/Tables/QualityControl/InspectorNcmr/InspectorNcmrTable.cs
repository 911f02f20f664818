/*
 * Defines the schema and registration settings for an InspectorNcmr master-data object.
 * CreateUDOTable overrides the base UDOManager hook and builds the object from three private
 * methods: one for the header fields, one for the find columns and one for the unique key. It then
 * sets the registration flags and a two-level authorization whose document entry is bound to this
 * object's code. SetChildTables is empty, so the object has a header table only.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectorNcmr
{
    [TableInstall]
    public partial class InspectorNcmrTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; TableName, TableDescription, ObjectCode and
        /// ArchiveTableName used below are base-class members.
        /// </summary>
        public InspectorNcmrTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Built before the UDOTable so it can be passed to the AuthorizationUDO at the end of
            // the initializer; it holds one entry.
            List<DocumentAuthorizationInfo> docAuths = new List<DocumentAuthorizationInfo>();
            // Adds a document authorization named "NCMR Inspectors" under the DORBEFEN_QCSET group,
            // defaulting to full, read or none, and tied only to this object's code.
            docAuths.Add(new DocumentAuthorizationInfo(TableName, "NCMR Inspectors", "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));

            // Each Define method returns a new list on every call. bott_MasterData records are
            // keyed by the built-in Code column, which is the first find column. Logging, find and
            // delete are enabled, while archive, cancel, close, default form and year transfer are
            // disabled.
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
        /// Left empty because the inspector object has no lines tables.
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
                    // Field names are given without a prefix. The find columns refer to the same
                    // fields with the U_ prefix that SAP Business One adds to user-defined fields,
                    // so renaming a field here means renaming its find column as well. InsCode is
                    // also the unique-key column.
                    Name = "InsCode",
                    Description = "Inspector Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 20
                },
                new UDOTableField
                {
                    Name = "InsRemarks",
                    Description = "Inspector Remarks",
                    Type = BoFieldTypes.db_Memo
                },
                new UDOTableField
                {
                    Name = "EmployeeId",
                    Description = "Employee ID",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 11
                },
                new UDOTableField
                {
                    Name = "InsGrpCode",
                    Description = "Inspector Group Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 20
                },
                new UDOTableField
                {
                    Name = "WhsCode",
                    Description = "Warehouse Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 8
                }
            };
            return result;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>
            {
                new UDOFindColumn
                {
                    // Code is the built-in key of a master-data table, so it has no U_ prefix. The
                    // other five aliases match the five header fields in order.
                    ColumnAlias = "Code",
                    ColumnDescription = "Code"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_InsCode",
                    ColumnDescription = "Inspector Code"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_InsRemarks",
                    ColumnDescription = "Inspector Remarks"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_EmployeeId",
                    ColumnDescription = "Employee ID"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_InsGrpCode",
                    ColumnDescription = "Inspector Group Code"
                },
                new UDOFindColumn
                {
                    ColumnAlias = "U_WhsCode",
                    ColumnDescription = "Warehouse Code"
                }
            };
            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, new string[] { "InsCode" })
                {
                    // Two inspector records cannot share an InsCode value, even though Code stays
                    // the object's own key.
                    Unique = BoYesNoEnum.tYES
                }

            };
            return result;
        }
    }
}
