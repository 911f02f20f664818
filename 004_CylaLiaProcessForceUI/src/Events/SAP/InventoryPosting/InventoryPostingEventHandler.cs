/*
 * Claims item events only for forms of type "1474000006": HandleEvent returns true when the form
 * type matches and false otherwise.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public InventoryPostingEventHandler()
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // An exact, case-sensitive string match decides the result.
                return itemEvent.FormTypeEx == "1474000006";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
