/*
 * Declares the rework-reason master-data object. CreateUDOTable combines the ReasonGroup and
 * Remarks fields with find columns on Code and Name. It sets the registration code and name from
 * the inherited ObjectCode and TableName, then fixes the capability flags. Apart from the archive
 * table name and the names supplied by the base, this definition matches the downtime-reason and
 * scrap-reason tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.Rework.ReworkReason
{
    [TableInstall]
    public partial class ReworkReasonTable : UDOManager
    {
        public ReworkReasonTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override void SetChildTables()
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            var fieldsForHeaderTable = CreateFieldsForHeaderTable();
            var udoFindColumns = CreateFindColumnsList();
            // Here the find columns go into the constructor, whereas RoutingTable assigns
            // UDOFindColumns after construction.
            var udoTable = new UDOTable(fieldsForHeaderTable, udoFindColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Each reason table in this document points to a different archive table.
            udoTable.ArchiveTableName = "DORBEFEN_ARWRS";
            return udoTable;
        }
        /// <summary>
        /// Both entries refer to the built-in Code and Name columns of a master-data table, so they
        /// need no field definitions of their own.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();
            IUDOFindColumn UDOcolumn = new UDOFindColumn();
            UDOcolumn.SetColumnAlias("Code");
            UDOcolumn.SetColumnDescription("Code");
            columns.Add(UDOcolumn);
            IUDOFindColumn Name = new UDOFindColumn();
            Name.SetColumnAlias("Name");
            Name.SetColumnDescription("Name");
            columns.Add(Name);
            return columns;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var UDOFields = new List<IUDOField>();

            IUDOField ReasonGroup = new UDOTableField();
            ReasonGroup.SetName("ReasonGroup");
            ReasonGroup.SetDescription("ReasonGroup");
            ReasonGroup.SetType(BoFieldTypes.db_Alpha);
            // Reason groups are limited to 30 characters.
            ReasonGroup.SetEditSize(30);
            UDOFields.Add(ReasonGroup);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(Remarks);

            return UDOFields;
        }
    }
}
