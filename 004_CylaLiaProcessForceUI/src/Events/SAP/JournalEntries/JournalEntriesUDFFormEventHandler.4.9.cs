/*
 * Handles item events for forms of type "-392": each time such a form is activated, it stores the
 * current form and calls EnableDisableUDFFormItem with false for three user-defined fields. The
 * other overridden handlers have empty try blocks, so they take no action.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The type is checked again here, so only "-392" forms reach the calls below.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The form is stored first because the calls that follow receive only an item
                    // ID.
                    form = itemEvent.CurrentForm;                    
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch
            {
                // A bare throw rethrows the exception unchanged, keeping its original stack trace
                // for the caller.
                throw;
            }
        }

        /// <summary>
        /// This handler and the ones after it have empty bodies, so they do nothing for this form
        /// type.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch 
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch 
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch 
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch 
            {
                throw;
            }
        }
    }
}
