/*
 * Defines a standalone master-data user table whose rows hold a named setting, a short text value,
 * a numeric user signature and a long memo value. CreateUDOTable gathers the four header fields,
 * an empty find-column list and an empty key list, then registers the table under its own name
 * with the object code. Every capability flag is set to tNO, so the object gets no logging, find,
 * archive, cancel, delete, close, default form or year-transfer support. SetChildTables adds
 * nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Tables;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.UserSetings
{
    [TableInstall]
    public partial class ResourceTable : UDOManager
    {
        public ResourceTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            var findFields = CreateFindColumnsCollection();
            var keys = CreateKeysCollection();
            var table = new UDOTable(fields, findFields, TableName, TableDescription, BoUTBTableType.bott_MasterData, keys)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tNO,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO
            };
            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Fields are added in a fixed order, and the names must stay exactly as written, including
        /// "Settting", because they name the stored columns.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("Settting");
            field.SetDescription("Settting");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(25);
            fields.Add(field);

            IUDOField Value = new UDOTableField();

            Value.SetName("Value");
            Value.SetDescription("Value");
            Value.SetType(BoFieldTypes.db_Alpha);
            // Value holds at most 200 characters, and LValue is the memo field for text beyond
            // that.
            Value.SetEditSize(200);
            fields.Add(Value);
            IUDOField userSign = new UDOTableField();

            userSign.SetName("UserSign");
            userSign.SetDescription("UserSign");
            userSign.SetType(BoFieldTypes.db_Numeric);
            userSign.SetEditSize(11);
            fields.Add(userSign);

            IUDOField lvalue = new UDOTableField();

            lvalue.SetName("LValue");
            lvalue.SetDescription("Long Value");
            lvalue.SetType(BoFieldTypes.db_Memo);
            lvalue.SetEditSize(1);
            fields.Add(lvalue);

            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            // The list stays empty, so no find columns are registered, which matches CanFind being
            // tNO.
            var columnCollection = new List<IUDOFindColumn>();

            return columnCollection;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // No keys are defined, so nothing at this level enforces uniqueness of Settting values
            // or of Settting and UserSign pairs.
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
