namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using Core = Core.UI.Events;

    /// <summary>
    /// Registered for form type "DORBEFEN_IdgCategory"; each override below has an empty body, so the
    /// event goes on as the base class passes it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : Core.ApplicationItemEvent
    {
        /// <summary>
        /// Every Before handler leaves itemEvent untouched, so no event is cancelled here.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref Core.PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref Core.PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref Core.PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref Core.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref Core.PItemEvent itemEvent)
        {
        }
    }
}
