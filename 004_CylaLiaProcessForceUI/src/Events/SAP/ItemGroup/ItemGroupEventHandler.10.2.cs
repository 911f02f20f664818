/*
 * Claims item events only for forms whose FormTypeEx is "63". The overridden after-hooks and the
 * every-event hook have empty bodies, so matching events do no work in this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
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
            // An exact, case-sensitive string comparison, so a value such as "630" or " 63" is not
            // handled.
            return itemEvent.FormTypeEx == "63";
        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
