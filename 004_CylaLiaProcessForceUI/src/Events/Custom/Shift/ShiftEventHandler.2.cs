/*
 * Claims item events only when their extended form type equals the name registered through
 * EnableEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftEventHandler : ApplicationItemEvent
    {

        public ShiftEventHandler()
        { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String equality here is exact and case-sensitive.
            return itemEvent.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
