/*
 * Subclasses ApplicationItemEvent with five empty before-event overrides that never call the base
 * methods, so those base implementations don't run for this handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;

    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets no state; the class has no fields.
        /// </summary>
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// Neither parameter is read, and itemEvent is never reassigned, so the caller's reference
        /// comes back unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
