/*
 * Handles item events for forms of type DORBEFEN_IdgCategory by deriving from
 * ApplicationItemEvent. The constructor sets base-class state before any event arrives. Each drag,
 * item-pressed, key-down and got-focus override only forwards to the base method, so behaviour
 * stays that of ApplicationItemEvent while PostSharp's Log aspect records each call.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.BusinessObjects.BusinessObjects;
using CylaLia.Core.DI.UI;
using CylaLia.Core.DI.UI.Grid.EditGrid;
using SAPbobsCOM;
using CylaLia.Core.BusinessObjects;
using CylaLia.Core.Application;
using CylaLia.Core.DI.BusinessObjects.BusinessObjects.Navigation;
using CylaLia.Core.Resources;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; a change here would leave the
    /// ingredient category screen without these handlers.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() : base()
        {
            isInitResizing = true;
            // Starts as an empty list rather than null, so code reading validatingControls can
            // enumerate it without a null check; this handler adds no entries.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// The Log aspect wraps the call for logging, and the body only delegates.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnDragBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base makes reaches the caller.
            base.OnDragBefore(FormUID, ref itemEvent);
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnDragAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Same pattern as the drag handlers: logged, then forwarded unchanged.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Key presses get no handling of their own here.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Focus changes go straight to the base handler.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }
    }
}
