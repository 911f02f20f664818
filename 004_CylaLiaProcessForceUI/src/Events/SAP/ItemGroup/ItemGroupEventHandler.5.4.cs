/*
 * Declares an item-event handler marked by the EnableEvent attribute with "63"; its five
 * before-event overrides are all empty, so none of them runs the base implementation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of the overrides touches the ref itemEvent, so callers see it unchanged.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }

}
