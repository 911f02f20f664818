/*
 * Overrides five before-phase item event hooks of ApplicationItemEvent with empty bodies, so a
 * call to any of them does nothing beyond what the PostSharp Log aspect records.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The Log aspect gives each call its only visible trace, and itemEvent is passed by ref
        /// but left unchanged.
        /// </summary>
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
