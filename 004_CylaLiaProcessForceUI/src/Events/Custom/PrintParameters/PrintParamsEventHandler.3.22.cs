/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent, and each one only forwards the
 * same form ID and event to the base. Behavior is therefore unchanged, and the only added effect
 * is PostSharp logging on these calls.
 */
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Turns off PostSharp logging for the class as a whole, so only members that set
    /// AttributeExclude back to false are logged.
    /// </summary>
    [Log(AttributeExclude = true)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Opting back in logs this hook. Because itemEvent is passed by ref, any change the base
        /// makes reaches the caller.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }
    }
}
