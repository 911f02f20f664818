/*
 * Handles item events for the form named in the EnableEvent attribute; its drag, combo selection
 * and data source load overrides all have empty bodies, so this class runs no code for those
 * events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Neither combo selection override reads or changes itemEvent, although it is passed by
        /// ref.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
