using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory"; the string must match that
    /// form's type exactly or none of these overrides fire.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty Before handlers add no checks, so each event proceeds unchanged.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
