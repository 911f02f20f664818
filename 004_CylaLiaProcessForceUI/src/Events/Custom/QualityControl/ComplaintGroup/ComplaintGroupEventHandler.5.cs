/*
 * Item-event handler for the attribute's form type. HandleEvent returns true only when the event's
 * FormTypeEx equals that same string, and false otherwise.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
