/*
 * Handles form events for form type "-392" and, each time such a form is activated, makes three
 * user-defined fields read-only through the inherited helper; the other overrides have empty
 * bodies and do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.Infrastructure;
using CylaLia.ProcessForce.Infrastructure.Exceptions;
using SAPbobsCOM;
using DataTable = System.Data.DataTable;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Registers this handler for form type "-392", the same value the activate handler checks
    /// again before acting.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events from any other form type pass through with no change.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The current form is stored first so the three calls below act on the form
                    // that was just activated.
                    form = itemEvent.CurrentForm;

                    // Passing false switches each named field off for editing; this runs on every
                    // activation, so repeated activations give the same result.
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact,
                // leaving handling to the caller.
                throw;
            }
        }

        /// <summary>
        /// This override and the ones below run no code, so these events pass with no effect.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
