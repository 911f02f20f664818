/*
 * Describes the printer master-data object. CreateUDOTable combines three user fields, four find
 * columns and one unique key into a master-data definition and registers it under TableName and
 * ObjectCode. It switches on logging, find and delete, and leaves archive, cancel, close, default
 * form and year transfer off. GetHeaderFields, GetFindColumns and GetKeys each build a new list on
 * every call and share no state. SetChildTables adds nothing, so the object has only a header
 * table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PrinterMasterData
{
    public partial class PrinterMasterDataTable : UDOManager
    {
        public PrinterMasterDataTable(IUIDIConnection company) : base(company)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName,
                TableDescription, BoUTBTableType.bott_MasterData, GetKeys());


            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderFields()
        {
            var allFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();

            field.SetName("PrinterName");
            field.SetDescription("Printer Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);

            allFields.Add(field);
            
            field = new UDOTableField();

            field.SetName("PrinterAddress");
            field.SetDescription("Printer Address");
            field.SetType(BoFieldTypes.db_Alpha);
            // Address allows up to 254 characters, the widest of the three alpha fields.
            field.SetEditSize(254);

            allFields.Add(field);
            
            field = new UDOTableField();

            // PrinterCode is declared last but is the column the unique index in GetKeys uses. Its
            // 10-character limit therefore bounds every key value.
            field.SetName("PrinterCode");
            field.SetDescription("Printer Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);

            allFields.Add(field);

            return allFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var allColumns = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();

            // The first find column is the object's own Code column. The other aliases are the
            // "U_"-prefixed names of the fields in GetHeaderFields, so renaming a field there
            // means changing its alias here too.
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            allColumns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_PrinterName");
            column.SetColumnDescription("Printer Name");
            allColumns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_PrinterAddress");
            column.SetColumnDescription("Printer Address");
            allColumns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_PrinterCode");
            column.SetColumnDescription("Printer Code");
            allColumns.Add(column);

            return allColumns;
        }

        private List<IUDOTableKey> GetKeys()
        {
            var keys = new List<IUDOTableKey>();

            // The key names the field by its bare name "PrinterCode", not by the "U_" alias. With
            // Unique set, two printers cannot have the same code.
            var key = new UDOTableKey("Index", TableName, new[] { "PrinterCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);
            return keys;
        }
    }
}
