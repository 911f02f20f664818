using System;

namespace CylaLia.ProcessForce.Tools.MultipleTestResults
{
  // Written from its callers, the multiple test results screen's time column handlers
  // (MultipleTestResultsEventHandler.ItemEvents, .4), which show only the time (HH:mm) of what it gives.
  partial class MultipleTestResultsManager
  {
    /// <summary>The time of a number typed as hours and minutes (1405 as 14:05, under 100 as minutes), on no particular day.</summary>
    internal static DateTime GetTime(int time)
    {
      return GetTime(time, DateTime.MinValue);
    }
  }
}
