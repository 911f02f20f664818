/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so on these
 * events the handler acts on neither FormUID nor itemEvent and does not call the base
 * implementations.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Controllers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp diagnostics attribute applies its logging aspect to this class.
    /// </summary>
    [ExtremeLogging]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, yet no override here changes it.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
