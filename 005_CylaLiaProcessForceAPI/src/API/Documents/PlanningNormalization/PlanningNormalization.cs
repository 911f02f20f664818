/*
 * Maps one record of the DORBEFEN_OPNO object onto typed properties. The class names its object
 * and table, and every property hands its reads and writes to UDOBean's Get and Set. The record
 * pairs an order's resource line with sixteen fields before the move and sixteen after it. An old
 * value and its U_To counterpart therefore always sit on the same record.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlanningNormalization
{
    /// <summary>
    /// A planning normalization (object and table DORBEFEN_OPNO, master data keyed by Code): a
    /// resource line of a manufacturing order (U_BaseEntry, U_BaseLine) that the scheduling board
    /// moved back, with its queue, setup, run and stock starts and ends before (U_...) and after
    /// (U_To...) the move; each moment is a date field and a time field.
    /// </summary>
    [UDOObject(ObjectTypes.PlanningNormalization)]
    public class PlanningNormalization : UDOBean
    {
        /// <summary>
        /// Passes the token straight to UDOBean. The class adds no state of its own, so every value
        /// lives behind the base class's Get and Set.
        /// </summary>
        public PlanningNormalization(string token) : base(token)
        {
        }

        /// <summary>
        /// The object code and the table name are the same string here, unlike the closing code,
        /// whose object code and header table differ.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OPNO"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPNO"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_BaseEntry and U_BaseLine together name the order's resource line, so one without the
        /// other does not pick a line.
        /// </summary>
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Date and time are separate DateTime fields, and a moment is read from both. A queue
        /// start of 8:30 on a given day is U_QueueStartDate's date plus U_QueueStartTime's time of
        /// day, not either field alone.
        /// </summary>
        public DateTime U_QueueStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// The U_To fields repeat the sixteen fields above, in the same order, with the values
        /// after the move. When a phase is added or renamed, keep both sets in step so the before
        /// and after values stay comparable pair by pair.
        /// </summary>
        public DateTime U_ToQueueStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToQueueStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToQueueEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToQueueEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToSetupStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToSetupStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToSetupEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToSetupEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToRunStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToRunStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToRunEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToRunEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToStockStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToStockStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ToStockEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// As with every pair, U_ToStockEndTime gives only the time of day of the moved stock end;
        /// its date is in U_ToStockEndDate.
        /// </summary>
        public DateTime U_ToStockEndTime { get { return Get<DateTime>(); } set { Set(value); } }
    }
}
