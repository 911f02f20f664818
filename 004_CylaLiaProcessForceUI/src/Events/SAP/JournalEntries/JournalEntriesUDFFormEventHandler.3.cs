/*
 * Handles events of form type "-392". Once that form is activated, it stores the current form in
 * the inherited form field and passes false to EnableDisableUDFFormItem for the U_TransType,
 * U_BaseRef and U_BaseJERef items. The close, data-add and before-activate hooks do nothing.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Extensions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form type is checked again here, so an event from any other form leaves the
                // form field and its items untouched.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The calls below receive only an item name, so the current form is set before
                    // them.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace.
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

        /// <summary>
        /// Adding data on this form triggers no work here.
        /// </summary>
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
