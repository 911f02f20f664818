/*
 * Reacts to events for form type "-392". Each time such a form has been activated, it stores the
 * current form and calls EnableDisableUDFFormItem with false for U_TransType, U_BaseRef and
 * U_BaseJERef. The activate-before, close and data-add overrides do nothing except rethrow any
 * exception.
 */
using CylaLia.Core.AddOn;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Hierarchy;
using CylaLia.ProcessForce.Models;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The FormTypeEx check in OnFormActivateAfter compares against this same form type string.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The form field is set before the three calls, which receive only an item
                    // name and no form of their own.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so the exception reaches
                // the caller unchanged.
                throw;
            }
        }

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

        #region OnDataAdd Event Handling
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
        #endregion
    }
}
