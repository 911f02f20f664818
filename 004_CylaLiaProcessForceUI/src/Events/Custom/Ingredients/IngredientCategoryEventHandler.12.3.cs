/*
 * Five after-event callbacks for the form named in the attribute are overridden, and each one only
 * forwards its form ID and event to the base implementation, so this handler behaves just as its
 * base class does.
 */
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so the base call works on the same variable the caller
        /// holds, and any change it makes reaches that caller.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataUpdateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnPickerClickedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }
    }
}
