/*
 * Handles the data events of the reason group form. Each handler gets a new reason group object
 * from the factory, fills it from the form, and asks it to validate the data or refresh the form.
 * A rejected check or an exception calls SetBubbleEvent with false and a translated message. Add,
 * delete and load hold a local form reference, freeze the form while they work, and release it in
 * finally. Update is split into two calls: the before handler stores the form and the object in
 * fields, and the after handler writes the object back to the form and releases the form, so the
 * two must run in that order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
	class ReasonGroupDataEventHandler : ApplicationDataEvent
	{
		public ReasonGroupDataEventHandler() { }
		/// <summary>
		/// Runs before the add is committed. LoadToFormBeforeAdd returns false when the object
		/// rejects the form data, and the object's ErrorDescription is put into the add-error
		/// message.
		/// </summary>
		[Log]
		public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IReasonGroup tempUdo = (IReasonGroup)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReasonGroup);
				((UIUDOBean)tempUdo).LoadFromForm(form, true);
				if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// The form is unfrozen in finally so it can redraw even when loading or validation
				// throws. Its COM reference is released here, so the form must not be used after
				// this handler returns.
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}
		[Log]
		public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{

		}
		/// <summary>
		/// On success this handler neither freezes nor releases the form. OnFormDataUpdateAfter
		/// then uses the tempForm and tempUdo values set here.
		/// </summary>
		[Log]
		public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form and bean are kept in fields rather than locals because
				// OnFormDataUpdateAfter reuses them, so this form is released here only when the
				// update is cancelled.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = ((IReasonGroup)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReasonGroup));
				((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
				if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
					Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				// The null check skips the release when no form was stored before the exception.
				if (tempForm != null)
				{
					Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}
		/// <summary>
		/// Refreshes the form from the object built by the update-before handler, then unfreezes
		/// it. The finally block releases the stored form and clears the field before the next
		/// update.
		/// </summary>
		[Log]
		public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean)tempUdo).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				// LoadToForm can throw before the unfreeze in the try block runs, so the unfreeze
				// is repeated here.
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				Memory.ReleaseComObject(tempForm);
				tempForm = null;
			}
		}
		[Log]
		public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IReasonGroup tempUdo = (IReasonGroup)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReasonGroup);
				((UIUDOBean)tempUdo).LoadFromForm(form, true);
				// When CanDelete returns false, the delete is stopped with a fixed "cannot be
				// deleted" message, not an error description from the object.
				if (!tempUdo.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}

			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}
		[Log]
		public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IReasonGroup tempUdo = (IReasonGroup)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReasonGroup);
				((UIUDOBean)tempUdo).LoadFromForm(form, true);
				((UIUDOBean)tempUdo).LoadToFormAfterLoad(form);
				// OK mode marks the freshly loaded record as having no pending changes. View mode
				// is left as it is.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				// A load error can't cancel an event that has already happened, so the error is
				// only shown on the status bar.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}
		[Log]
		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			// Only forms whose FormTypeEx matches this exact string are handled; any other form
			// type returns false.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
		}
	}
}
