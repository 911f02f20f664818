/*
 * Validates Test Protocol Group records and syncs them with the form during add, update, delete
 * and load data events on form type "DORBEFEN_TestPrclGrp". Each handler gets a new
 * TestProtocolGroup document from the factory, fills it from the current form, then lets it
 * validate or write back to the form. A failed check or an exception cancels the action through
 * SetBubbleEvent(false, message), and exceptions are also registered. An update spans two calls
 * that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same form.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Audit.Operation;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
	[EnableEvent("DORBEFEN_TestPrclGrp")]
	partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
	{
		#region Form Data Events
		/// <summary>
		/// Cancels the add, showing the document's ErrorDescription, when LoadToFormBeforeAdd
		/// returns false. The form stays frozen while the document reads from and writes to it.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				ITestProtocolGroup group = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
				(group as UIUDOBean).LoadFromForm(form, true);
				if (!(group as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", group.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showWarning: true, exception: ex);
			}
			finally
			{
				// Runs in the finally block, so the form is unfrozen after success, a failed check
				// or an exception.
				form.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		/// <summary>
		/// Keeps the form and document in fields rather than locals because OnFormDataUpdateAfter
		/// writes this same document back to the form after the save.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showWarning: true, exception: ex);
			}
		}

		/// <summary>
		/// Uses the tempUdo and tempForm set by the preceding update-before call. Errors here go to
		/// the status bar and do not call SetBubbleEvent. The form is unfrozen on both the success
		/// path and the error path.
		/// </summary>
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
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showWarning: true, exception: ex);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				ITestProtocolGroup group = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
				(group as UIUDOBean).LoadFromForm(form, true);
				// A false CanDelete cancels the delete with a fixed translated message that
				// carries no error text from the document.
				if (!group.CanDelete())
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showWarning: true, exception: ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				ITestProtocolGroup group = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
				(group as UIUDOBean).LoadFromForm(form, true);
				(group as UIUDOBean).LoadToFormAfterLoad(form);
				// After loading, any form not in view mode is switched to OK mode, the SAP
				// Business One state with no pending edits.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showWarning: true, exception: ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion Form Data Events

		#region Menu Events

		/// <summary>
		/// Limits every handler in this class to forms whose FormTypeEx matches the id in the
		/// EnableEvent attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
		}

		#endregion Menu Events
	}
}
