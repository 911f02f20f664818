/*
 * Handles SAP Business One UI item events for the form tied to it by the attribute. The
 * constructor sets inherited state, the drag-before handling is switched off, and the other
 * overrides only pass each event on to ApplicationItemEvent.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // The list starts empty, so no control is named for validation unless one is added
            // later.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// The body is empty and the base is not called, so the inherited drag-before handling does
        /// not run for this form.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// This override and the ones below only call the base, so they leave its behavior
        /// unchanged.
        /// </summary>
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }
    }
}
