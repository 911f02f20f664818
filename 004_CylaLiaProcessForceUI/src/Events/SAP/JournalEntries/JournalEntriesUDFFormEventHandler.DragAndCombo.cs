/*
 * Gives the journal entries UDF form handler empty overrides for drag, combo selection and data
 * source load events, so this form takes no action on them and the base class versions are not
 * called.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both drag hooks, before and after, do nothing.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Combo selection is ignored on both sides.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Nothing runs once the data source has loaded.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
