namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory"; each override only forwards to
    /// the base handling, so behaviour matches the default until a body adds logic.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormUnLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Keep the base call with itemEvent passed by ref so the base handling can still
            // change the event the caller receives.
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }
    }
}
