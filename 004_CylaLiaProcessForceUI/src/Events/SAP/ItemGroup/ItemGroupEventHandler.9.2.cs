/*
 * Handles item events for form type "63". It accepts only events whose FormTypeEx is "63", and its
 * load, picker, grid-sort and every-event hooks are empty, so matched events get no action here.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    using Core.UI.Attributes;
    using Core.UI.Events;

    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact ordinal string equality, so "630" or a null FormTypeEx returns false.
            return itemEvent.FormTypeEx == "63";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }

}
