/*
 * Defines a master-data user-defined object for downtime reasons and hands it to the UDOManager
 * base as an IUDOTable. CreateUDOTable is the entry point. It pulls the header field list and the
 * find-column list from the two private builders and wraps them in one UDOTable. It then sets the
 * registration code, the registration name and the capability flags. No child tables are
 * registered, so SetChildTables stays empty.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.DownTimeReason
{
    [TableInstall]
    public partial class DownTimeReasonTable : UDOManager
    {
        public DownTimeReasonTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override void SetChildTables()
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // Both builders return new lists on each call, so every CreateUDOTable call yields a
            // separate definition.
            var fieldsForHeaderTable = CreateFieldsForHeaderTable();
            var udoFindColumns = CreateFindColumnsList();
            // As a bott_MasterData table it has the built-in Code and Name columns, which is why
            // the find list can use them without declaring them as fields.
            var udoTable = new UDOTable(fieldsForHeaderTable, udoFindColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            // Logging, find, archive, delete and close are enabled, while cancel, a generated
            // default form and year transfer are off.
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ADTRS";
            return udoTable;
        }

        /// <summary>
        /// The find dialog searches on Code and Name only.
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
            // Alpha fields need an edit size; this one caps a reason group at 30 characters.
            ReasonGroup.SetEditSize(30);
            UDOFields.Add(ReasonGroup);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            // Memo fields take no edit size and hold free-length text.
            Remarks.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(Remarks);

            return UDOFields;
        }
    }
}
