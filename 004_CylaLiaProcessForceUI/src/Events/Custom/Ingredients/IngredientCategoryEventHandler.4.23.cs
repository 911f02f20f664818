/*
 * Attaches an item-event handler to the ingredient category form and overrides five before-events
 * (unload, activate, deactivate, close and resize) with empty bodies, so none of them calls the
 * base class code for that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.OitmWrapper;
using CylaLia.ProcessForce.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; other forms never reach these
    /// overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override here leaves itemEvent untouched, so the ref parameter returns to the
        /// caller exactly as it was passed in.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
