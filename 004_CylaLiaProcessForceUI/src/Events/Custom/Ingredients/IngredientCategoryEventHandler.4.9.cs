/*
 * Declares an item-event handler, enabled through the EnableEvent attribute, whose overrides for
 * the before-phase of form unload, activate, deactivate, close and resize all have empty bodies,
 * so those events get no extra handling here.
 */
using CylaLia.Core.SBOAddOn;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides reads or changes the ref itemEvent parameter.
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
