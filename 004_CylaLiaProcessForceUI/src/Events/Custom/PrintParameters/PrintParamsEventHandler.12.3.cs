/*
 * Subclasses ApplicationItemEvent and overrides five after-event hooks (data update, delete, load,
 * picker click, grid sort), each with an empty body, so none of these events does any work here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// None of the overrides calls base, so any base-class handling of these five events is not run
    /// for this handler.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
