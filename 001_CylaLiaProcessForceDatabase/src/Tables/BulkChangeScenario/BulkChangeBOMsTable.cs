/*
 * Defines, for install time, the schema of the master-data lines user-defined table
 * "DORBEFEN_BCS1", with one row per BOM holding its BOM and item codes, current revision, two
 * one-character flags and the new revision status and code. CreateUDOTable asks
 * CreateFieldsForTable for the seven field definitions, wraps them in a UDOTable with archiving
 * switched on and hands it back to the UDOManager base. SetChildTables adds nothing, so the table
 * has no children.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    [TableInstall]
    public class BulkChangeBOMsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager; the class declares no fields, so all it
        /// adds is the table definition built in CreateUDOTable.
        /// </summary>
        public BulkChangeBOMsTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // The fields are built first because the UDOTable constructor takes the finished list.
            var fields = CreateFieldsForTable();
            // Table name, registered name and registered code are all "DORBEFEN_BCS1", so a rename
            // has to change all three together.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_BCS1", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_BCS1";
            table.RegisteredUDOCode = "DORBEFEN_BCS1";
            // ARCHIVE_TABLE_NAME and TableDescription are not declared in this class, so both come
            // from the UDOManager base.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        /// <summary>
        /// Left empty because this table registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fieldList = new List<IUDOField>();
            IUDOField field;

            field = new UDOTableField();
            field.SetName("BOMCode");
            field.SetDescription("BOM Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // Code fields get 50 characters, while the revision fields below get 20.
            field.SetEditSize(50);
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("Selected");
            field.SetDescription("Selected");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            // Selected and NewRevision are one-character flags whose default "Y" exactly fills the
            // edit size of 1, so a row added without these values starts with both set to "Y".
            field.DefaultValue = "Y";
            fieldList.Add(field);            

            field = new UDOTableField();
            field.SetName("NewRevision");
            field.SetDescription("New Revision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            fieldList.Add(field);

            field = new UDOTableField();
            // NewRevStatus and NewRevCode set no default value, unlike the two flags above.
            field.SetName("NewRevStatus");
            field.SetDescription("New Revision Status");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            fieldList.Add(field);

            field = new UDOTableField();
            field.SetName("NewRevCode");
            field.SetDescription("New Revision Code");
            field.SetEditSize(20);
            field.SetType(BoFieldTypes.db_Alpha);
            fieldList.Add(field);           

            return fieldList;
        }
    }
}
