/*
 * Handles events for SAP form type -392: after that form is activated, it stores the current form
 * and calls EnableDisableUDFFormItem with false for three user-defined fields. The other event
 * overrides take no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.GenericForms;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The same form type string is checked again inside OnFormActivateAfter.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type skip the block and change nothing.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The inherited form field is set before the three helper calls below.
                    form = itemEvent.CurrentForm;
                    // Each call names one U_ field item and passes false.
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// This and the remaining overrides have empty try blocks, so they only rethrow.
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
