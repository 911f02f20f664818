/*
 * Handles the before-phase form events (unload, activate, deactivate, close, resize) for the
 * ingredient category form by overriding each with an empty body, so none of these events runs any
 * logic here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Ingredients;
using CylaLia.ProcessForce.API.Items.Ingredients.Costing;
using CylaLia.ProcessForce.Application.ProcessingIndex;
using CylaLia.ProcessForce.UI.Application.Approvals;
using CylaLia.ProcessForce.Application.StatusProvider;
using CylaLia.Core.UI.Forms;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty body never calls the base implementation and leaves itemEvent as it came in,
        /// so unloading goes ahead unchanged.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Activation gets no extra handling in this handler.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Deactivation is left as is.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Closing is never blocked or changed here.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Resizing gets no layout work here.
        /// </summary>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
