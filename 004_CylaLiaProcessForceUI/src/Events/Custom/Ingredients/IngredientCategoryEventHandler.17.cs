/*
 * Handles SAP Business One UI item events (drag, item press, key down, focus) for whatever the
 * EnableEvent attribute binds it to. Every override only forwards to the ApplicationItemEvent base
 * with the same form ID and event reference, so behaviour comes from the base class. The
 * constructor sets the inherited state those handlers share.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.AddOnEvents;
using CylaLia.Core.UI.Events.Watcher;
using CylaLia.ProcessForce.API.DataAccessLayer.Additional;
using CylaLia.ProcessForce.API.Items.SystemDataLayer.Masterdata;
using CylaLia.ProcessForce.API.StorageLocations.SystemDataLayer.Masterdata;
using CylaLia.ProcessForce.Models.Recipe;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            // Turns on the inherited resize flag before any event reaches this handler.
            isInitResizing = true;
            // Starts with an empty list of controls, not null, so nothing is registered for
            // validation.
            validatingControls = new List<string>();
        }
        /// <summary>
        /// PostSharp logs this call only at its most verbose level.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so any change the base makes to it reaches the caller.
            base.OnDragBefore(FormUID, ref itemEvent);
        }

        [ExtremelyVerbose]
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }
        [ExtremelyVerbose]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }

        [ExtremelyVerbose]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        [ExtremelyVerbose]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }
    }
}
