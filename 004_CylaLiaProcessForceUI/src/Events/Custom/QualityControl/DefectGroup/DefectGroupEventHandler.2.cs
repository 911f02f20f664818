/*
 * Claims item events only when they come from forms of type DORBEFEN_DefectGrp, the same form type
 * named in the EnableEvent attribute.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    using PostSharp.Patterns.Diagnostics;

    [Log("extreeme")]
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupEventHandler : ApplicationItemEvent
    {
        public DefectGroupEventHandler() : base()
        {
        }

        /// <summary>
        /// Exact, case-sensitive match, so a form type differing only in letter case returns false
        /// and is not handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
    }
}
