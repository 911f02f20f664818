/*
 * Ties this handler to the form code given in EnableEvent and overrides five item-event hooks with
 * empty bodies, so each call only runs the PostSharp Log aspect.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using Core.UI.Events;
    using Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base-class handling of these five
        /// events is skipped.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log("extreeme")]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log("extreeme")]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log("extreeme")]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log("extreeme")]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
