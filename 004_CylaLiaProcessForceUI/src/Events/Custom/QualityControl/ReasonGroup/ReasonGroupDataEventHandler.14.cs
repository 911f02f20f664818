/*
 * Checks and adjusts Reason Group forms around add, update, delete and load. Each handler gets a
 * ReasonGroup document from UdoFactoryClass, fills it from the form, and lets the document
 * validate the data or write values back. The before-handlers call SetBubbleEvent(false, message)
 * when the document's check fails or an exception is thrown, and every exception is also passed to
 * ExceptionHandler. The two update handlers share state: OnFormDataUpdateBefore stores the form
 * and document in fields, and OnFormDataUpdateAfter reuses them, so the after-handler depends on
 * the before-handler having run for the same update.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// This form type string matches the one HandleEvent compares against, so both filters select
    /// the same form.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasonGrp")]
    internal class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			// The form is read before the try block so that the finally block can unfreeze and
			// release it even when the factory or loading throws.
			Form tempForm=businessObjectInfo.CurrentForm;
            try
			{
                // Freezing stops the form from redrawing while the document reads and writes its
                // items, and the finally block always unfreezes it again.
                tempForm.Freeze(true);
			IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
			((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
			// LoadToFormBeforeAdd returns false when its check fails, and the document's
			// ErrorDescription is then put into the translated add-error text.
			if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
			{
                SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
			}
            }
            catch (Exception e)
			{
                // An exception also sets the bubble flag to false, so a failure while loading is
                // handled the same way as a failed check.
                SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
				ExceptionHandler.RegisterError(e.Message,true,e);
            }						
		finally
		{
			tempForm.Freeze(false);
			Memory.ReleaseComObject(tempForm);
		}
		}
        [Log]
        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }
		/// <summary>
		/// These fields are set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, which
		/// is how the document carries over from before the save to after it.
		/// </summary>
		Form tempForm;
		IReasonGroup tempUdo;

        [Log]
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
			// The form is kept in a field and is not released here, because OnFormDataUpdateAfter
			// writes the stored document back into this same form.
			tempForm=businessObjectInfo.CurrentForm;
			this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
			((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
			if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
			{
				SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
			}
			}
			catch (Exception e)
			{
				SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
				ExceptionHandler.RegisterError(e.Message,true,e);
			}
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
				((tempUdo as UIUDOBean)).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception e)
			{
				tempForm.Freeze(false);
				// Unlike the before-handlers, this one shows errors on the status bar and does not
				// call SetBubbleEvent.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",new object[]{e.Message});
				ExceptionHandler.RegisterError(e.Message,true,e);
			}
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			Form tempForm=businessObjectInfo.CurrentForm;
            try
			{
                tempForm.Freeze(true);
				IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
			((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
			// When CanDelete returns false, deletion is blocked with a fixed message that does not
			// include the document's error description.
			if (!((IUDOBean)tempUdo).CanDelete())
			{
                SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
			}
            }
            catch (Exception e)
			{
                SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
				ExceptionHandler.RegisterError(e.Message,true,e);
            }						
		finally
		{
			tempForm.Freeze(false);
			Memory.ReleaseComObject(tempForm);
		}
        }
        [Log]
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			Form tempForm=businessObjectInfo.CurrentForm;
            try
			{
                tempForm.Freeze(true);
				IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
			((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
			((tempUdo as UIUDOBean)).LoadToFormAfterLoad(tempForm);
			// LoadToFormAfterLoad may change item values, so the mode is set back to OK to keep a
			// freshly loaded record from looking edited, while a form in view mode is left as it
			// is.
			if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
				tempForm.Mode = BoFormMode.fm_OK_MODE;
			
            }
            catch (Exception e)
			{
                // Load errors only go to the status bar and are registered, and nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[]{e.Message});
				ExceptionHandler.RegisterError(e.Message,true,e);
            }						
		finally
		{
			tempForm.Freeze(false);
			Memory.ReleaseComObject(tempForm);
		}
        }
        [Log]
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the Reason Group form type are handled, so events from any other
            // form are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
