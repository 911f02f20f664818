using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type registered as "DORBEFEN_IdgCategory"; events from other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These "Before" overrides have empty bodies and leave the event unchanged.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent )
        {
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent )
        {
        }
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent )
        {
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent )
        {
        }
    }
}
