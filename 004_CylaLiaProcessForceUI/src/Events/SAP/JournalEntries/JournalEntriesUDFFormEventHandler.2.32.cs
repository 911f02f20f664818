/*
 * Handles item events for the form identified in the class attribute by overriding five drag,
 * combo-select and data-source-load hooks. None of the overrides calls the base method, and all
 * their bodies are empty, so the Log aspect's tracing is the only work done for these events.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Extensions;
using CylaLia.ProcessForce.TypesInfo;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute passes its string identifier unchanged to the event framework.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Before and after variants are overridden as pairs, with drag and combo-select each
        /// having both.
        /// </summary>
        [Log]
        public override void OnDragBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDragAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnComboSelectBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the after variant is overridden for data-source load.
        /// </summary>
        [Log]
        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
