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
            /// The internal lead time of an item's revision (U_ILeadTime of its item details revision
            /// line, a lead time text), by which the order recommendation moves a row's due date back;
            /// zero when the revision gives none. A judgement: the partner, warehouse, date and the two
            /// flags the callers pass change nothing, as no file tells how they would.
            /// </summary>
            public static TimeSpan GetValueOfInternalLeadTime(string token, string plantCode, string cardCode, string itemCode,
                string revision, string warehouseCode, DateTime dateTime, bool flag1, bool flag2)
            {
                string leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_IDT1", "U_ILeadTime",
                    new[] { "U_ParentItemCode", "U_Code" }, new object[] { itemCode, revision });
                return string.IsNullOrEmpty(leadTime) ? TimeSpan.Zero : DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(leadTime);
            }

            /// <summary>The internal lead time of the item's revision, as above, by the names the scheduling board's add rows dialog gives.</summary>
            public static TimeSpan GetValueOfInternalLeadTime(string itemCode, string revision, string warehouse, DateTime requiredDate, string token = "")
            {
                return GetValueOfInternalLeadTime(token, string.Empty, string.Empty, itemCode, revision, warehouse, requiredDate, true, true);
            }
        }
    }
}
