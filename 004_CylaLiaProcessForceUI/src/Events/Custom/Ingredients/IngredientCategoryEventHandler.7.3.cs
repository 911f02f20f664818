/*
 * Routes five form events (delete, load, picker click, grid sort, item press) for one form type
 * through overrides that only call the base handler, so each event keeps its default handling
 * while the PostSharp Log aspect records the call. No override adds behaviour of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is forwarded by ref, so any change the base handler makes to it reaches
            // the caller.
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The only "After" override here. It forwards unchanged like the "Before" ones.
            base.OnItemPressedAfter(FormUID, ref itemEvent);
        }
    }
}
