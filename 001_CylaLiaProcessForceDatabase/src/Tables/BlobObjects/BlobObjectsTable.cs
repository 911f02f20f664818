/*
 * Defines a user table of type bott_NoObject that stores files as rows, so no UDO is registered
 * for it. Each row holds a table code, a table name, a file name and the file data as a memo.
 * CreateUDOTable combines these fields with a single unique key, so a given pair of table code and
 * table name can appear only once. Unlike the bill-of-manufacturing tables, it has only a
 * connection-taking constructor and sets no archive options.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.BlobObjects
{
    [TableInstall]
    public partial class BlobObjectsTable : UDOManager
    {
        public BlobObjectsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            return new UDOTable(GetHeaderTableFields(), TableName, TableDescription, BoUTBTableType.bott_NoObject, GetKeys());
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// TableCode, TableName and FileName are capped at 20, 100 and 250 characters, while
        /// FileData is a memo with no edit size set.
        /// </summary>
        private List<IUDOField> GetHeaderTableFields()
        {
            var fields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("TableCode");
            field.SetDescription("Table Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);

            fields.Add(field);

            field = new UDOTableField();
            field.SetName("TableName");
            field.SetDescription("Table Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("FileName");
            field.SetDescription("File Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("FileData");
            field.SetDescription("File Data");
            field.SetType(BoFieldTypes.db_Memo);

            fields.Add(field);

            return fields;
        }

        /// <summary>
        /// The "Index" key spans TableCode and TableName with Unique set to yes, so a second row
        /// repeating an existing pair, such as the same code under the same name, is rejected by
        /// the database.
        /// </summary>
        private List<IUDOTableKey> GetKeys()
        {
            var keys = new List<IUDOTableKey>();
            UDOTableKey key =
                new UDOTableKey("Index", TableName, new string[] {"TableCode","TableName"}) {Unique = BoYesNoEnum.tYES};
            keys.Add(key);

            return keys;
        }
    }
}
