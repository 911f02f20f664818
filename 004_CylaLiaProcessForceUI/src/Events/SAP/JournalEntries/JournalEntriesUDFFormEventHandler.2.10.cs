/*
 * Handles item events for forms bound to the "-392" event key. After a combo selection on the
 * txtProd or txtSrv item, it recalculates that form's summaries through FormHelper. The drag,
 * pre-combo and data-source-load overrides only pass the event on to the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using NLog;

using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using NLog;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.UI.Forms.User.Controls.Role;
using CylaLia.ProcessForce.UI.Forms.BaseClasses;
using CylaLia.ProcessForce.UI.Forms.User.JournalEntry;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// This override and the others that only call base add no behaviour beyond the default
        /// handling.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragBefore(FormUID, ref itemEvent);
        }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
            // The ItemUID comparison is exact and case-sensitive, so selections on any other item
            // leave the summaries unchanged.
            if (itemEvent.ItemUID== "txtProd" || itemEvent.ItemUID== "txtSrv")
            {
                // Runs only after the base handler returns, so the recalculation works on whatever
                // state the base processing left.
                FormHelper.RecalcSummaries(FormUID);
            }
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
