/*
 * Subclasses ApplicationItemEvent and overrides its before-hooks for click, double click, matrix
 * link press, matrix collapse press and validation; each override passes the form UID and event
 * straight to the base, so behavior matches the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms.ProductionProcess;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent goes by ref, any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }
        public override void OnDoubleClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }
        public override void OnValidateBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
