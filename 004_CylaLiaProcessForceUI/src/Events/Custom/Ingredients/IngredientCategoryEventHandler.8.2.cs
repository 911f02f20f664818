using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for forms of type DORBEFEN_IdgCategory; each override below stays empty
    /// so these events are accepted without extra processing.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
