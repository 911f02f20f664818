/*
 * Handles events for form type "-392": after such a form activates, it stores the current form in
 * the shared form field and passes three item names, each with false, to EnableDisableUDFFormItem.
 * The other overrides only wrap an empty body in a try block that rethrows.
 */
using NLog;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's value is the same form type that OnFormActivateAfter checks.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Re-checking the type means only a "-392" form is touched, even if this override
                // is called for another form.
                if (itemEvent.FormTypeEx == "-392")
				{
					// form is set first because the calls below pass only an item name, not the
					// form.
					form = itemEvent.CurrentForm; 
					EnableDisableUDFFormItem("U_TransType", false);
					EnableDisableUDFFormItem("U_BaseRef", false);
					EnableDisableUDFFormItem("U_BaseJERef", false);
				}
			}
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

		/// <summary>
		/// Like the other overrides below, this one takes no action for its event.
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
