/*
 * Handles item events for the ReasonGrp form. HandleEvent accepts an event only when its
 * FormTypeEx equals "DORBEFEN_ReasonGrp", the same id given in EnableEvent, and declines every
 * other form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [Log(Verbosity = LogVerbosity.Debug, AttributePriority = 1)]
    [EnableEvent("DORBEFEN_ReasonGrp")]
    internal class ReasonGroupEventHandler : ApplicationItemEvent
    {
        #region - Public Methods -

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasonGrp";
        }

        #endregion - Public Methods -
    }
}
