using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The class is bound to forms of type DORBEFEN_IdgCategory; each override below only traces the
    /// call and adds no behaviour beyond the base handler.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Bodies stay empty so that [Log] records entry and exit of each callback.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
