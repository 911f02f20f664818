/*
 * Handles item events for forms tied to the ingredient category records by overriding the
 * before-event hooks of the base application item event class. Each override except the menu-click
 * one passes the form ID and event straight to the base implementation.
 */
using CylaLia.Core.Callback;
using CylaLia.Core.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Callbacks.Types;
using CylaLia.ProcessForce.Models.BaseObjects.Ingredients;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Root;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_IdgCategory" records, so the overrides below
    /// apply only to those forms.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because the event is passed by ref, any change the base method makes to it is
            // visible to the caller.
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
           
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Unlike the other overrides, this one does not call the base method, so the base
        /// menu-click handling does not run for these forms.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }


    }
}
