/*
 * Applies a pending choose-from-list update to a form's matrix. On every item event for the form
 * whose ID equals FormUIDToUpdate, while UpdateNeeded is set, it clears the pending state and
 * passes the stored values to SetMatrixData. The choose-from-list and click overrides do nothing.
 */
using System;
using System.Linq;
using CylaLia.Core.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Model;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// This is child form event handler for Journal Entries form.
    /// When an update is pending for the form, the stored choose from list values are written to the matrix.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {

        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions must hold, so events from other forms leave the pending update
                // in place until its own form raises an event.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Pending state is cleared before SetMatrixData runs, so an event raised
                    // during the matrix write cannot apply the same values again. If SetMatrixData
                    // throws, the update is dropped rather than retried.
                    UpdateNeeded = false;
                    // The stored values are copied to a local first because the field is reset to
                    // null on the next lines.
                    var clfl = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(clfl, FormUID);
                }
            }
            catch(Exception ex)
            {
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
