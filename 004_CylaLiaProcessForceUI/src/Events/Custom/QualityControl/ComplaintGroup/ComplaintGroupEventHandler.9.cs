/*
 * Accepts an item event only when its FormTypeEx equals "DORBEFEN_ComplaintGrp", and returns false
 * for every other form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent(FormTypeEx)]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        private const string FormTypeEx = "DORBEFEN_ComplaintGrp";

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormTypeEx;
        }
    }
}
