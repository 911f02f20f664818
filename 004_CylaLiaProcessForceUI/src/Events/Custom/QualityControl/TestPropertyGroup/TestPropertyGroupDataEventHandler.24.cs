/*
 * Handles the data events of the form type "DORBEFEN_TestPrpGrp". Each handler asks the factory
 * for a test property group document and fills it from the form. It then either validates the
 * form, refilling it where a call does so, or checks whether the record can be deleted. The
 * before-add, before-update and before-delete handlers cancel the operation through
 * SetBubbleEvent(false, message) when a check fails or throws. Update-before stores the document
 * and form in fields that update-after reads, so the two must run in that order.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UDF;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Documents.WorkCentersGroup;
using CylaLia.ProcessForce.UI.Helpers;

using SAPbouiCOM;

using System;
using CylaLia.Core.UI.Attributes;

namespace  CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
	/// <summary>
	/// The attribute uses the same form type id that HandleEvent compares against.
	/// </summary>
	[EnableEvent("DORBEFEN_TestPrpGrp")]
	class TestPropertyGroupDataEventHandler : ApplicationDataEvent
	{
		public TestPropertyGroupDataEventHandler()
		{
		}

		/// <summary>
		/// A false result from LoadToFormBeforeAdd or any exception cancels the add, with the
		/// document's error description or the exception message in the translated text.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// The finally block unfreezes the form, so it is never left frozen when loading or
				// validation throws.
				form.Freeze(true);

				ITestPropertyGroup iObjectDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
				
				(iObjectDocument as UIUDOBean).LoadFromForm(form, true);

				if (!(iObjectDocument as UIUDOBean).LoadToFormBeforeAdd(form))
				{	
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", iObjectDocument.ErrorDescription));
				}
			}
			catch (Exception e)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
			finally
			{
				form.Freeze(false);
				// The COM reference is released only after Freeze(false), which still needs the
				// form.
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		/// <summary>
		/// These fields hold the document and form from OnFormDataUpdateBefore until
		/// OnFormDataUpdateAfter reads them; the next update replaces them.
		/// </summary>
		ITestPropertyGroup tempUdo;
		Form tempForm;

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;

				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
				
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
				}
			}
			catch (Exception e)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
				ExceptionHandler.RegisterError(e.Message, true, e);

			}
		}

		/// <summary>
		/// Reads the document and form stored by OnFormDataUpdateBefore, so that handler must have
		/// run first for this update; errors here only reach the status bar.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
			}
			catch (Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);

			}
		}
		
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);

				ITestPropertyGroup iObjectDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
				(iObjectDocument as UIUDOBean).LoadFromForm(form, true);
				
				// A refused delete is cancelled with a fixed message that carries no error detail.
				if (!iObjectDocument.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception e)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);

				ITestPropertyGroup iObjectDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
				
				(iObjectDocument as UIUDOBean).LoadFromForm(form, true);
				
				(iObjectDocument as UIUDOBean).LoadToFormAfterLoad(form);
				// After a load, edit modes are set to OK mode, while view mode is kept.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		/// <summary>
		/// Only events from the form type "DORBEFEN_TestPrpGrp" return true and reach the handlers
		/// above.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
		}
    }
}
