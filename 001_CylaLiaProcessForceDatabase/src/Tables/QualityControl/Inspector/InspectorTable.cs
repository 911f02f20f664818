/*
 * Defines a master-data user-defined object for inspectors. CreateUDOTable collects six header
 * fields, seven find columns and one unique key into a UDOTable, then sets its registration,
 * behaviour flags and permissions. Each Define helper builds a new list on every call and shares
 * no state, so they can run in any order. The header field names must stay in step with the
 * U_-prefixed find column aliases and with the key column.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Inspector
{
    [TableInstall]
    public partial class InspectorTable : UDOManager
    {
        /// <summary>
        /// Holds no state of its own; the connection goes straight to UDOManager.
        /// </summary>
        public InspectorTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The single permission entry for this object; the FullReadNone option lets the
            // permission be set to full, read-only or none.
            var authorizations = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Inspectors", "DORBEFEN_QCSET", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };

            // The field, find-column and key lists are passed in together, and the bott_MasterData
            // type makes this master data rather than a document.
            var table = new UDOTable(
                DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_MasterData, DefineKeys());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.ArchiveTableName = ArchiveTableName;
            // Change logging, the find window and outright deletion are on; archive, cancel,
            // close, year transfer and a generated default form are off.
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // Places the single permission entry under the CT_ProcessForce group, which uses the
            // same FullReadNone option.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizations);

            return table;
        }

        protected override void SetChildTables()
        {
            // No child tables needed
        }

        /// <summary>
        /// Names are given without a prefix, but the find columns and the database refer to them as
        /// U_ plus the name, so InsCode is read back as U_InsCode.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("InsCode");
            field.SetDescription("Inspector Code");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Alphanumeric fields need an edit size, so an inspector code can be at most 20
            // characters; this same column carries the unique key.
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("InsName");
            field2.SetDescription("Inspector Name");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            result.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("InsRemarks");
            field3.SetDescription("Inspector Remarks");
            // A memo field holds long text and gets no edit size, unlike the alphanumeric fields
            // around it.
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            result.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("EmployeeId");
            field4.SetDescription("Employee ID");
            field4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field4.SetEditSize(11);
            result.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("InsGrpCode");
            field5.SetDescription("Inspector Group Code");
            field5.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field5.SetEditSize(20);
            result.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("WhsCode");
            field6.SetDescription("Warehouse Code");
            field6.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field6.SetEditSize(8);
            result.Add(field6);

            return result;
        }

        /// <summary>
        /// The built-in Code column comes first and has no U_ prefix; each later column mirrors one
        /// header field, so a new field needs its own entry here.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            // One variable is reused, but every assignment creates a new UDOFindColumn, so each
            // list entry is a separate object.
            IUDOFindColumn column;

            column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_InsCode");
            column.SetColumnDescription("Inspector Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_InsName");
            column.SetColumnDescription("Inspector Name");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_InsRemarks");
            column.SetColumnDescription("Inspector Remarks");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_EmployeeId");
            column.SetColumnDescription("Employee ID");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_InsGrpCode");
            column.SetColumnDescription("Inspector Group Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_WhsCode");
            column.SetColumnDescription("Warehouse Code");
            result.Add(column);

            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();

            // The key column is named without the U_ prefix, matching DefineHeaderFields. Because
            // the key is unique, a second inspector with an existing InsCode is refused.
            var key = new UDOTableKey("Index", TableName, "InsCode")
            {
                Unique = SAPbobsCOM.BoYesNoEnum.tYES
            };
            result.Add(key);

            return result;
        }
    }
}
