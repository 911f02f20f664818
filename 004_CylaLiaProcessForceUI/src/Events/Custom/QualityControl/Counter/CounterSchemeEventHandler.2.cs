/*
 * Claims item events only when they come from forms of type DORBEFEN_CtScheme, the same form type
 * named in the EnableEvent attribute.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Counter
{
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    using PostSharp.Patterns.Diagnostics;

    [Log("extreeme")]
    [EnableEvent("DORBEFEN_CtScheme")]
    internal class CounterSchemeEventHandler : ApplicationItemEvent
    {
        public CounterSchemeEventHandler() : base()
        {
        }

        /// <summary>
        /// Exact, case-sensitive match, so a form type differing only in letter case returns false
        /// and is not handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx == "DORBEFEN_CtScheme";
    }
}
