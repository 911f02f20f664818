/*
 * Sets up the SAP Business One user table and user-defined object for action facts. CreateUDOTable
 * builds a header-only table from three fields and an empty find list, then turns on logging,
 * find, archive, delete and close, and leaves cancel, default form and year transfer off.
 * SetChildTables adds nothing, so the object stands alone.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.ActionFacts;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ActionFacts
{
    [TableInstall]
    public partial class ActionFactsTable : UDOManager
    {
        public ActionFactsTable(IUIDIConnection connection)
            : base(connection)
        { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsCollection();

            // bott_NoObjectAutoIncrement is the table type, and the table has no key list.
            // TableName and TableDescription name the table, and the same TableName is used again
            // below as the registered object name.
            IUDOTable table = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);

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

            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds three columns: ActionID as text of up to 200 characters, Date as a date, and Time
        /// as a date-typed column with the time subtype so it holds a time of day.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            var batchNumber = new UDOTableField();
            batchNumber.SetName("ActionID");
            batchNumber.SetDescription("Action ID");
            batchNumber.SetType(BoFieldTypes.db_Alpha);
            batchNumber.SetEditSize(200);
            fields.Add(batchNumber);

            var date = new UDOTableField();
            date.SetName("Date");
            date.SetDescription("Date");
            date.SetType(BoFieldTypes.db_Date);
            fields.Add(date);

            var time = new UDOTableField();
            time.SetName("Time");
            time.SetDescription("Time");
            time.SetType(BoFieldTypes.db_Date);
            time.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(time);

            return fields;
        }

        /// <summary>
        /// Returns an empty list, so the object is registered with no find columns.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var findColumns = new List<IUDOFindColumn>();

            return findColumns;
        }
    }
}
