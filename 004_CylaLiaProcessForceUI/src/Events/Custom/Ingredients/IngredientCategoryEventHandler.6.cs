/*
 * Routes the "before" item events (choose-from-list, right-click, menu click, form data add and
 * update) for one registered event key to the base ApplicationItemEvent handling, unchanged. Each
 * override only forwards, with a PostSharp Log aspect wrapping the call.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the event key given here.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log("extreeme")]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Since itemEvent is passed by ref, any change the base makes to it reaches the
            // caller.
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
