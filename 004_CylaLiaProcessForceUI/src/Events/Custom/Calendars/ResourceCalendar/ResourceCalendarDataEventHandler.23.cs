/*
 * Handles the data events of forms of type DORBEFEN_RscCalendar for the resource calendar
 * document. Before add, update and delete, it builds a fresh resource calendar document from the
 * form and checks it. If the check fails or throws, it shows a status bar error and cancels the
 * event. An update is split across two calls: the before handler stores the form and document in
 * tempForm and tempUdo, and the after handler reuses them, so it depends on the before handler of
 * the same update having run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
	[EnableEvent("DORBEFEN_RscCalendar")]
	internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
	{
		public ResourceCalendarDataEventHandler()
		{
		}

		/// <summary>
		/// The document is filled from the form with the second argument true. LoadToFormBeforeAdd
		/// must then return true, or the add is stopped through SetBubbleEvent(false).
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// The finally block unfreezes the form on every path, including the early returns.
				form.Freeze(true);
				IResourceCalendar udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
				(udo as UIUDOBean).LoadFromForm(form, true);
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
					form.Freeze(false);
					SetBubbleEvent(false);
					return;
				}
			}
			catch (System.Exception ex)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				return;
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// After an add, the resource name user data source is cleared, and any exception
				// here is ignored.
				form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
			}
			catch { }
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are fields rather than locals, so that OnFormDataUpdateAfter can reach the
				// same form and document.
				tempForm = businessObjectInfo.CurrentForm;
				// There is no finally block here: on success the form stays frozen until
				// OnFormDataUpdateAfter unfreezes it.
				tempForm.Freeze(true);
				tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
					tempForm.Freeze(false);
					SetBubbleEvent(false);
					return;
				}
			}
			catch (System.Exception ex)
			{
				if (tempForm != null)
				{
					tempForm.Freeze(false);
				}
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				return;
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (System.Exception ex)
			{
				tempForm.Freeze(false);
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			// The user is asked only when the update succeeded. Answer 1 (the Yes button) opens
			// DORBEFEN_MORSched with resource_f and resource_t both set to the same resource code,
			// which limits that form to this one resource.
			if (businessObjectInfo.ActionSuccess)
			{
				if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
				{
					var dses = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
					dses.Item("resource_f").Value = tempUdo.U_ResourceCode;
					dses.Item("resource_t").Value = tempUdo.U_ResourceCode;
				}
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// Unlike add and update, the document is loaded here without the second argument,
				// and CanDelete decides whether the delete may go on.
				IResourceCalendar udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
				(udo as UIUDOBean).LoadFromForm(form);
				if (!udo.CanDelete())
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
					SetBubbleEvent(false);
					return;
				}
				else
				{
					try
					{
						// The resource name is cleared only when the delete is allowed, and errors
						// in clearing it are ignored.
						form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
					}
					catch { }
				}
			}
			catch (System.Exception ex)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				return;
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IResourceCalendar udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar);
				(udo as UIUDOBean).LoadFromForm(form);
				(udo as UIUDOBean).LoadToFormAfterLoad(form);
				// A form in view mode is left as it is; any other mode is set to OK mode after the
				// document is written back.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}
			}
			catch (System.Exception ex)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				return;
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// This handler reacts only to the form type named in the EnableEvent attribute.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
		}
	}
}
