/*
 * Hooks the after-add, after-update, after-delete, after-load and after-picker-click events of one
 * form; each override only calls ApplicationItemEvent, so behavior matches the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Material;
using CylaLia.ProcessForce.API.Documents.Material.Ingredients;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Ties this handler to the form key given here; the class keeps no state of its own.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any reassignment the base makes reaches the caller.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// FormUID and itemEvent are forwarded unchanged, like the other overrides.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }
    }
}
