/*
 * Registers the cost category master-data UDO for installation, with both its name and its code
 * set to CT_PC_OCCT. CreateUDOTable builds the definition from a single Remarks field and two find
 * columns. It then sets what the object can do: archiving into CT_PC_ACCT, closing, finding and
 * logging are on, while deleting, cancelling, series, year transfer and a default form are off.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ProductionCosting
{
    [TableInstall]
    public class CostCategoryTable : UDOManager
    {
        public CostCategoryTable(IUIDIConnection connection) : base(connection) { }
        /// <summary>
        /// Unlike the quality-control tables, no keys and no authorization entry are passed, so
        /// this object gets neither a unique index nor its own permission entry.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> headerFields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsList();
            IUDOTable udo = new UDOTable(headerFields, findColumns, "CT_PC_OCCT", HEADER_TABLE_NAME, BoUTBTableType.bott_MasterData);
            udo.RegisteredUDOName = "CT_PC_OCCT";
            udo.RegisteredUDOCode = "CT_PC_OCCT";
            udo.CanArchive = BoYesNoEnum.tYES;
            udo.CanCancel = BoYesNoEnum.tNO;
            udo.CanClose = BoYesNoEnum.tYES;
            udo.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udo.CanDelete = BoYesNoEnum.tNO;
            udo.CanFind = BoYesNoEnum.tYES;
            udo.CanLog = BoYesNoEnum.tYES;
            udo.CanYearTransfer = BoYesNoEnum.tNO;
            udo.ManageSeries = BoYesNoEnum.tNO;
            udo.ArchiveTableName = "CT_PC_ACCT";
            return udo;
        }

        /// <summary>
        /// Searches use the table's built-in Code and Name columns. Neither is among the defined
        /// user fields, so no U_ prefix is used.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("Code");
            udoFindColumn.SetColumnDescription("Cost Category Code");
            findColumns.Add(udoFindColumn);
            IUDOFindColumn udoFindColumn2 = new UDOFindColumn();
            udoFindColumn2.SetColumnAlias("Name");
            udoFindColumn2.SetColumnDescription("Cost Category Name");
            findColumns.Add(udoFindColumn2);
            return findColumns;
        }

        /// <summary>
        /// Remarks is the only user field, and no edit size is set for the memo.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> headerFields = new List<IUDOField>();
            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            headerFields.Add(remarksField);
            return headerFields;
        }

        /// <summary>
        /// Left empty, so the cost category has a header table only.
        /// </summary>
        protected override void SetChildTables() { }
    }
}
