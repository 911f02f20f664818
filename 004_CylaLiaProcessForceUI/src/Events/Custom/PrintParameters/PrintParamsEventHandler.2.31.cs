/*
 * Defines an item-event handler whose five before-event overrides all have empty bodies, so it
 * takes no action on clicks, double-clicks, matrix link or collapse presses, or validation.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using Core.UI.Events;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Public Methods

        /// <summary>
        /// Because this override never calls the base method, any base behaviour for the event is
        /// skipped, and itemEvent comes back unchanged.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion Public Methods
    }
}
