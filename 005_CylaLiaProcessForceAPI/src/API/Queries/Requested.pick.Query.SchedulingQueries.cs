using System;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>The customer's own delivery time slot (no ship-to address); DateTime.MinValue when it holds none.</summary>
            public static DateTime GetValueOfDeliveryTime(string token, string cardCode)
            {
                return GetValueOfDeliveryTime(token, null, cardCode);
            }
        }
    }
}
