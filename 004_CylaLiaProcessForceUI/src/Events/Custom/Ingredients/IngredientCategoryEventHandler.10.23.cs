/*
 * Handles the after-phase print, report-edit, choose-from-list, right-click and menu-click events
 * by overriding each base handler and passing straight through to it. Each override adds only
 * PostSharp's Log aspect, so these calls are traced while the base class keeps the event behavior.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using PostSharp.Patterns.Diagnostics;

    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    /// <summary>
    /// The attribute ties this handler to the DORBEFEN_IdgCategory table's form, so these overrides
    /// fire only for that form and nothing else.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller.
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Dropping a base call here would drop that event's base behavior.
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
    }
}
