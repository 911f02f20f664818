/*
 * Overrides five after-event item callbacks of ApplicationItemEvent with empty bodies, so focus,
 * combo-select, click and double-click events reaching this handler run no code of their own.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Notifiers.SAPB1;
using CylaLia.ProcessForce.UI.Events.ItemEvents;
using CylaLia.ProcessForce.UI.BaseForms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// AttributeExclude=true keeps the PostSharp ExtremeLogging aspect off this class and its
    /// members.
    /// </summary>
    [ExtremeLogging(AttributeExclude=true)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent arrives by ref, but no override here reads or changes it.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }


    }
}
