/*
 * Declares a handler tagged by EnableEvent with one key and overrides five item event hooks with
 * empty bodies. Each call does nothing beyond PostSharp's Log aspect and leaves itemEvent
 * unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls base, so the base class versions of these hooks never run for this
        /// handler.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// itemEvent comes by ref but is never assigned, so the caller gets back the same event it
        /// passed.
        /// </summary>
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
