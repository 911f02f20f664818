/*
 * Registers an item event handler for the DORBEFEN_InspectorGrp form, adding no behaviour beyond
 * filtering which events it accepts.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.UDO.Models;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Repositories;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal class InspectorGroupEventHandler : ApplicationItemEvent
    {
        public InspectorGroupEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Case-sensitive exact match, so item events from any other form type return false.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
