/*
 * Holds the start and end moments of the queue, setup, run and stock phases for one BaseEntry and
 * BaseLine pair, in two parallel sets: plain and "To". The recordset constructor fills every
 * property from one CTRecordset row. It reads each moment as a date column plus a separate integer
 * time column and merges each pair through DateAndTimeConversionsToolClass.GetDaateTimeFromQuery.
 * The parameterless constructor leaves everything at defaults, and Created tells the two cases
 * apart.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    /// <summary>
    /// Serializable makes runtime serialization include the backing field of every auto-property
    /// below.
    /// </summary>
    [Serializable]
    public class PlanningNormalizatiionData
    {
        /// <summary>
        /// Copied straight from U_BaseEntry and U_BaseLine with no conversion.
        /// </summary>
        public int BaseEntry { get; set; }
        public int BaseLine { get; set; }
        /// <summary>
        /// Start moments of the four phases, each merged from a date and time column pair;
        /// QueueStart, for example, comes from U_QueueStartDate and U_QueueStartTime.
        /// </summary>
        public DateTime QueueStart { get; set; }
        public DateTime SetupStart { get; set; }
        public DateTime RunStart { get; set; }
        public DateTime StockStart { get; set; }

        /// <summary>
        /// "To" counterparts of the start moments, filled the same way from the U_To...StartDate
        /// and U_To...StartTime columns of the same phase.
        /// </summary>
        public DateTime ToQueueStart { get; set; }
        public DateTime ToSetupStart { get; set; }
        public DateTime ToRunStart { get; set; }
        public DateTime ToStockStart { get; set; }


        /// <summary>
        /// End moments, merged from the matching U_...EndDate and U_...EndTime columns.
        /// </summary>
        public DateTime QueueEnd { get; set; }
        public DateTime SetupEnd { get; set; }
        public DateTime RunEnd { get; set; }
        public DateTime StockEnd { get; set; }

        /// <summary>
        /// "To" end moments, merged from the matching U_To...EndDate and U_To...EndTime columns.
        /// </summary>
        public DateTime ToQueueEnd { get; set; }
        public DateTime ToSetupEnd { get; set; }
        public DateTime ToRunEnd { get; set; }
        public DateTime ToStockEnd { get; set; }

        /// <summary>
        /// Set to true only by the recordset constructor.
        /// </summary>
        public bool Created { get; set; }

        /// <summary>
        /// Leaves Created false, both ints at zero and every DateTime at DateTime.MinValue, so an
        /// unfilled instance is recognisable by Created.
        /// </summary>
        public PlanningNormalizatiionData()
        {
        }

        /// <summary>
        /// Fills the object from the row rec currently exposes, reading 34 U_ columns by name: two
        /// key columns plus a date and a time column for each of the 16 moments. Created is set
        /// before any field is read.
        /// </summary>
        public PlanningNormalizatiionData(CTRecordset rec)
        {
            Created = true;
            BaseEntry = rec.Fields.Item("U_BaseEntry").Value;
            BaseLine = rec.Fields.Item("U_BaseLine").Value;

            // Each moment arrives split into a DateTime date column and an int time column. All
            // raw pairs are read here before any of them is merged.
            DateTime queueStarDate = rec.Fields.Item("U_QueueStartDate").Value;
            int queueStartTime = rec.Fields.Item("U_QueueStartTime").Value;

            DateTime setupStartDate = rec.Fields.Item("U_SetupStartDate").Value;
            int setupStartTime = rec.Fields.Item("U_SetupStartTime").Value;

            DateTime runStartDate = rec.Fields.Item("U_RunStartDate").Value;
            int runStartTime = rec.Fields.Item("U_RunStartTime").Value;

            DateTime stockStartDate = rec.Fields.Item("U_StockStartDate").Value;
            int stockStartTime = rec.Fields.Item("U_StockStartTime").Value;

            DateTime queueEndDate = rec.Fields.Item("U_QueueEndDate").Value;
            int queueEndTime = rec.Fields.Item("U_QueueEndTime").Value;

            DateTime setupEndDate = rec.Fields.Item("U_SetupEndDate").Value;
            int setupEndTime = rec.Fields.Item("U_SetupEndTime").Value;

            DateTime runEndDate = rec.Fields.Item("U_RunEndDate").Value;
            int runEndTime = rec.Fields.Item("U_RunEndTime").Value;

            DateTime stockEndDate = rec.Fields.Item("U_StockEndDate").Value;
            int stockEndTime = rec.Fields.Item("U_StockEndTime").Value;


            DateTime toQueueStartDate = rec.Fields.Item("U_ToQueueStartDate").Value;
            int toQueueStartTime = rec.Fields.Item("U_ToQueueStartTime").Value;

            DateTime toSetupStartDate = rec.Fields.Item("U_ToSetupStartDate").Value;
            int toSetupStartTime = rec.Fields.Item("U_ToSetupStartTime").Value;

            DateTime toRunStartDate = rec.Fields.Item("U_ToRunStartDate").Value;
            int toRunStartTime = rec.Fields.Item("U_ToRunStartTime").Value;

            DateTime toStockStartDate = rec.Fields.Item("U_ToStockStartDate").Value;
            int toStockStartTime = rec.Fields.Item("U_ToStockStartTime").Value;

            DateTime toQueueEndDate = rec.Fields.Item("U_ToQueueEndDate").Value;
            int toQueueEndTime = rec.Fields.Item("U_ToQueueEndTime").Value;

            DateTime toSetupEndDate = rec.Fields.Item("U_ToSetupEndDate").Value;
            int toSetupEndTime = rec.Fields.Item("U_ToSetupEndTime").Value;

            DateTime toRunEndDate = rec.Fields.Item("U_ToRunEndDate").Value;
            int toRunEndTime = rec.Fields.Item("U_ToRunEndTime").Value;

            DateTime toStockEndDate = rec.Fields.Item("U_ToStockEndDate").Value;
            int toStockEndTime = rec.Fields.Item("U_ToStockEndTime").Value;


            // Each call merges one date with its own time value, so the resulting moment, and how
            // the integer time is read, depend entirely on GetDaateTimeFromQuery.
            QueueStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(queueStarDate, queueStartTime);
            SetupStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(setupStartDate, setupStartTime);
            RunStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(runStartDate, runStartTime);
            StockStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(stockStartDate, stockStartTime);
            QueueEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(queueEndDate, queueEndTime);
            SetupEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(setupEndDate, setupEndTime);
            RunEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(runEndDate, runEndTime);
            StockEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(stockEndDate, stockEndTime);


            // Same merge for the "To" set, pairing each To date with the To time of the same phase
            // and edge.
            ToQueueStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toQueueStartDate, toQueueStartTime);
            ToSetupStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toSetupStartDate, toSetupStartTime);
            ToRunStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toRunStartDate, toRunStartTime);
            ToStockStart = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toStockStartDate, toStockStartTime);
            ToQueueEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toQueueEndDate, toQueueEndTime);
            ToSetupEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toSetupEndDate, toSetupEndTime);
            ToRunEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toRunEndDate, toRunEndTime);
            ToStockEnd = DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(toStockEndDate, toStockEndTime);
        }
    }
}
