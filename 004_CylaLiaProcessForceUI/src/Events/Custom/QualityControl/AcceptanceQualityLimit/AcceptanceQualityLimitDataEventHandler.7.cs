/*
 * Handles data events of the acceptance quality limit form and checks add, update and delete
 * against a document object built from the form's current values. Each handler creates the
 * document through the factory, fills it with LoadFromForm, and then calls one of its validation
 * or form-writing methods. A false result cancels the event through SetBubbleEvent with a
 * translated message. Add, delete and load each finish within one call, freezing, unfreezing and
 * releasing their own form. Update spans two calls: OnFormDataUpdateBefore stores the document and
 * form in fields, and OnFormDataUpdateAfter reuses them, so it depends on the before handler
 * having run first.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDOTools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplePlan;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplePlan;
using CylaLia.ProcessForce.API.Documents.QualityControl.Dispatch;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// HandleEvent compares the event's form type with this same string, so the two must be changed
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
	internal class AcceptanceQualityLimitDataEventHandler: ApplicationDataEvent
	{
		public AcceptanceQualityLimitDataEventHandler()
		{
		}
		
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IAcceptanceQualityLimit aqlUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oAcceptanceQualityLimit);
				(aqlUdo as UIUDOBean).LoadFromForm(form, true);
				// LoadToFormBeforeAdd returns false when the document rejects the add; its
				// ErrorDescription then supplies the message, and clearing the bubble stops the
				// add.
				if (!(aqlUdo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", aqlUdo.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				// An exception anywhere in the try, including from the factory or LoadFromForm,
				// also cancels the add and is logged.
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Running in finally, the unfreeze and release happen whether the add is accepted,
				// rejected or throws; the form must not be used after release.
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		/// <summary>
		/// These fields carry the document and form from OnFormDataUpdateBefore to
		/// OnFormDataUpdateAfter; each update overwrites them, and nothing clears them afterwards.
		/// </summary>
		private IAcceptanceQualityLimit tempUdo;
		private Form tempForm;

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			
			try
            {
				// The form is released here only when the update is cancelled, unlike the other
				// handlers, because otherwise OnFormDataUpdateAfter still needs it.
				tempForm = businessObjectInfo.CurrentForm;

                // The form is not frozen here, unlike on the add path, and the document stored in
                // tempUdo is the one written back to the form after the update.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oAcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				// An exception also releases the stored form and cancels the update, matching the
				// rejected case above.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            // The document captured before the save is written back into the form here, so its
            // state reflects the values the form held before the update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and in the catch so that a failing LoadToForm still
                // leaves the form usable; the finally only releases the form, so both paths must
                // keep this call.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
				// Since this is the after event, no bubble is set; errors are only shown on the
				// status bar and logged.
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form held since OnFormDataUpdateBefore; tempForm keeps pointing at
                // the released object until the next update assigns it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
		}
		
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IAcceptanceQualityLimit aqlUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oAcceptanceQualityLimit);
				(aqlUdo as UIUDOBean).LoadFromForm(form, true);
				// CanDelete decides from the loaded values, and a false result cancels the delete
				// with a fixed message that gives no detail.
				if (!aqlUdo.CanDelete())
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IAcceptanceQualityLimit aqlUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oAcceptanceQualityLimit);
				(aqlUdo as UIUDOBean).LoadFromForm(form, true);
				(aqlUdo as UIUDOBean).LoadToFormAfterLoad(form);
				// After LoadToFormAfterLoad writes to the form, an editable form is set back to OK
				// mode, while a form in view mode keeps that mode.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
					form.Mode = BoFormMode.fm_OK_MODE;
                }				
			}
			catch (Exception ex)
			{
				// Load failures are reported but never cancel anything, because this handler does
				// not set the bubble.
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from forms with exactly this type string are handled, compared
			// case-sensitively.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
		}
	}
}
