/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so each
 * callback's only effect is the entry and exit logging that the PostSharp Log attribute adds
 * around it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Matrix;
using CylaLia.Core.UI.WindowsForms.Events;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Formatters;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of these overrides call base, so the base class versions of the five handlers do not
    /// run for this handler.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref PItemEvent is never read or reassigned here.
        /// </summary>
        [Log]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
