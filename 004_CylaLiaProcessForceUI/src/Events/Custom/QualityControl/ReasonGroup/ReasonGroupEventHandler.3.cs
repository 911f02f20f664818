/*
 * Item event handler for the reason group form whose only behaviour is accepting events whose
 * FormTypeEx is "DORBEFEN_ReasonGrp".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    class ReasonGroupEventHandler : ApplicationItemEvent
    {
        public ReasonGroupEventHandler()
        {
         }

         public override bool HandleEvent(ref PItemEvent itemEvent)
         {
             return (itemEvent.FormTypeEx == "DORBEFEN_ReasonGrp");
         }
    }
}
