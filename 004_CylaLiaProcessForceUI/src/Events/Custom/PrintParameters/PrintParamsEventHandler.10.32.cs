/*
 * Overrides five after-event hooks of the item-event base with empty bodies, so resize, key-down,
 * menu-highlight, print and print-data events do nothing here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// Deleting an override brings back the base class's handling of that event.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
