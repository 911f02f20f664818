/*
 * Describes the header of the location queue user-defined object, a master-data record per item
 * whose lines in LocationQueueLocationsTable hold the ordered locations. CreateUDOTable combines
 * the item-code field, two find columns and a unique index into a UDOTable and sets the allowed
 * operations. SetChildTables adds the line table's class name to ChildTablesClasses. The
 * registered name reuses TableName, and the code comes from ObjectCode.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.Location.LocationQueue;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationQueue
{
    [TableInstall]
    public partial class LocationQueueTable : UDOManager
    {
        public LocationQueueTable(IUIDIConnection company) : base(company) { }

        protected override IUDOTable CreateUDOTable()
        {

            // Same flag set as the other master-data headers: log, find and delete are on;
            // archive, cancel, close, year transfer and default form are off.
            IUDOTable udoTable = new UDOTable(GetHeaderFields(),
                                              GetFindColumns(),
                                              TableName,
                                              this.TableDescription,
                                              BoUTBTableType.bott_MasterData,
                                              GetIndexes())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO
            };
            return udoTable;
        }
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[]
            {
                typeof(LocationQueueLocationsTable).Name
            });
        }

        private List<IUDOField> GetHeaderFields()
        {
            var udoFields = new List<IUDOField>();

            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            // 50 characters, matching the ItemCode field of the line table.
            itemCode.SetEditSize(50);
            udoFields.Add(itemCode);


            return udoFields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var tFindColumns = new List<IUDOFindColumn>();

            IUDOFindColumn col1 = new UDOFindColumn();
            col1.SetColumnAlias("Code");
            col1.SetColumnDescription("Code");
            tFindColumns.Add(col1);

            IUDOFindColumn col2 = new UDOFindColumn();
            // The alias carries the U_ prefix that SAP Business One gives user fields; Code is the
            // built-in key and needs none.
            col2.SetColumnAlias("U_ItemCode");
            col2.SetColumnDescription("Item Code");
            tFindColumns.Add(col2);

            return tFindColumns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique key on ItemCode: each item has at most one queue header, and its locations go
            // in the line rows.
            keys.Add(new UDOTableKey("Index", TableName, new string[] { "ItemCode" }) { Unique =BoYesNoEnum.tYES });
            return keys;
        }
    }
}
