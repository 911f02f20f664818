/*
 * Builds the print-label definition master data object. Its eight header fields link a definition
 * code to a label code, a printer code, a quantity and a stored user query, and it has one child
 * table. CreateUDOTable combines these fields with two find columns and sets the same find, delete
 * and log on, archive, cancel, close, default form and year transfer off flags as the
 * preferred-vendor header. It calls the UDOTable constructor that takes no index list, so no
 * unique key is declared and nothing at this level stops two rows from sharing a DefCode. The
 * class has no TableInstall attribute and default internal access.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PrintLabelDefinition
{
    class PrintLabelDefinitionTable : UDOManager
    {
        public PrintLabelDefinitionTable(IUIDIConnection company) : base(company)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var udoTable = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsList(), TableName,
                                                TableDescription, BoUTBTableType.bott_MasterData);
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
            // The child table is registered by class name as a string, so renaming
            // LabelDataFieldsTable means updating this entry.
            ChildTablesClasses.AddRange(new[] {
               "LabelDataFieldsTable"
                });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();
            IUDOField field = new UDOTableField();
            field.SetName("DefCode");
            field.SetDescription("Definition Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("LblCode");
            field.SetDescription("Label Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("PrtCode");
            field.SetDescription("Printer Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            // The numeric fields set no edit size, so whatever default UDOTableField applies is
            // used for their width.
            field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field);

            field = new UDOTableField();
            // The three UsrQuery numeric fields and UserQueryName together identify a stored query
            // by internal key, category, object type and name. UserQueryName does not follow the
            // UsrQuery prefix, so match field names exactly when querying them.
            field.SetName("UsrQueryIntKey");
            field.SetDescription("User Query Internal Key");
            field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("UsrQueryCategory");
            field.SetDescription("User Query Category");
            field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("UserQueryName");
            field.SetDescription("User Query Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("UsrQueryObjType");
            field.SetDescription("User Query Object Type");
            field.SetType(BoFieldTypes.db_Numeric);
            fields.Add(field);
            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn = new UDOFindColumn();
            // Code is the table's own key column and takes no U_ prefix. U_DefCode is the DefCode
            // user field declared above, with the prefix SAP Business One adds to user fields.
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            findColumns.Add(findColumn);
            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_DefCode");
            findColumn.SetColumnDescription("Definition Code");
            findColumns.Add(findColumn);
            return findColumns;
        }
    }
}
