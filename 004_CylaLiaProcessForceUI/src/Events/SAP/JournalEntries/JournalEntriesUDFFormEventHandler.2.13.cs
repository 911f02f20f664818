/*
 * Defines an item-event handler, derived from ApplicationItemEvent and marked with
 * EnableEvent("-392"), that overrides the before and after drag, combo-select and
 * data-source-load-after callbacks with empty bodies, so this class does no work of its own for
 * those events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryManager;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Database.Queries;
using CylaLia.ProcessForce.Database.UDF;
using CylaLia.ProcessForce.UI.Helpers.SystemForms;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the form ID and the event by reference but never reads or reassigns
        /// either, so the event leaves these methods unchanged.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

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
