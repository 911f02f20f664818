/*
 * Reacts only to forms of type "-392": on activation it records the event's current form and calls
 * EnableDisableUDFFormItem with false for three user fields. Every other overridden handler has an
 * empty try block and does nothing.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Classes.Search;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [ExtremeDebug]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This repeats the form type given to EnableEvent, so nothing runs if an event for
                // another form type reaches this handler.
                if (itemEvent.FormTypeEx == "-392")
                {
                    this.form = itemEvent.CurrentForm;
                    this.EnableDisableUDFFormItem("U_TransType", false);
                    this.EnableDisableUDFFormItem("U_BaseRef", false);
                    this.EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so the catch block adds no
                // handling.
                throw;
            }
        }

        /// <summary>
        /// These overrides have empty bodies and never call base, so they replace any inherited
        /// behaviour for these events with nothing.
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
