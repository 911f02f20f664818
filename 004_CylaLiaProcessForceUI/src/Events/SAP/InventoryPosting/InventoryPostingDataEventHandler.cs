/*
 * Claims data events only for forms of type "1474000006": HandleEvent returns true on a match and
 * false otherwise, with no other work.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingDataEventHandler : ApplicationDataEvent
    {

        public InventoryPostingDataEventHandler()
        {

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other string gives false.
                return businessObjectInfo.FormTypeEx == "1474000006";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
