/*
 * Handles item events for the ID given as "-392" in its EnableEvent attribute by overriding five
 * ApplicationItemEvent hooks, each of which only forwards FormUID and the event to the base
 * implementation, so behaviour matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region event handler
        /// <summary>
        /// Passing itemEvent by ref lets changes the base makes to it reach the caller; the same
        /// holds for every override below.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }

        public override void OnGridSortBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Like the other hooks, this adds no logic before or after the base call, so an edit here
        /// changes only this one event.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
        #endregion
    }
}
