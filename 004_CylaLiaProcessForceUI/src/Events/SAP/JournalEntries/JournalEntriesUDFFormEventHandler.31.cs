/*
 * Performs a pending matrix update for one form on the next item event it receives. If the form ID
 * matches the stored target and the update flag is set, it clears the flag, target and stored
 * list, then passes that list to SetMatrixData. The choose-from-list and click overrides are
 * empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models.BusinessLogic.Documents.DocumentCostAccounting;
using CylaLia.ProcessForce.Models.Enums;
using NLog;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Resetting the pending state before SetMatrixData means events raised while
                    // the matrix is filled cannot rerun this block.
                    UpdateNeeded = false;
                    // The local copy keeps the list after the field is nulled.
                    var cflst = cfltoUpdate;
					FormUIDToUpdate = String.Empty;
                    cfltoUpdate = null;
                    SetMatrixData(cflst, FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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
