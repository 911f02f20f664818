/*
 * Handles the before-phase item events of the form type named in the attribute below.
 * Choose-from-list, right-click, menu-click, data-add and data-update are overridden, and each
 * override only calls the base class, so this form behaves exactly as the inherited handling does.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.HandlingAttributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// these overrides.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler:ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed on by ref, any change the base implementation makes to
            // it reaches the caller.
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
         }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Add and update are forwarded through separate overrides, so logic added to one does
            // not affect the other.
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
