/*
 * Declares a master data user-defined object for plan normalization records and passes its
 * definition to the UDOManager base, which calls CreateUDOTable and SetChildTables. CreateUDOTable
 * assembles the table from three helpers: GetHeaderFields supplies 35 header fields, while
 * GetFindColumns and GetIndexes return empty lists. Each record holds a base entry and line number
 * and a resource code. It also holds start and end moments for the run, setup, queue and stock
 * phases, once as plain values and again as a second set prefixed "To". The object has no child
 * tables and no authorization entry.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlanningNormalizationData
{
    [TableInstall]
    public class PlanningNormalizationTable : UDOManager
    {
        /// <summary>
        /// The connection goes straight to UDOManager and the constructor keeps no state of its
        /// own, so every call to CreateUDOTable rebuilds the field, find column and index lists
        /// from scratch.
        /// </summary>
        public PlanningNormalizationTable(IUIDIConnection company) : base(company)
        {
        }

        /// <summary>
        /// Builds the whole definition in one expression: the helper lists come first, then flags
        /// fix the object's behaviour. Deletion and change logging are on, while archive, cancel,
        /// close, default form, find and year transfer are off. CanFind stays off, which matches
        /// the empty list from GetFindColumns; if find is ever switched on, that helper is where
        /// its columns go. Unlike the plant maintenance tables, no Authorizations value is set, so
        /// this object gets no permission node. ArchiveTableName is still taken from the base
        /// class.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Table name and object code are both fixed to "DORBEFEN_OPNO" rather than taken from
            // TableName and ObjectCode, so renaming the base values does not move this table.
            return new UDOTable(GetHeaderFields(), GetFindColumns(), "DORBEFEN_OPNO", "Plan Normalization",
                BoUTBTableType.bott_MasterData,GetIndexes())
            {
                RegisteredUDOCode = "DORBEFEN_OPNO",
                RegisteredUDOName = "DORBEFEN_OPNO",
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO
            };
        }
        /// <summary>
        /// Returns the header fields in a fixed order, and every field goes through the same steps:
        /// name, description, type, an optional time subtype, edit size, then add to the list. A
        /// single moment is split over two columns. The Date field is db_Date with edit size 10,
        /// and its Time partner is also db_Date but with subtype st_Time. For example, RunStartDate
        /// holds the day and RunStartTime the clock time. The name given to SetName becomes the
        /// user field's name, so renaming one changes the column that readers of this table must
        /// use.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            var Fields = new List<IUDOField>();
            // BaseEntry and BaseLine are both db_Numeric, so they hold whole numbers, and an edit
            // size of 11 caps each at 11 digits.
            IUDOField BaseEntry = new UDOTableField();
            BaseEntry.SetName("BaseEntry");
            BaseEntry.SetDescription("Base Entry");
            BaseEntry.SetType(BoFieldTypes.db_Numeric);
            BaseEntry.SetEditSize(11);
            Fields.Add(BaseEntry);
            IUDOField BaseLine = new UDOTableField();
            BaseLine.SetName("BaseLine");
            BaseLine.SetDescription("Base Line");
            BaseLine.SetType(BoFieldTypes.db_Numeric);
            BaseLine.SetEditSize(11);
            Fields.Add(BaseLine);
            // RscCpde is declared as UDOTableField rather than IUDOField like its neighbours, but
            // it goes into the same IUDOField list. As db_Alpha with edit size 20, it holds at
            // most 20 characters.
            UDOTableField RscCpde = new UDOTableField();
            RscCpde.SetName("RscCpde");
            RscCpde.SetDescription("ResourceCode");
            RscCpde.SetType(BoFieldTypes.db_Alpha);
            RscCpde.SetEditSize(20);
            Fields.Add(RscCpde);

            // The start pairs follow in phase order Run, Setup, Queue, Stock, and each pair is a
            // Date field followed by its Time field.
            IUDOField RunStartDate = new UDOTableField();
            RunStartDate.SetName("RunStartDate");
            RunStartDate.SetDescription("Run Start Date");
            RunStartDate.SetType(BoFieldTypes.db_Date);
            RunStartDate.SetEditSize(10);
            Fields.Add(RunStartDate);
            // st_Time turns this db_Date column into a clock-time field, so a full run start needs
            // RunStartDate and RunStartTime read together.
            IUDOField RunStartTime = new UDOTableField();
            RunStartTime.SetName("RunStartTime");
            RunStartTime.SetDescription("Run Start Time");
            RunStartTime.SetType(BoFieldTypes.db_Date);
            RunStartTime.SetSubType(BoFldSubTypes.st_Time);
            RunStartTime.SetEditSize(10);
            Fields.Add(RunStartTime);

            IUDOField SetupStartDate = new UDOTableField();
            SetupStartDate.SetName("SetupStartDate");
            SetupStartDate.SetDescription("Setup Start Date");
            SetupStartDate.SetType(BoFieldTypes.db_Date);
            SetupStartDate.SetEditSize(10);
            Fields.Add(SetupStartDate);
            IUDOField SetupStartTime = new UDOTableField();
            SetupStartTime.SetName("SetupStartTime");
            SetupStartTime.SetDescription("Setup Start Time");
            SetupStartTime.SetType(BoFieldTypes.db_Date);
            SetupStartTime.SetSubType(BoFldSubTypes.st_Time);
            SetupStartTime.SetEditSize(10);
            Fields.Add(SetupStartTime);

            // Queue start uses the same Date then Time layout and the same sizes as the run and
            // setup pairs above it.
            IUDOField QueueStartDate = new UDOTableField();
            QueueStartDate.SetName("QueueStartDate");
            QueueStartDate.SetDescription("Queue Start Date");
            QueueStartDate.SetType(BoFieldTypes.db_Date);
            QueueStartDate.SetEditSize(10);
            Fields.Add(QueueStartDate);
            IUDOField QueueStartTime = new UDOTableField();
            QueueStartTime.SetName("QueueStartTime");
            QueueStartTime.SetDescription("Queue Start Time");
            QueueStartTime.SetType(BoFieldTypes.db_Date);
            QueueStartTime.SetSubType(BoFldSubTypes.st_Time);
            QueueStartTime.SetEditSize(10);
            Fields.Add(QueueStartTime);

            IUDOField StockStartDate = new UDOTableField();
            StockStartDate.SetName("StockStartDate");
            StockStartDate.SetDescription("Stock Start Date");
            StockStartDate.SetType(BoFieldTypes.db_Date);
            StockStartDate.SetEditSize(10);
            Fields.Add(StockStartDate);
            IUDOField StockStartTime = new UDOTableField();
            StockStartTime.SetName("StockStartTime");
            StockStartTime.SetDescription("Stock Start Time");
            StockStartTime.SetType(BoFieldTypes.db_Date);
            StockStartTime.SetSubType(BoFldSubTypes.st_Time);
            StockStartTime.SetEditSize(10);
            Fields.Add(StockStartTime);


            // The end pairs repeat the four phases in the same order, so every start pair has a
            // matching end pair, as RunStartDate/RunStartTime matches RunEndDate/RunEndTime.
            IUDOField RunEndDate = new UDOTableField();
            RunEndDate.SetName("RunEndDate");
            RunEndDate.SetDescription("Run End Date");
            RunEndDate.SetType(BoFieldTypes.db_Date);
            RunEndDate.SetEditSize(10);
            Fields.Add(RunEndDate);
            IUDOField RunEndTime = new UDOTableField();
            RunEndTime.SetName("RunEndTime");
            RunEndTime.SetDescription("Run End Time");
            RunEndTime.SetType(BoFieldTypes.db_Date);
            RunEndTime.SetSubType(BoFldSubTypes.st_Time);
            RunEndTime.SetEditSize(10);
            Fields.Add(RunEndTime);

            IUDOField SetupEndDate = new UDOTableField();
            SetupEndDate.SetName("SetupEndDate");
            SetupEndDate.SetDescription("Setup End Date");
            SetupEndDate.SetType(BoFieldTypes.db_Date);
            SetupEndDate.SetEditSize(10);
            Fields.Add(SetupEndDate);
            IUDOField SetupEndTime = new UDOTableField();
            SetupEndTime.SetName("SetupEndTime");
            SetupEndTime.SetDescription("Setup End Time");
            SetupEndTime.SetType(BoFieldTypes.db_Date);
            SetupEndTime.SetSubType(BoFldSubTypes.st_Time);
            SetupEndTime.SetEditSize(10);
            Fields.Add(SetupEndTime);

            IUDOField QueueEndDate = new UDOTableField();
            QueueEndDate.SetName("QueueEndDate");
            QueueEndDate.SetDescription("Queue End Date");
            QueueEndDate.SetType(BoFieldTypes.db_Date);
            QueueEndDate.SetEditSize(10);
            Fields.Add(QueueEndDate);
            IUDOField QueueEndTime = new UDOTableField();
            QueueEndTime.SetName("QueueEndTime");
            QueueEndTime.SetDescription("Queue End Time");
            QueueEndTime.SetType(BoFieldTypes.db_Date);
            QueueEndTime.SetSubType(BoFldSubTypes.st_Time);
            QueueEndTime.SetEditSize(10);
            Fields.Add(QueueEndTime);

            // Stock end closes the first set of 16 date and time columns: four phases, each with
            // start and end, each split into date and time.
            IUDOField StockEndDate = new UDOTableField();
            StockEndDate.SetName("StockEndDate");
            StockEndDate.SetDescription("Stock End Date");
            StockEndDate.SetType(BoFieldTypes.db_Date);
            StockEndDate.SetEditSize(10);
            Fields.Add(StockEndDate);
            IUDOField StockEndTime = new UDOTableField();
            StockEndTime.SetName("StockEndTime");
            StockEndTime.SetDescription("Stock End Time");
            StockEndTime.SetType(BoFieldTypes.db_Date);
            StockEndTime.SetSubType(BoFldSubTypes.st_Time);
            StockEndTime.SetEditSize(10);
            Fields.Add(StockEndTime);


            // From here every name gains a "To" prefix, giving a second set of 16 start and end
            // columns with the same types and sizes as the first. In the descriptions the prefix
            // is joined to the phase, as in "ToRun Start Date".
            IUDOField ToRunStartDate = new UDOTableField();
            ToRunStartDate.SetName("ToRunStartDate");
            ToRunStartDate.SetDescription("ToRun Start Date");
            ToRunStartDate.SetType(BoFieldTypes.db_Date);
            ToRunStartDate.SetEditSize(10);
            Fields.Add(ToRunStartDate);
            IUDOField ToRunStartTime = new UDOTableField();
            ToRunStartTime.SetName("ToRunStartTime");
            ToRunStartTime.SetDescription("ToRun Start Time");
            ToRunStartTime.SetType(BoFieldTypes.db_Date);
            ToRunStartTime.SetSubType(BoFldSubTypes.st_Time);
            ToRunStartTime.SetEditSize(10);
            Fields.Add(ToRunStartTime);

            IUDOField ToSetupStartDate = new UDOTableField();
            ToSetupStartDate.SetName("ToSetupStartDate");
            ToSetupStartDate.SetDescription("ToSetup Start Date");
            ToSetupStartDate.SetType(BoFieldTypes.db_Date);
            ToSetupStartDate.SetEditSize(10);
            Fields.Add(ToSetupStartDate);
            IUDOField ToSetupStartTime = new UDOTableField();
            ToSetupStartTime.SetName("ToSetupStartTime");
            ToSetupStartTime.SetDescription("ToSetup Start Time");
            ToSetupStartTime.SetType(BoFieldTypes.db_Date);
            ToSetupStartTime.SetSubType(BoFldSubTypes.st_Time);
            ToSetupStartTime.SetEditSize(10);
            Fields.Add(ToSetupStartTime);

            IUDOField ToQueueStartDate = new UDOTableField();
            ToQueueStartDate.SetName("ToQueueStartDate");
            ToQueueStartDate.SetDescription("ToQueue Start Date");
            ToQueueStartDate.SetType(BoFieldTypes.db_Date);
            ToQueueStartDate.SetEditSize(10);
            Fields.Add(ToQueueStartDate);
            IUDOField ToQueueStartTime = new UDOTableField();
            ToQueueStartTime.SetName("ToQueueStartTime");
            ToQueueStartTime.SetDescription("ToQueue Start Time");
            ToQueueStartTime.SetType(BoFieldTypes.db_Date);
            ToQueueStartTime.SetSubType(BoFldSubTypes.st_Time);
            ToQueueStartTime.SetEditSize(10);
            Fields.Add(ToQueueStartTime);

            IUDOField ToStockStartDate = new UDOTableField();
            ToStockStartDate.SetName("ToStockStartDate");
            ToStockStartDate.SetDescription("ToStock Start Date");
            ToStockStartDate.SetType(BoFieldTypes.db_Date);
            ToStockStartDate.SetEditSize(10);
            Fields.Add(ToStockStartDate);
            IUDOField ToStockStartTime = new UDOTableField();
            ToStockStartTime.SetName("ToStockStartTime");
            ToStockStartTime.SetDescription("ToStock Start Time");
            ToStockStartTime.SetType(BoFieldTypes.db_Date);
            ToStockStartTime.SetSubType(BoFldSubTypes.st_Time);
            ToStockStartTime.SetEditSize(10);
            Fields.Add(ToStockStartTime);


            // The "To" end pairs mirror the first end block: ToRun, ToSetup, ToQueue, then
            // ToStock.
            IUDOField ToRunEndDate = new UDOTableField();
            ToRunEndDate.SetName("ToRunEndDate");
            ToRunEndDate.SetDescription("ToRun End Date");
            ToRunEndDate.SetType(BoFieldTypes.db_Date);
            ToRunEndDate.SetEditSize(10);
            Fields.Add(ToRunEndDate);
            IUDOField ToRunEndTime = new UDOTableField();
            ToRunEndTime.SetName("ToRunEndTime");
            ToRunEndTime.SetDescription("ToRun End Time");
            ToRunEndTime.SetType(BoFieldTypes.db_Date);
            ToRunEndTime.SetSubType(BoFldSubTypes.st_Time);
            ToRunEndTime.SetEditSize(10);
            Fields.Add(ToRunEndTime);

            IUDOField ToSetupEndDate = new UDOTableField();
            ToSetupEndDate.SetName("ToSetupEndDate");
            ToSetupEndDate.SetDescription("ToSetup End Date");
            ToSetupEndDate.SetType(BoFieldTypes.db_Date);
            ToSetupEndDate.SetEditSize(10);
            Fields.Add(ToSetupEndDate);
            IUDOField ToSetupEndTime = new UDOTableField();
            ToSetupEndTime.SetName("ToSetupEndTime");
            ToSetupEndTime.SetDescription("ToSetup End Time");
            ToSetupEndTime.SetType(BoFieldTypes.db_Date);
            ToSetupEndTime.SetSubType(BoFldSubTypes.st_Time);
            ToSetupEndTime.SetEditSize(10);
            Fields.Add(ToSetupEndTime);

            IUDOField ToQueueEndDate = new UDOTableField();
            ToQueueEndDate.SetName("ToQueueEndDate");
            ToQueueEndDate.SetDescription("ToQueue End Date");
            ToQueueEndDate.SetType(BoFieldTypes.db_Date);
            ToQueueEndDate.SetEditSize(10);
            Fields.Add(ToQueueEndDate);
            IUDOField ToQueueEndTime = new UDOTableField();
            ToQueueEndTime.SetName("ToQueueEndTime");
            ToQueueEndTime.SetDescription("ToQueue End Time");
            ToQueueEndTime.SetType(BoFieldTypes.db_Date);
            ToQueueEndTime.SetSubType(BoFldSubTypes.st_Time);
            ToQueueEndTime.SetEditSize(10);
            Fields.Add(ToQueueEndTime);

            IUDOField ToStockEndDate = new UDOTableField();
            ToStockEndDate.SetName("ToStockEndDate");
            ToStockEndDate.SetDescription("ToStock End Date");
            ToStockEndDate.SetType(BoFieldTypes.db_Date);
            ToStockEndDate.SetEditSize(10);
            Fields.Add(ToStockEndDate);
            IUDOField ToStockEndTime = new UDOTableField();
            ToStockEndTime.SetName("ToStockEndTime");
            ToStockEndTime.SetDescription("ToStock End Time");
            ToStockEndTime.SetType(BoFieldTypes.db_Date);
            ToStockEndTime.SetSubType(BoFldSubTypes.st_Time);
            ToStockEndTime.SetEditSize(10);
            Fields.Add(ToStockEndTime);
            // The list ends with 35 fields: BaseEntry, BaseLine and RscCpde, then 16 date and time
            // columns, then 16 more prefixed "To".
            return Fields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            // An empty list offers no column for lookups, consistent with CanFind being tNO in
            // CreateUDOTable.
            return new List<IUDOFindColumn>();
        }

        private List<IUDOTableKey> GetIndexes()
        {
            // No index is defined, so this definition adds no uniqueness rule on BaseEntry,
            // BaseLine or any other field.
            return new List<IUDOTableKey>();
        }

        /// <summary>
        /// Left empty because the object is header only, with no child table.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
