/*
 * Registers, through the EnableEvent attribute with the argument "-392", an item event handler
 * whose five matrix overrides each pass the form ID and the item event by reference straight to
 * the ApplicationItemEvent base, so matrix collapse, link and load events keep the base behavior
 * unchanged.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any reassignment the base method makes reaches the
        /// original caller.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
            => base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
            => base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
            => base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);

        /// <summary>
        /// The after and before load overrides both forward without added logic.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
            => base.OnMatrixLoadAfter(FormUID, ref itemEvent);

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
            => base.OnMatrixLoadBefore(FormUID, ref itemEvent);
    }
}
