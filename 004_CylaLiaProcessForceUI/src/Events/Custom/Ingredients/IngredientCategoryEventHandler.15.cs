/*
 * Handles item events for the ingredient-category form type named in the attribute. The
 * constructor sets inherited state, and the five before/after overrides below have empty bodies,
 * so those events get no handling here.
 */
using System.Collections.Generic;

using SapB1UI = global::SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Objects;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.CFL.ExternalSearch;
using CylaLia.Core.Common;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Linker;
using CylaLia.ProcessForce.UI.Linker;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for forms of type "DORBEFEN_IdgCategory"; events from other forms are
    /// not routed here.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // Starts empty, and nothing in this class adds control names to it.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// None of these overrides calls base, so the base class's version of each of these events
        /// does not run for forms routed to this handler.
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
    }
}
