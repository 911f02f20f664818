/*
 * Registers a handler for the item events named in its EnableEvent attribute, and gives its drag,
 * combo-select and data-source-load callbacks empty bodies, so those events do nothing here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.DataSource;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so whatever ApplicationItemEvent does for
        /// these events is replaced by doing nothing.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent) {

		}
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent) {

		}
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {

        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) {
        }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
