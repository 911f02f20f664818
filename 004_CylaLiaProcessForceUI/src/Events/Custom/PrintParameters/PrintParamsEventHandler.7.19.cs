/*
 * Subclasses ApplicationItemEvent and overrides five after-event handlers with empty bodies, so
 * matrix link press, matrix collapse, validate, matrix load and data source load events get no
 * handling from this class.
 */
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [LogInterseptor]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override returns at once, leaving itemEvent unchanged even though it is passed by
        /// ref.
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
    }
}
