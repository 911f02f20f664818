/*
 * Defines a document-lines user table whose two numeric fields pair a required-item line number
 * with a picked-item line number. CreateUDOTable wraps the fields from CreateFieldsForTable in a
 * UDOTable with the class's TableName, TableDescription and ObjectCode. It enables archiving to a
 * fixed archive table name and supplies no find columns or indexes. No child tables are
 * registered.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    [TableInstall]
    public partial class PickReceiptRelationsTable : UDOManager
    {
        /// <summary>
        /// Forwards the connection to the base class and keeps nothing itself.
        /// </summary>
        public PickReceiptRelationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> Fields = CreateFieldsForTable();
            IUDOTable UDOTable = new UDOTable(Fields,
                                              TableName,
                                              TableDescription,
                                              SAPbobsCOM.BoUTBTableType.bott_DocumentLines);
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.RegisteredUDOCode = ObjectCode;
            // Only archiving is configured here; all other capability flags keep the UDOTable's
            // own values.
            UDOTable.CanArchive = BoYesNoEnum.tYES;
            UDOTable.ArchiveTableName = "DORBEFEN_APRE3";

            return UDOTable;
        }

        /// <summary>
        /// Left empty, so this object has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }


        /// <summary>
        /// Both fields are numeric with edit size 10, so each row links one required-item line
        /// number to one picked-item line number.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> Fields = new List<IUDOField>();

            IUDOField ReqItemLineNo = new UDOTableField();
            ReqItemLineNo.SetName("ReqItemLineNo");
            ReqItemLineNo.SetDescription("Required Item Line No.");
            ReqItemLineNo.SetType(BoFieldTypes.db_Numeric);
            ReqItemLineNo.SetEditSize(10);
            Fields.Add(ReqItemLineNo);

            IUDOField PickItemLineNo = new UDOTableField();
            PickItemLineNo.SetName("PickItemLineNo");
            PickItemLineNo.SetDescription("Picked Item Line No.");
            PickItemLineNo.SetType(BoFieldTypes.db_Numeric);
            PickItemLineNo.SetEditSize(10);
            Fields.Add(PickItemLineNo);

            return Fields;
        }

    }
}
