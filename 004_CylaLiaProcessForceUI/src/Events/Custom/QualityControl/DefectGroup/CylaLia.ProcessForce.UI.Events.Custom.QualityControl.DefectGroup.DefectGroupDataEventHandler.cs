/*
 * Checks and syncs defect group form data around SAP Business One form data events. Before an add,
 * update or delete, a new defect group document is filled from the form, and a failed check
 * cancels the event through SetBubbleEvent with a translated message. Update runs in two steps:
 * the before-handler stores the form and document in the tempForm and tempUdo fields, and the
 * after-handler writes that document back into the form and releases it. The two steps must
 * therefore run in that order. After a load, document data is pushed into the form and the form is
 * set to OK mode unless it is in view mode.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup;

[EnableEvent("DORBEFEN_DefectGrp")]
internal partial class DefectGroupDataEventHandler : ApplicationDataEvent
{
	public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
	{
		Form currentForm = businessObjectInfo.CurrentForm;
		try
		{
			// Freezing stops redraws while the document reads from and writes to form items. The
			// finally block unfreezes and releases the COM form on every path, including errors.
			currentForm.Freeze(true);
			IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
			(defectGroup as UIUDOBean).LoadFromForm(currentForm, true);
			// A false result cancels the add and shows the document's own ErrorDescription in the
			// translated message.
			if (!(defectGroup as UIUDOBean).LoadToFormBeforeAdd(currentForm))
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[1] { ((IUDOBean)defectGroup).ErrorDescription }));
			}
		}
		catch (Exception ex)
		{
			// Any exception also cancels the add, so an unexpected failure does not let the record
			// be saved.
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[1] { ex.Message }));
			ExceptionHandler.RegisterError(ex.Message, true, ex);
		}
		finally
		{
			currentForm.Freeze(false);
			Memory.ReleaseComObject(currentForm);
		}
	}

	public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
	{
	}

	public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
	{
		try
		{
			// These are fields rather than locals because OnFormDataUpdateAfter reuses this same
			// form and document. On success the form is not released here.
			tempForm = businessObjectInfo.CurrentForm;
			tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;
			(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
			if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ((IUDOBean)tempUdo).ErrorDescription }));
				// A cancelled update releases the form now. Otherwise, releasing it is left to
				// OnFormDataUpdateAfter.
				Memory.ReleaseComObject(tempForm);
			}
		}
		catch (Exception ex)
		{
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ex.Message }));
			ExceptionHandler.RegisterError(ex.Message, true, ex);
			Memory.ReleaseComObject(tempForm);
		}
	}

	public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
	{
		try
		{
			(tempUdo as UIUDOBean).LoadToForm(tempForm);
			tempForm.Freeze(false);
		}
		catch (Exception ex)
		{
			tempForm.Freeze(false);
			StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ex.Message });
			ExceptionHandler.RegisterError(ex.Message, true, ex);
		}
		finally
		{
			// This releases the form kept by OnFormDataUpdateBefore, whether or not reloading
			// succeeded.
			Memory.ReleaseComObject(tempForm);
		}
	}

	public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
	{
		Form currentForm = businessObjectInfo.CurrentForm;
		try
		{
			currentForm.Freeze(true);
			IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
			(defectGroup as UIUDOBean).LoadFromForm(currentForm, true);
			// When CanDelete returns false, the delete is cancelled with a fixed message rather
			// than the document's error description.
			if (!((IUDOBean)defectGroup).CanDelete())
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
			}
		}
		catch (Exception ex)
		{
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[1] { ex.Message }));
			ExceptionHandler.RegisterError(ex.Message, true, ex);
		}
		finally
		{
			currentForm.Freeze(false);
			Memory.ReleaseComObject(currentForm);
		}
	}

	public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
	{
		Form currentForm = businessObjectInfo.CurrentForm;
		try
		{
			currentForm.Freeze(true);
			IDefectGroup defectGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
			(defectGroup as UIUDOBean).LoadFromForm(currentForm, true);
			(defectGroup as UIUDOBean).LoadToFormAfterLoad(currentForm);
			// A form in view mode keeps that mode. Any other mode becomes OK mode after the load.
			if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
			{
				currentForm.Mode = BoFormMode.fm_OK_MODE;
			}
		}
		catch (Exception ex)
		{
			// A load error cannot cancel anything, so it is only shown on the status bar and
			// logged.
			StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[1] { ex.Message });
			ExceptionHandler.RegisterError(ex.Message, true, ex);
		}
		finally
		{
			currentForm.Freeze(false);
			Memory.ReleaseComObject(currentForm);
		}
	}

	public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
	{
		// This returns true only for the form type that matches the EnableEvent id. Events from
		// every other form are skipped.
		return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
	}
}
