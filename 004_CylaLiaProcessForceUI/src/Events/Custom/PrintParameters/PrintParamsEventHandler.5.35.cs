/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies that neither touch
 * the ref itemEvent nor call the base methods.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect weaves logging into this class's methods, so each hook call is still
    /// traced.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc />
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc />
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <inheritdoc />
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <inheritdoc />
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <summary>
        /// Like the other hooks, this leaves itemEvent unchanged.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
