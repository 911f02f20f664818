/*
 * Defines a document-lines user table with two numeric fields, a required item line number and a
 * picked item line number, so each row pairs those two lines. It follows the same path as the
 * other pick order line tables. CreateUDOTable takes the fields from CreateFieldsForTable,
 * registers the table under TableName and ObjectCode and archives into DORBEFEN_APOR3, and
 * SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    [TableInstall]
    public partial class PickOrderRelationsTable : UDOManager
    {
        public PickOrderRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = CreateFieldsForTable();
            IUDOTable result = new UDOTable(fieldsCollection, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            result.ArchiveTableName = "DORBEFEN_APOR3";
            return result;
        }
        protected override void SetChildTables()
        {
        }
        /// <summary>
        /// Both fields are 10-digit numbers that declare no link to other tables, so keeping each
        /// pair consistent is up to the code that writes rows.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField reqItemLineNoField = new UDOTableField();
            reqItemLineNoField.SetName("ReqItemLineNo");
            reqItemLineNoField.SetDescription("Required Item Line No.");
            reqItemLineNoField.SetType(BoFieldTypes.db_Numeric);
            reqItemLineNoField.SetEditSize(10);
            fields.Add(reqItemLineNoField);

            IUDOField pickItemLineNoField = new UDOTableField();
            pickItemLineNoField.SetName("PickItemLineNo");
            pickItemLineNoField.SetDescription("Picked Item Line No.");
            pickItemLineNoField.SetType(BoFieldTypes.db_Numeric);
            pickItemLineNoField.SetEditSize(10);
            fields.Add(pickItemLineNoField);

            return fields;
        }
    }
}
