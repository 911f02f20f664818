/*
 * Handles item events for the form registered by the EnableEvent attribute, building on
 * ApplicationItemEvent. The constructor sets base-class state. The drag, item-pressed, key-down
 * and got-focus overrides have empty bodies and do not call base, so for those events nothing
 * runs.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Application;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() : base()
        {
            // Starts with the init-resizing flag on and an empty list of controls to validate;
            // both fields are inherited from the base class.
            isInitResizing = true;
            validatingControls = new List<String>();
        }
        /// <summary>
        /// The drag hooks, before and after, take no action here.
        /// </summary>
        public override void OnDragBefore([LogAlways]string FormUID, [LogAlways]ref PItemEvent itemEvent)
        {
                     
        }
        public override void OnDragAfter([LogAlways]string FormUID, [LogAlways]ref PItemEvent itemEvent)
        {

        }
        public override void OnItemPressedBefore([LogAlways]string FormUID, [LogAlways]ref PItemEvent itemEvent)
        {
        }
        public override void OnKeyDownBefore([LogAlways]string FormUID, [LogAlways]ref PItemEvent itemEvent)
        {

        }
        public override void OnGotFocusBefore([LogAlways]string FormUID, [LogAlways]ref PItemEvent itemEvent)
        {
           
        }
    }
}
