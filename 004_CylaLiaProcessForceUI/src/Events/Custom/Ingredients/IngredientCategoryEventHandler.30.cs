/*
 * Handles item events for the one form type named in its attribute by overriding five before/after
 * hooks of ApplicationItemEvent with empty bodies, so each hook does no work of its own beyond
 * logging. The constructor sets two inherited fields before any event arrives.
 */
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler only for forms of type "DORBEFEN_IdgCategory"; events from other form
    /// types never reach these overrides.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent(new string[] { "DORBEFEN_IdgCategory" })]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
    // Sets the inherited isInitResizing flag and gives validatingControls a new empty list, so
    // each handler instance starts with no control names of its own.
    public IngredientCategoryEventHandler()
        {
          this.isInitResizing = true;
          this.validatingControls = new List<string>();
        }
    // The PostSharp Log aspect writes entry and exit traces around the call; with an empty body,
    // that logging is the override's whole effect, and the base implementation is not called.
    [PostSharp.Patterns.Diagnostics.LogAttribute()]
    public override void OnDragBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    [PostSharp.Patterns.Diagnostics.LogAttribute()]
    public override void OnDragAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    [PostSharp.Patterns.Diagnostics.LogAttribute()]
    public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    [PostSharp.Patterns.Diagnostics.LogAttribute()]
    public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    // Like the hooks above, it receives the event by ref but leaves it unchanged.
    [PostSharp.Patterns.Diagnostics.LogAttribute()]
    public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
