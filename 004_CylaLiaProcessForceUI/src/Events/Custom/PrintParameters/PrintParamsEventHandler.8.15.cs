/*
 * Overrides five after-event callbacks of an application item event handler, each only forwarding
 * to the base, so the class adds PostSharp logging and Warning-level exception logging without
 * changing the inherited behavior.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// AttributePriority sets the order of the Log aspect relative to the LogException aspect.
        /// </summary>
        [LogException(PostSharp.Patterns.Diagnostics.LogLevel.Warning)]
        [Log(AttributePriority = 2)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so changes the base makes reach whoever raised the
            // event.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        [LogException(PostSharp.Patterns.Diagnostics.LogLevel.Warning)]
        [Log(AttributePriority = 2)]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        [LogException(PostSharp.Patterns.Diagnostics.LogLevel.Warning)]
        [Log(AttributePriority = 2)]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Here the Log aspect has no explicit priority.
        /// </summary>
        [Log]
        [LogException(PostSharp.Patterns.Diagnostics.LogLevel.Warning)]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }

        [Log]
        [LogException(PostSharp.Patterns.Diagnostics.LogLevel.Warning)]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
