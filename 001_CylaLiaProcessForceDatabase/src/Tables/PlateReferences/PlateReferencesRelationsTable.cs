/*
 * Defines a document-lines user table that pairs a required-item line number with a picked-item
 * line number. Unlike the operation tables, it hard-codes DORBEFEN_PLR3 as the table name,
 * registered name and code, passes no key collection, and sets only the archive settings on the
 * table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlateReferences
{
    [TableInstall()]
    public class PlateReferencesRelationsTable : UDOManager
    {
        public PlateReferencesRelationsTable(IUIDIConnection connection)
            : base(connection)
        {

        }
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The table name is written out rather than taken from TableName, so it must match the
            // registered name and code below. TableDescription still comes from UDOManager.
            var table = new UDOTable(fields, "DORBEFEN_PLR3", TableDescription
                , BoUTBTableType.bott_DocumentLines);
            table.RegisteredUDOName = "DORBEFEN_PLR3";
            table.RegisteredUDOCode = "DORBEFEN_PLR3";
            table.CanArchive = BoYesNoEnum.tYES;
            // Archive name keeps the pattern of inserting "A" after the "DORBEFEN_" prefix.
            table.ArchiveTableName = "DORBEFEN_APLR3";
            return table;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // Both columns are numeric with size 10 and hold line numbers. Nothing here declares a
            // pair unique, since no key collection is passed.
            IUDOField field = new UDOTableField();
            field.SetName("ReqItemLineNo");
            field.SetDescription("Required Item Line No.");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("PickItemLineNo");
            field2.SetDescription("Picked Item Line No.");
            field2.SetType(BoFieldTypes.db_Numeric);
            field2.SetEditSize(10);
            fields.Add(field2);

            return fields;
        }
    }
}
