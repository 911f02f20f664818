/*
 * Registers an item-event handler for DORBEFEN_DefectGrp forms that accepts an item event only
 * when its FormTypeEx is exactly that string and defines nothing beyond that check.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupEventHandler : ApplicationItemEvent
    {
        public DefectGroupEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
