/*
 * Handles item events for the print parameters form by overriding five "before" callbacks of
 * ApplicationItemEvent, each with an empty body.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using System.Windows.Forms;

    using CylaLia.Core.Application;
    using CylaLia.Core.UI.Events;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Localization;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// None of the overrides call base, so any base implementation of these callbacks does not run
    /// here.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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

        /// <summary>
        /// itemEvent is passed by ref but never changed, so the event leaves unaltered.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
