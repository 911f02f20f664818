/*
 * Item event handler for the form type named in its attribute that only reports whether an event
 * belongs to that form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.Models.Resources.Interfaces;
using Models.Manufacturing.Interfaces;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
	[EnableEvent("DORBEFEN_ComplaintGrp")]

	class ComplaintGroupEventHandler : ApplicationItemEvent
	{
    public ComplaintGroupEventHandler() { }
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        // Compares FormTypeEx exactly, so any other form type returns false.
        return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
    }
}
}
