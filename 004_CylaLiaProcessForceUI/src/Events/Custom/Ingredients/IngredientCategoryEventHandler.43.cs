/*
 * Handles item events for the ingredient category form on top of the shared item-event base. The
 * constructor turns on initial resizing and sets an empty list of validated controls, while the
 * drag, item-pressed, key-down and got-focus overrides are empty, so these events get no handling
 * here.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region Constructor

        public IngredientCategoryEventHandler() : base()
        {
            // This inherited flag is set before any event arrives.
            isInitResizing = true;
            // The list is non-null but empty, and this class adds no control names to it.
            validatingControls = new List<string>();
        }

        #endregion
        
        #region Events processing

        /// <summary>
        /// Because base is not called, any base handling for this event and the empty overrides
        /// below is skipped for this form.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
