/*
 * Handles item events by overriding five before-event hooks of ApplicationItemEvent with empty
 * bodies, so none of them runs any code here or calls the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref itemEvent parameter is never read or changed in any of these overrides.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
