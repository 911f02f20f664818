/*
 * Registers, through the EnableEvent attribute, an item-event handler whose drag, combo-select and
 * data-source-load overrides all have empty bodies, so these events reach it and nothing happens
 * for them.
 */
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    #region Events

    [EnableEvent("-392")]
     class JournalEntriesUDFFormEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any handling the base class defines for these
        /// events does not run.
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

    #endregion
}
