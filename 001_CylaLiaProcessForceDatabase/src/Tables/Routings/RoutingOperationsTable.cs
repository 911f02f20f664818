/*
 * Defines the schema and object settings for a master-data-lines user table holding the operations
 * of a routing, one row per routing code and routing-operation number. CreateUDOTable combines the
 * fields from CreateFieldsForTable and the unique index from CreateKeysCollection into a UDOTable,
 * then sets the registration and capability flags. Those flags match
 * RoutingOperationsResourcesTable except for the archive table name. RtgCode and RtgOprCode form
 * the key here and are also the first two key columns of the resources table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    [TableInstall]
    public partial class RoutingOperationsTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; table creation waits for CreateUDOTable.
        /// </summary>
        public RoutingOperationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Uses the same flag values as RoutingOperationsResourcesTable, so changing a capability
        /// in one table without the other makes the two routing tables behave differently.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows are written to this table, which is separate from the one the
            // resources table uses.
            table.ArchiveTableName = "DORBEFEN_ARTG1";
            return table;
        }




        /// <summary>
        /// Empty override, so this object registers no child tables here.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list on each call, in the order fields are added. Several single-character
        /// fields also get a DefaultValue, which is filled in when a row is stored without that
        /// field.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var udoFields = new List<IUDOField>();

            UDOTableField rtgCode = new UDOTableField();
            rtgCode.SetName("RtgCode");
            rtgCode.SetDescription("Routing Code");
            rtgCode.SetType(BoFieldTypes.db_Alpha);
            rtgCode.SetEditSize(20);
            udoFields.Add(rtgCode);

            // Numeric, 10 wide, and part of the unique key together with RtgCode.
            UDOTableField rtgOprCode = new UDOTableField();
            rtgOprCode.SetName("RtgOprCode");
            rtgOprCode.SetDescription("Routing-Operation Code");
            rtgOprCode.SetType(BoFieldTypes.db_Numeric);
            rtgOprCode.SetEditSize(10);
            udoFields.Add(rtgOprCode);

            // OprCode is not part of the key, so one operation code can appear twice in a routing
            // under different RtgOprCode values, for example 10 and 20.
            UDOTableField oprCode = new UDOTableField();
            oprCode.SetName("OprCode");
            oprCode.SetDescription("Operation Code");
            oprCode.SetType(BoFieldTypes.db_Alpha);
            oprCode.SetEditSize(20);
            udoFields.Add(oprCode);

            // The index does not cover OprSequence, so two rows with the same sequence number are
            // not rejected by the key.
            UDOTableField oprSequence = new UDOTableField();
            oprSequence.SetName("OprSequence");
            oprSequence.SetDescription("Operation Sequence");
            oprSequence.SetType(BoFieldTypes.db_Numeric);
            oprSequence.SetEditSize(10);
            udoFields.Add(oprSequence);

            UDOTableField oprOverlayId = new UDOTableField();
            oprOverlayId.SetName("OprOverlayId");
            oprOverlayId.SetDescription("Operation Overlay ID");
            oprOverlayId.SetType(BoFieldTypes.db_Numeric);
            oprOverlayId.SetEditSize(10);
            udoFields.Add(oprOverlayId);

            UDOTableField oprOverlayCode = new UDOTableField();
            oprOverlayCode.SetName("OprOverlayCode");
            oprOverlayCode.SetDescription("Operation Overlay Code");
            oprOverlayCode.SetType(BoFieldTypes.db_Alpha);
            oprOverlayCode.SetEditSize(20);
            udoFields.Add(oprOverlayCode);

            UDOTableField oprOverlayQty = new UDOTableField();
            oprOverlayQty.SetName("OprOverlayQty");
            oprOverlayQty.SetDescription("Operation Overlay Quantity");
            oprOverlayQty.SetType(BoFieldTypes.db_Float);
            oprOverlayQty.SetSubType(BoFldSubTypes.st_Quantity);
            udoFields.Add(oprOverlayQty);

            UDOTableField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            udoFields.Add(remarks);

            // IgnoreYield defaults to "Y", while HasRelations, QCActive, Rounding and
            // ForceExecOrder default to "N".
            UDOTableField ignoreYield = new UDOTableField();
            ignoreYield.SetName("IgnoreYield");
            ignoreYield.SetDescription("Calculate without Yield");
            ignoreYield.SetType(BoFieldTypes.db_Alpha);
            ignoreYield.DefaultValue = "Y";
            ignoreYield.SetEditSize(1);
            udoFields.Add(ignoreYield);

            UDOTableField hasRelations = new UDOTableField();
            hasRelations.SetName("HasRelations");
            hasRelations.SetDescription("HasRelations");
            hasRelations.SetType(BoFieldTypes.db_Alpha);
            hasRelations.DefaultValue = "N";
            hasRelations.SetEditSize(1);
            udoFields.Add(hasRelations);

            // An edit size of 2 fits the two-character default "NO" exactly; a size of 1 could not
            // store it.
            UDOTableField relationType = new UDOTableField();
            relationType.SetName("RelationType");
            relationType.SetDescription("RelationType");
            relationType.SetType(BoFieldTypes.db_Alpha);
            relationType.DefaultValue = "NO";
            relationType.SetEditSize(2);
            udoFields.Add(relationType);

            UDOTableField qcActive = new UDOTableField();
            qcActive.SetName("QCActive");
            qcActive.SetDescription("QC Active");
            qcActive.SetType(BoFieldTypes.db_Alpha);
            qcActive.DefaultValue = "N";
            qcActive.SetEditSize(1);
            udoFields.Add(qcActive);

            UDOTableField rounding = new UDOTableField();
            rounding.SetName("Rounding");
            rounding.SetDescription("Rounding");
            rounding.SetType(BoFieldTypes.db_Alpha);
            rounding.DefaultValue = "N";
            rounding.SetEditSize(1);
            udoFields.Add(rounding);

            UDOTableField testProtocolNo = new UDOTableField();
            testProtocolNo.SetName("TestProtocolNo");
            testProtocolNo.SetDescription("Test Protocol Number");
            testProtocolNo.SetType(BoFieldTypes.db_Alpha);
            testProtocolNo.SetEditSize(20);
            udoFields.Add(testProtocolNo);
            
            UDOTableField forceExecOrder = new UDOTableField();
            forceExecOrder.SetName("ForceExecOrder");
            forceExecOrder.SetDescription("Force Execution Order");
            forceExecOrder.SetType(BoFieldTypes.db_Alpha);
            forceExecOrder.DefaultValue = "N";
            forceExecOrder.SetEditSize(1);
            udoFields.Add(forceExecOrder);

            return udoFields;
        }

        /// <summary>
        /// Returns one unique index named "Index" over RtgCode and RtgOprCode. For example, (R1,
        /// 10) and (R1, 20) can coexist, but a second (R1, 10) is rejected.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, new[] { "RtgCode", "RtgOprCode" })
                {
                    Unique = BoYesNoEnum.tYES
                }
            };
            return keys;
        }
    }
}
