/*
 * Derives from ApplicationItemEvent under the EnableEvent attribute and overrides its print,
 * print-data and right-click callbacks, before and after, each with an empty body, so none of them
 * runs the base class code.
 */
#pragma warning disable CS0436 // Type conflicts with imported type
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using global::CylaLia.Core.UI.Attributes;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method or touches the ref itemEvent, which comes
        /// back to the caller unchanged.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
