/*
 * Registers an item-event handler for the form identified by "-392" and overrides five
 * before/after hooks: drag, combo selection and data-source load. Each override only forwards the
 * form ID and the event to the ApplicationItemEvent base, so the handler behaves exactly like its
 * base class.
 */
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Interfaces;
using CylaLia.ProcessForce.API.Items.MasterData.Employee;
using CylaLia.ProcessForce.API.Journal;
using CylaLia.ProcessForce.API.Setup;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Entities;
using CylaLia.ProcessForce.Database.Queries;
using CylaLia.ProcessForce.Messages;
using CylaLia.ProcessForce.Security.Authorizations;
using CylaLia.ProcessForce.UI.Events.SAP.EmployeeTimeJournalEntryDraft;
using CylaLia.ProcessForce.UI.FormParts.ProductionOrderMaterialComplaint;
using CylaLia.ProcessForce.UI.OrderReportingUpdateFromProdChange;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The EnableEvent attribute binds this handler to the form type given by the string; no code
    /// in the class reads that value.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller
            // unchanged.
            base.OnDragBefore(FormUID, ref itemEvent);
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// New logic added here runs either before or after the base call, and that choice decides
        /// which state of itemEvent it sees.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
