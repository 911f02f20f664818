/*
 * Registers an item-event handler for the DORBEFEN_InspectorGrp form type, whose filter accepts
 * only item events raised by forms of that type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.FormLoaders;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    #region Event Declarations

    /// <summary>
    /// Event handler
    /// </summary>
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal class InspectorGroupEventHandler : ApplicationItemEvent
    {
        public InspectorGroupEventHandler()
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The string comparison is exact and case-sensitive, so any other form type yields
            // false.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp" ;
        }
    }

    #endregion
}
