/*
 * Defines an item-event handler whose five "before" hooks, for menu clicks and for form data add,
 * update, delete and load, all do nothing and leave the passed item event unchanged.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of these overrides calls the base implementation, so whatever the base class does in
    /// these hooks does not run for this handler.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
