/*
 * Checks that a "DORBEFEN_ManufacOrd" series and an object "202" series number alike in NNM1. They
 * must have the same initial, next and last number, and each next number must stay below a nonzero
 * last number. Each value is read by its own single-value query, keyed on ObjectCode and Series,
 * and any failure is rethrown wrapped in one generic message.
 */
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
  internal class MrpSeriesValidator
  {
    public static bool ValidateSeries(int morSeriesId, int porSeriesId, bool ignoreUndefined = true)
    {
      // A zero series id counts as undefined and fails only when ignoreUndefined is false.
      // Otherwise the lookups still run with 0.
      if (!ignoreUndefined && (morSeriesId == 0 || porSeriesId == 0))
        return false;

      try
      {
        int morInitialNumber = GetInitialNumber("DORBEFEN_ManufacOrd", morSeriesId);
        int porInitialNumber = GetInitialNumber("202", porSeriesId);

        if (morInitialNumber != porInitialNumber)
          return false;

        int morNextNumber = GetNextNumber("DORBEFEN_ManufacOrd", morSeriesId);
        int porNextNumber = GetNextNumber("202", porSeriesId);

        if (morNextNumber != porNextNumber)
          return false;

        int morLastNumber = GetLastNumber("DORBEFEN_ManufacOrd", morSeriesId);
        int porLastNumber = GetLastNumber("202", porSeriesId);

        if (morLastNumber != porLastNumber)
          return false;

        // A last number of 0 skips this range check. For example, next 500 with last 500 fails
        // because no numbers remain.
        if (morLastNumber != 0 && morNextNumber >= morLastNumber)
          return false;

        if (porLastNumber != 0 && porNextNumber >= porLastNumber)
          return false;

        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Series for MRP based documents could not be validated.", ex);
      }
    }

    private static int GetInitialNumber(string documentId, int seriesId)
    {
      return QueryManager.ExecuteSimpleQuery<int>(string.Empty, "NNM1", "InitialNum", new string[] {"ObjectCode", "Series"}, new object[] {documentId, seriesId});
    }

    private static int GetNextNumber(string documentId, int seriesId)
    {
      return QueryManager.ExecuteSimpleQuery<int>(string.Empty, "NNM1", "NextNumber", new string[] {"ObjectCode", "Series"}, new object[] {documentId, seriesId});
    }

    private static int GetLastNumber(string documentId, int seriesId)
    {
      return QueryManager.ExecuteSimpleQuery<int>(string.Empty, "NNM1", "LastNum", new string[] {"ObjectCode", "Series"}, new object[] {documentId, seriesId});
    }
  }
}
