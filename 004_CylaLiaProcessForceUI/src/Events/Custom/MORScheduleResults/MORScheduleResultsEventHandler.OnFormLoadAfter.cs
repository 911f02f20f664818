/*
 * After the form finishes loading, replaces highLightedRows with an empty list, dropping any row
 * indexes stored earlier.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Assigning a new list leaves any other reference to the old list holding its entries.
            highLightedRows = new List<int>();
        }
    }
}
