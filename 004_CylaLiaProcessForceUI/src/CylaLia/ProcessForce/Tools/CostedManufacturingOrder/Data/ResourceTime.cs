/*
 * Holds planned and actual times and costs for one resource, with each variance derived as planned
 * minus actual. Times are whole seconds; the formatted planned and actual strings are stored as
 * given, while the variance string is built by the static converter, which renders a second count
 * as h:mm:ss.fff.
 */
using System;
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class ResourceTime
    {
        public int PlannedTime { get; set; }
        public string FormattedPlannedTime { get; set; }
        public double PlannedResourceCost { get; set; }
        public double PlannedResourceFixedCost { get; set; }
        public double PlannedResourceVariableCost { get; set; }
        public int ActualTime { get; set; }
        public string FormattedActualTime { get; set;}
        public double ActualResourceCost { get; set; }
        public double ActualResourceFixedCost { get; set; }
        public double ActualResourceVariableCost { get; set; }

        #region interface
        /// <summary>
        /// Positive when actual time is under plan and negative when it runs over; planned 3600
        /// with actual 4000 gives -400.
        /// </summary>
        public int VarianceTime { get { return PlannedTime - ActualTime; } }
        public string VarianceFormattedPlannedTime { get { 
                if (VarianceTime == 0)
                    return "0:00:00.000";
                // Passes includeMinus so an overrun keeps its sign: -400 prints as -0:06:40.000.
                return ConvertTimeInSecondsToHourFormat(VarianceTime, true); 
            } }
        public double VarianceResourceCost { get { return PlannedResourceCost - ActualResourceCost; } }
        public double VarianceResourceFixedCost { get { return PlannedResourceFixedCost - ActualResourceFixedCost; } }
        public double VarianceResourceVariableCost { get { return PlannedResourceVariableCost - ActualResourceVariableCost; } }
        #endregion
        public ResourceTime()
        {
            PlannedTime = 0;
            // These defaults have no millisecond part, unlike the converter's output.
            FormattedPlannedTime = "0:00:00";
            PlannedResourceCost = 0;
            PlannedResourceFixedCost = 0;
            PlannedResourceVariableCost = 0;
            ActualTime = 0;
            FormattedActualTime = "0:00:00";
            ActualResourceCost = 0;
            ActualResourceFixedCost = 0;
            ActualResourceVariableCost = 0;
        }


        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude=true)]
        internal static string ConvertTimeInSecondsToHourFormat(int seconds, bool includeMinus = false)
        {
            try
            {
                if (seconds == 0)
                    return "0:00:00.000";

                // Works on the magnitude, so hour, minutes and seconds are never negative; the
                // sign is added back only on the includeMinus path.
                Decimal sec = seconds < 0 ? seconds * -1 : seconds;
                // For 3725 seconds this gives hour 1, minutes 2 and seconds2 5, printed as
                // 1:02:05.000.
                Decimal hour = Math.Truncate(sec / (60 * 60)); //calculate the hours
                Decimal minutes = Math.Truncate((sec - (hour * 60 * 60)) / 60); //calculate the minutes
                Decimal seconds2 = Math.Truncate((sec - (hour * 60 * 60) - (minutes * 60))); //calculate the seconds
                // The input is whole seconds, so this remainder is zero and the field prints as
                // 000.
                Decimal millisec = Math.Round( (sec - (hour * 60 * 60) - (minutes * 60) - seconds2) * 1000); //calculate the millisec
                // With includeMinus, a negative input gets a leading "-" and a positive input
                // prints unsigned. This mirrors VarianceTime, which is planned minus actual.
                if (includeMinus && (Decimal)seconds < 0)
                    return string.Format("-{0}:{1:00.##}:{2:00.##}.{3:000.##}", hour, minutes, (seconds2), (millisec < 0 ? 0 : millisec)); //show the time in h:mm:ss.fff format

                // Reached for positive input, and for negative input without includeMinus, which
                // then prints as its magnitude.
                return string.Format("{0}:{1:00.##}:{2:00.##}.{3:000.##}", hour, minutes, (seconds2), (millisec<0?0:millisec)); //show the time in h:mm:ss.fff format
            }
            catch (Exception)
            {
                throw;
            }
        }
     


    }
}
