/*
 * Defines the label master-data object. CreateUDOTable builds the table definition from three user
 * fields, four find columns and one unique key, registers it under TableName and ObjectCode, and
 * sets which operations the object allows. The helper methods share no state and each builds a new
 * list on every call. Their results go straight into the UDOTable constructor, so the fields, find
 * columns and key all describe the same table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Label
{
    [TableInstall]
    public partial class LabelTable : UDOManager
    {
        public LabelTable(IUIDIConnection company) : base(company)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsList(), TableName,
                TableDescription, BoUTBTableType.bott_MasterData, GetKeys());


            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;

            udoTable.ArchiveTableName = ArchiveTableName;
            // Logging, find and delete are switched on; archive, cancel, close, default form and
            // year transfer stay off.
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

        /// <summary>
        /// Left empty, so the object consists of its header table alone.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            

            // Field names are given without the "U_" prefix. The find columns refer to these
            // columns by their prefixed alias, and the key refers to them by the bare name.
            var allFileds= new List<IUDOField>();

            IUDOField field = new UDOTableField();

            // LabelCode is limited to 20 characters and is the column the unique index in GetKeys
            // is built on.
            field.SetName("LabelCode");
            field.SetDescription("Label Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);

            allFileds.Add(field);

            field = new UDOTableField();

            field.SetName("LabelName");
            field.SetDescription("Label Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);

            allFileds.Add(field);

            field = new UDOTableField();

            // Remarks is a memo field, so no edit size is set for it.
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);

            allFileds.Add(field);
            
            

            return allFileds;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> aliases = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            // "Code" is the object's own code column and is listed ahead of the user fields.
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_LabelCode");
            column.SetColumnDescription("Label Code");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_LabelName");
            column.SetColumnDescription("Label Name");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_Remarks");
            column.SetColumnDescription("Remarks");
            aliases.Add(column);
            return aliases;
        }

        private List<IUDOTableKey> GetKeys()
        {
            var keys = new List<IUDOTableKey>();

            // A single key named "Index" over LabelCode. Because Unique is set to yes, two labels
            // cannot share the same code.
            var key = new UDOTableKey("Index", TableName, new[] { "LabelCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);
            return keys;
        }

    }
}
