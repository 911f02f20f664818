/*
 * Overrides five before-phase form callbacks (activate, deactivate, close, resize, key down) of an
 * item event handler enabled with the key "63"; every body is empty, so the PostSharp Log aspect
 * only records each call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so the base class implementation of each callback
        /// does not run.
        /// </summary>
        [Log]
        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormResizeBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
