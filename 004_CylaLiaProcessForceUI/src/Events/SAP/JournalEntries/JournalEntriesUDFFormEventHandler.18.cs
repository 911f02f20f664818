/*
 * Runs a pending matrix refresh for the form type named in the EnableEvent attribute, using static
 * state kept on JournalEntriesUDFFormController. When any item event arrives from the form the
 * controller marked, the stored choose-from-list value is passed to SetMatrixData once, and the
 * pending state is then reset.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Matrix;
using CylaLia.Core.UI.Rows;
using CylaLia.ProcessForce.API.Items.Base;
using CylaLia.ProcessForce.API.Items.JournalEntry;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Configuration;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Items;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Events from other forms, or with no pending update, are ignored.
            if (FormUID.Equals(JournalEntriesUDFFormController.FormUIDToUpdate) && JournalEntriesUDFFormController.UpdateNeeded)
            {
                // The request is cleared before SetMatrixData runs, so events raised during the
                // update don't repeat it.
                JournalEntriesUDFFormController.UpdateNeeded = false;
                // Kept locally because the field is nulled below.
                var cfl = JournalEntriesUDFFormController.cfltoUpdate;
                JournalEntriesUDFFormController.FormUIDToUpdate = "";
                JournalEntriesUDFFormController.cfltoUpdate = null;
                JournalEntriesUDFFormController.SetMatrixData(cfl, FormUID);
            }
          
        }


        /// <summary>
        /// The choose-from-list and click overrides do nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
