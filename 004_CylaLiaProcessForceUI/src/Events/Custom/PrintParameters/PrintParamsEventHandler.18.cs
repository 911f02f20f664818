/*
 * Subclasses the application item event base and overrides its item-pressed, key-down,
 * focus-gained, focus-lost and combo-select before-hooks with empty bodies, so this handler takes
 * no action on those events.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.B1.Visualization;
using CylaLia.ProcessForce.Forms.Production_v2.FilterForms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Browse.Base;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// None of these overrides calls base, so any base-class handling of these events is
        /// skipped, and the ref itemEvent is left unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
