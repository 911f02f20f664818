/*
 * Handles after-event callbacks for the print parameters form; each of the five overrides only
 * forwards the form ID and event to ApplicationItemEvent, so behavior matches the base class.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Event handler implementation for print parameters UDO.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc/>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets the base handler replace the event object that the
            // caller then sees.
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        /// <inheritdoc/>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Deletes are forwarded the same way as updates.
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        /// <inheritdoc/>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        /// <inheritdoc/>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Picker clicks are left entirely to the base.
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        /// <inheritdoc/>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Sorting the grid also defers fully to the base.
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
    }
}
