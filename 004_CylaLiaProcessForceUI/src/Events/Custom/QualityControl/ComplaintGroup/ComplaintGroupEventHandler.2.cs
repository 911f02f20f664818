/*
 * Handles item events for the DORBEFEN_ComplaintGrp form; it adds no reactions of its own, only
 * the check that picks which events it takes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        #region OnItemEvents_Predefined

        [ExtremelyVerbose]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type must match exactly, since string equality is ordinal, so a type
            // differing only in case is declined.
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }


        #endregion
    }
}
