/*
 * Defines a master-data user-defined object for quality-control reasons. CreateUDOTable joins four
 * header fields, five find columns and a unique key on RsnCode into one UDOTable, then sets its
 * flags and permission. Each reason stores a RsnGrpCode whose name and 20-character size match the
 * reason group code field.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Reason
{
    [TableInstall]
    public partial class ReasonTable : UDOManager
    {
        /// <summary>
        /// Stateless; the connection is passed unchanged to UDOManager.
        /// </summary>
        public ReasonTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the inspector and reason group objects, this permission entry is labelled
            // with TableDescription rather than a fixed string.
            var authorizations = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };

            // The Define helpers run here, in argument order, each returning a new list.
            var table = new UDOTable(
                DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_MasterData, DefineKeys());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.ArchiveTableName = ArchiveTableName;
            // Records are logged, searchable and deletable, but cannot be archived, cancelled,
            // closed or carried into a new year, and no default form is generated.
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
        /// Field names carry no prefix here; find columns address them as U_RsnCode and so on.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("RsnCode");
            field.SetDescription("Reason Code");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("RsnName");
            field2.SetDescription("Reason Name");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            result.Add(field2);

            // Memo type, so no edit size is set.
            IUDOField field3 = new UDOTableField();
            field3.SetName("RsnRemarks");
            field3.SetDescription("Reason Remarks");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            result.Add(field3);

            IUDOField field4 = new UDOTableField();
            // Holds up to 20 characters, the same size as RsnGrpCode in the reason group object.
            // No key or link between the two is declared in this definition.
            field4.SetName("RsnGrpCode");
            field4.SetDescription("Reason Group Code");
            field4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field4.SetEditSize(20);
            result.Add(field4);

            return result;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            IUDOFindColumn column;

            // Code is the built-in column and takes no U_ prefix; the other four aliases must
            // match the header names above.
            column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnCode");
            column.SetColumnDescription("Reason Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnName");
            column.SetColumnDescription("Reason Name");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnRemarks");
            column.SetColumnDescription("Reason Remarks");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_RsnGrpCode");
            column.SetColumnDescription("Reason Group Code");
            result.Add(column);

            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();

            // The unique key on RsnCode refuses a second reason that reuses an existing code.
            var key = new UDOTableKey("Index", TableName, "RsnCode")
            {
                Unique = SAPbobsCOM.BoYesNoEnum.tYES
            };
            result.Add(key);

            return result;
        }
    }
}
