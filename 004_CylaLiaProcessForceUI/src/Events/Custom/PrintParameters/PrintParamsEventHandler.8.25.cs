/*
 * Overrides five after-event callbacks of ApplicationItemEvent, each with an empty body that never
 * calls base, so no base logic runs for these events on forms handled by this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Events

        /// <summary>
        /// Although itemEvent is passed by ref, these handlers leave it unchanged.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
