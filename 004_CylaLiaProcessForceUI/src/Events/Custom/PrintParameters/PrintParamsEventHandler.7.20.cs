/*
 * Handles item events for the print-parameters form by overriding five after-event hooks of
 * ApplicationItemEvent with empty bodies, so those events do nothing here and the base versions
 * are not called.
 */
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp applies logging to every type in this namespace, of any visibility or scope, at
    /// priority -1.
    /// </summary>
    [Log(AttributeTargetTypes = new[] { "CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.*" }, AttributeTargetTypeAttributes = MulticastAttributes.AnyVisibility | MulticastAttributes.AnyScope, AttributePriority = -1)]

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        // itemEvent is passed by ref, but these empty overrides leave it unchanged.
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
