using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>Quantities as the company's settings give them.</summary>
    public static class UnitConverter
    {
        /// <summary>The company's number of decimals for quantities (OADM.QtyDec).</summary>
        public static int GetQuantityDecimalPrecision(string token)
        {
            return QueryManager.ExecuteSimpleQuery<int>(token, "OADM", "QtyDec");
        }
    }
}
