/*
 * Makes three user-defined fields read-only each time a form of type "-392" is activated. The
 * class overrides several form-event handlers, but only the activate-after handler does any work;
 * each handler wraps its body so that any exception is logged as critical and then rethrown.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // find out if right form open
                if (itemEvent.FormTypeEx == "-392")
                {
                    form = itemEvent.CurrentForm;

                    // Passing false disables each field so users cannot edit these values; this
                    // runs on every activation, not only the first.
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with a bare throw keeps the original stack trace, and the caller
                // still sees the failure after it is logged.
                Logging.Core.Critical(ex);
                throw;
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logging.Core.Critical(ex);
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
                Logging.Core.Critical(ex);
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
                Logging.Core.Critical(ex);
                throw;
            }
        }

        /// <summary>
        /// Like the other handlers after the activate-after one, this override holds only the
        /// shared log-and-rethrow wrapper.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logging.Core.Critical(ex);
                throw;
            }
        }
    }
}
