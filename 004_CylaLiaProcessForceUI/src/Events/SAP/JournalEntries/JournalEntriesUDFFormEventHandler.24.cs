/*
 * Applies a pending matrix update to a form of the type registered by the attribute, the first
 * time that form raises any item event. The request is held in the class's fields; OnEveryEvent
 * consumes it once before filling the matrix.
 */
using System;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() { }

        #region Event Implementation

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Clearing the request before SetMatrixData means item events raised while the
                    // matrix fills cannot repeat the update.
                    UpdateNeeded = false;
                    // The reference is kept locally because the field is set to null next.
                    var tempcflto = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(tempcflto, FormUID);
                }
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace.
                throw;
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
