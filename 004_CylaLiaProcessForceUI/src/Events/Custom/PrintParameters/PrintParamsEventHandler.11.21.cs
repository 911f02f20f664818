/*
 * Declares an item-event handler that overrides five after-events (data update, data delete, data
 * load, picker click, grid sort) with empty bodies and does not call base, so the base class
 * versions of these five do not run here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// With no access modifier the class is internal, visible only within its own assembly.
    /// </summary>
    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
