/*
 * Validates and refreshes the complaint group form around its add, update, delete and load data
 * events, for forms whose type is "DORBEFEN_ComplaintGrp". Each handler builds a complaint group
 * object through the factory and fills it from the form. Before add, update or delete, a failed
 * check or an exception cancels the action with a translated message. After load and after update,
 * the object's data is written back to the form. The update pair shares tempForm and tempUdo: the
 * before-handler sets them and the after-handler reuses and releases them.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using boFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
	/// <summary>
	/// Same form type string that HandleEvent compares against.
	/// </summary>
	[EnableEvent("DORBEFEN_ComplaintGrp")]
	internal class ComplaintGroupDataEventHandler : ApplicationDataEvent
	{
		public ComplaintGroupDataEventHandler() : base()
		{
		}
		[Log]
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// Freezing stops redraws while the form is read and written; the finally block
				// unfreezes and releases the form even when an exception is thrown.
				form.Freeze(true);
				IComplaintGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OComplaintGrp);
				(udo as UIUDOBean).LoadFromForm(form, true);
				// A false result rejects the add. The object's ErrorDescription becomes part of
				// the message, and SetBubbleEvent(false) stops the add.
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				// Unexpected exceptions also cancel the add, not only failed checks.
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}

		[Log]
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// Runs once the add has completed, setting these three items back to enabled.
				form.Items.Item("CustCbx").Enabled = true;
				form.Items.Item("SuppCbx").Enabled = true;
				form.Items.Item("IntCbx").Enabled = true;
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}
		[Log]
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Kept in fields so OnFormDataUpdateAfter can write this same object back. On
				// success the form is not released here.
				tempForm = businessObjectInfo.CurrentForm;
				this.tempUdo = (IComplaintGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OComplaintGrp);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
					// The update is cancelled, so the form reference is released at once.
					Memory.ReleaseComObject(tempForm);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				Memory.ReleaseComObject(tempForm);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}
		[Log]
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
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Releases the form reference that was kept from the before-handler.
				Memory.ReleaseComObject(tempForm);
			}
		}
		[Log]
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IComplaintGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OComplaintGrp);
				(udo as UIUDOBean).LoadFromForm(form, true);
				// The object alone decides whether deletion is allowed. A refusal cancels the
				// delete with a message that gives no details.
				if (!udo.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}
		[Log]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IComplaintGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OComplaintGrp);
				(udo as UIUDOBean).LoadFromForm(form, true);
				(udo as UIUDOBean).LoadToFormAfterLoad(form);
				// Outside view mode, the form is set to OK mode so that freshly loaded data does
				// not count as unsaved changes.
				if (form.Mode != boFormMode.fm_VIEW_MODE)
				{
					form.Mode = boFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				// This runs after the load, so errors are only shown in the status bar and nothing
				// is cancelled.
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
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Exact, case-sensitive match. Any other form type is not handled here.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
		}
	}
}
