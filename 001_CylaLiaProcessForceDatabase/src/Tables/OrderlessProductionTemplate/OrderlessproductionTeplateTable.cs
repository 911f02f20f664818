/*
 * Defines the orderless production template header as a master-data user object keyed by Code,
 * with an authorization entry, two user fields and one child line table. CreateUDOTable builds the
 * authorization list first, then the fields and find columns, and sets the same capability values
 * as the document header. Numbering series is left unset here. It then attaches the authorization
 * group, and SetChildTables links the template lines class by name.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionTemplate
{
    [TableInstall]
    public partial class OrderlessproductionTeplateTable : UDOManager
    {
        public OrderlessproductionTeplateTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> list = new List<DocumentAuthorizationInfo>();
            // Grants permission under the "DORBEFEN_PSET" entry, defaulting to full, read or none,
            // for this object code.
            list.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PSET", BoUPTOptions.bou_FullReadNone, 4, new string[1] { ObjectCode }));
            List<IUDOField> forHeaderTable = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            // As master data, the table is keyed by its Code column, which the find columns use
            // together with Name.
            IUDOTable table = new UDOTable(forHeaderTable, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.ArchiveTableName = "DORBEFEN_APRT";
            // The entry list from the top of the method reaches the table only through this group.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, list);
            return table;
        }

        protected override void SetChildTables()
        {
            // The string must equal the lines class name exactly, including its spelling, because
            // the compiler does not check it.
            ChildTablesClasses.AddRange(new string[1] { "OrderlessproductionTeplateLinesTable" });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> list = new List<IUDOField>();
            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Memo type, so no edit size is given.
            remarks.SetType(BoFieldTypes.db_Memo);
            list.Add(remarks);
            IUDOField date = new UDOTableField();
            date.SetName("Date");
            // Its description reads Create Date, unlike the document header's Date field, which is
            // described as Document Date.
            date.SetDescription("Create Date");
            date.SetType(BoFieldTypes.db_Date);
            list.Add(date);
            return list;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> list = new List<IUDOFindColumn>();
            UDOFindColumn code = new UDOFindColumn();
            // Code and Name are the system columns of a master-data table, so neither has a U_
            // prefix.
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            list.Add(code);
            UDOFindColumn name = new UDOFindColumn();
            name.SetColumnAlias("Name");
            name.SetColumnDescription("Name");
            list.Add(name);
            return list;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // Returning an empty list means the template header gets no index.
            return new List<IUDOTableKey>();
        }
    }
}
