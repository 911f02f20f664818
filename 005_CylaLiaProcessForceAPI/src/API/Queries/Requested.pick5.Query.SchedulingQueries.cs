using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The delivery time slot of the customer's ship-to address (its U_DelTimeSlot), else of
            /// the customer; DateTime.MinValue when neither holds one.
            /// </summary>
            public static DateTime GetValueOfDeliveryTime(string token, string shipToAddress, string cardCode)
            {
                object time = null;
                if (!string.IsNullOrEmpty(shipToAddress))
                {
                    time = QueryManager.ExecuteSimpleQuery<object>(token, "CRD1", "U_DelTimeSlot", new[] { "CardCode", "Address", "AdresType" }, cardCode, shipToAddress, "S");
                }
                if (time == null || time is DBNull)
                {
                    time = QueryManager.ExecuteSimpleQuery<object>(token, "OCRD", "U_DelTimeSlot", "CardCode", cardCode);
                }
                if (time == null || time is DBNull)
                {
                    return DateTime.MinValue;
                }
                return DateAndTimeConversionsToolClass.ConvertTimeAsNumberToDateTimeObject(time);
            }

            /// <summary>
            /// The receive lead time ("hours:minutes", U_RLeadTime) from delivery to the customer's
            /// receipt: of the ship-to address, else of the customer, else of the warehouse (when
            /// <paramref name="byWarehouse"/>), else the company's default. It is a plain span, so the
            /// date it is counted from and the direction (<paramref name="fromDelivery"/>: added to a
            /// delivery, or taken from a receipt) do not change it.
            /// </summary>
            public static TimeSpan GetValueOfReceiveLeadTime(string token, string shipToAddress, string cardCode, string whsCode, bool byWarehouse, DateTime date, bool fromDelivery = true)
            {
                string leadTime = null;
                if (!string.IsNullOrEmpty(shipToAddress))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "CRD1", "U_RLeadTime", new[] { "CardCode", "Address", "AdresType" }, cardCode, shipToAddress, "S");
                }
                if (string.IsNullOrWhiteSpace(leadTime) && !string.IsNullOrEmpty(cardCode))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OCRD", "U_RLeadTime", "CardCode", cardCode);
                }
                if (string.IsNullOrWhiteSpace(leadTime) && byWarehouse && !string.IsNullOrEmpty(whsCode))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OWHS", "U_RLeadTime", "WhsCode", whsCode);
                }
                if (string.IsNullOrWhiteSpace(leadTime))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OADP", "U_RLeadTime");
                }
                return DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(leadTime);
            }
        }
    }
}
