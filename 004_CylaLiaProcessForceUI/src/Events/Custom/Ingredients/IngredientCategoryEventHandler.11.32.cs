using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the attribute string must match
    /// that form's type identifier or none of these overrides will be called.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override only forwards to the base handling, so behaviour for these events is
        /// exactly the shared behaviour.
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

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }
    }
}
