/*
 * Handles item events for the ingredient category form: the constructor turns on initial resizing
 * and starts an empty list of validating controls, and five handlers for drag, item press, key
 * down and got focus are overridden with empty bodies, so this class runs no code for those
 * events.
 */
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using B1WizardBase;
using CylaLia.Core;
using CylaLia.Core.UI.Events.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_IdgCategory; events from other forms do not reach
    /// these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() : base()
        {
            this.isInitResizing = true;
            // The list starts empty rather than null, so no controls are named for validation
            // here.
            this.validatingControls = new List<string>();
        }

        /// <summary>
        /// The before and after drag overrides both do nothing.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        { }


        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        { }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        { }


        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        { }
    }
}
