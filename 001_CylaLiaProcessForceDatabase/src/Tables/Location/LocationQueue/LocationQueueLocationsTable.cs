/*
 * Describes the line table of the location queue object, where each row places one location at a
 * numbered position in an item's queue. It is a MasterDataLines table with no children and is
 * registered as the child of LocationQueueTable. CreateUDOTable passes the three fields and two
 * unique keys to the UDOTable constructor and sets only CanLog beyond them.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationQueue
{
    [TableInstall]
    public partial class LocationQueueLocationsTable : UDOManager
    {
        public LocationQueueLocationsTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(GetChildFields(),
                                              TableName,
                                              "Location Queue: Locations",
                                              BoUTBTableType.bott_MasterDataLines,
                                              GetIndexes())
            {
                RegisteredUDOCode = this.UdoCode,
                RegisteredUDOName = this.TableName,
                ArchiveTableName = this.TableArchiveName,
                CanLog = BoYesNoEnum.tYES
            };

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var udoFields = new List<IUDOField>();     

            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            udoFields.Add(itemCode);

            IUDOField queueNo = new UDOTableField();
            queueNo.SetName("QueueNo");
            queueNo.SetDescription("Queue No.");
            // The field is numeric rather than alpha, so queue positions are stored as integers.
            queueNo.SetType(BoFieldTypes.db_Numeric);
            queueNo.SetEditSize(11);
            udoFields.Add(queueNo);

            IUDOField location = new UDOTableField();
            location.SetName("LocCode");
            location.SetDescription("Location Code");
            location.SetType(BoFieldTypes.db_Alpha);
            location.SetEditSize(8);
            // Size 8, the same as LocCode in LocationMasterDataTable.
            udoFields.Add(location);            

            return udoFields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Two unique keys per item: QNoIdx lets each queue number occur once and LocIdx lets
            // each location occur once. For item A with rows (1, L1) and (2, L2), adding (2, L3)
            // breaks QNoIdx and adding (3, L1) breaks LocIdx.
            keys.Add(new UDOTableKey("QNoIdx", TableName, new string[] { "ItemCode", "QueueNo" }) { Unique =BoYesNoEnum.tYES });
            keys.Add(new UDOTableKey("LocIdx", TableName, new string[] { "ItemCode", "LocCode" }) { Unique =BoYesNoEnum.tYES});
            return keys;
        }

    }
}
