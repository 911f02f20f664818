/*
 * Accepts item events only from forms of type DORBEFEN_ComplaintGrp; beyond this HandleEvent
 * filter the class adds no handling of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        public ComplaintGroupEventHandler() { }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
