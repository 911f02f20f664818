/*
 * Locks three user-defined fields on the form whose type is "-392" each time that form is
 * activated, by calling EnableDisableUDFFormItem with false for each field. Of the event
 * overrides, only the activate-after handler does any work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Msg;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items.Common;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Other form types reaching this handler pass through unchanged.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // Taken from the event before the three calls, so the shared form refers to
                    // the form just activated.
                    form = itemEvent.CurrentForm;
                    // Runs on every activation, so these fields are set back to false whenever the
                    // form regains focus.
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// These overrides have empty bodies, and their catch blocks only rethrow, so they leave
        /// the event as it is.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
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
