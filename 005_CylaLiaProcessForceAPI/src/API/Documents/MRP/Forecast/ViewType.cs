using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.MRP.Forecast
{
    /// <summary>The periods a forecast is shown in (U_View, one letter); Weekly and Monthly (vtMonth), vtDay are other names of Week, Month and Day.</summary>
    public enum ViewType
    {
        [DatabaseValue("D")]
        Day,
        [DatabaseValue("W")]
        Week,
        [DatabaseValue("M")]
        Month,
        [DatabaseValue("W")]
        Weekly = Week,
        [DatabaseValue("M")]
        Monthly = Month,
        [DatabaseValue("D")]
        vtDay = Day,
        [DatabaseValue("M")]
        vtMonth = Month,
    }
}
