/*
 * Describes the ten phase moments of an allocation and, in the derived interface, five durations
 * and five efforts. BaseTimes copies all twenty values from any ITimes into its own
 * auto-properties; since DateTime and TimeSpan are value types, later changes to the source do not
 * reach the copy. CopyBaseTimes copies only the ten moments and accepts any pair of ITimesBase, so
 * it can also move moments between two live allocations.
 */
using System;

namespace CylaLia.ProcessForce.Scheduling.Informations
{
    /// <summary>The planned moments of an allocation's phases (queue, change-over, setup, run, stock).</summary>
    public interface ITimesBase
    {
        DateTime QueueStart { get; set; }
        DateTime QueueEnd { get; set; }
        DateTime ChangeOverStart { get; set; }
        DateTime ChangeOverEnd { get; set; }
        DateTime SetupStart { get; set; }
        DateTime SetupEnd { get; set; }
        DateTime RunStart { get; set; }
        DateTime RunEnd { get; set; }
        DateTime StockStart { get; set; }
        DateTime StockEnd { get; set; }
    }

    /// <summary>The phases' moments with their durations (calendar time) and efforts (working time).</summary>
    public interface ITimes : ITimesBase
    {
        TimeSpan QueueDuration { get; set; }
        TimeSpan ChangeOverDuration { get; set; }
        TimeSpan SetupDuration { get; set; }
        TimeSpan RunDuration { get; set; }
        TimeSpan StockDuration { get; set; }
        TimeSpan QueueEffort { get; set; }
        TimeSpan ChangeOverEffort { get; set; }
        TimeSpan SetupEffort { get; set; }
        TimeSpan RunEffort { get; set; }
        TimeSpan StockEffort { get; set; }
    }

    /// <summary>A detached copy of an allocation's times.</summary>
    public class BaseTimes : ITimes
    {
        /// <summary>
        /// A null source throws NullReferenceException on the first read, inside CopyBaseTimes.
        /// </summary>
        public BaseTimes(ITimes source)
        {
            // CopyBaseTimes takes its target by ref, so this is first stored in a local; the
            // durations and efforts are then copied one by one.
            ITimesBase self = this;
            CopyBaseTimes(source, ref self);
            QueueDuration = source.QueueDuration;
            ChangeOverDuration = source.ChangeOverDuration;
            SetupDuration = source.SetupDuration;
            RunDuration = source.RunDuration;
            StockDuration = source.StockDuration;
            QueueEffort = source.QueueEffort;
            ChangeOverEffort = source.ChangeOverEffort;
            SetupEffort = source.SetupEffort;
            RunEffort = source.RunEffort;
            StockEffort = source.StockEffort;
        }

        /// <summary>Copies the phases' moments of one allocation onto another.</summary>
        public static void CopyBaseTimes(ITimesBase from, ref ITimesBase to)
        {
            // to is passed by ref but never reassigned, so the caller sees only its properties
            // change. Durations and efforts are left untouched, and values are copied as they are:
            // an end before its start stays that way.
            to.QueueStart = from.QueueStart;
            to.QueueEnd = from.QueueEnd;
            to.ChangeOverStart = from.ChangeOverStart;
            to.ChangeOverEnd = from.ChangeOverEnd;
            to.SetupStart = from.SetupStart;
            to.SetupEnd = from.SetupEnd;
            to.RunStart = from.RunStart;
            to.RunEnd = from.RunEnd;
            to.StockStart = from.StockStart;
            to.StockEnd = from.StockEnd;
        }

        public DateTime QueueStart { get; set; }
        public DateTime QueueEnd { get; set; }
        public DateTime ChangeOverStart { get; set; }
        public DateTime ChangeOverEnd { get; set; }
        public DateTime SetupStart { get; set; }
        public DateTime SetupEnd { get; set; }
        public DateTime RunStart { get; set; }
        public DateTime RunEnd { get; set; }
        public DateTime StockStart { get; set; }
        public DateTime StockEnd { get; set; }
        public TimeSpan QueueDuration { get; set; }
        public TimeSpan ChangeOverDuration { get; set; }
        public TimeSpan SetupDuration { get; set; }
        public TimeSpan RunDuration { get; set; }
        public TimeSpan StockDuration { get; set; }
        public TimeSpan QueueEffort { get; set; }
        public TimeSpan ChangeOverEffort { get; set; }
        public TimeSpan SetupEffort { get; set; }
        public TimeSpan RunEffort { get; set; }
        public TimeSpan StockEffort { get; set; }
    }
}
