/*
 * Handles form item events by overriding five after-event callbacks with empty bodies, so each of
 * those events arrives here and is ignored.
 */
using CylaLia.ProcessForce.UI.Menus.Actions.Custom.PrintParameters.Constants;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls base, so the base class versions of these five callbacks do not
    /// run for this handler.
    /// </summary>
    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
