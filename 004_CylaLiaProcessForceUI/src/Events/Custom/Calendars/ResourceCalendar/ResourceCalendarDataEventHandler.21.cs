/*
 * Reacts to data events on the resource calendar form. Before an add, update or delete, it builds
 * a resource calendar document from the form and lets the document check or adjust it; if that
 * fails, it shows a status-bar error and cancels the action. Updates span two events that share
 * the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. After a successful update, the user may open the scheduling form filtered
 * to the calendar's resource. HandleEvent accepts only forms of type DORBEFEN_RscCalendar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using System;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
	/// <summary>
	/// Class ResourceCalendarDataEventHandler.
	/// </summary>
	/// <seealso cref="CylaLia.Core.UI.Events.ApplicationDataEvent" />
	[EnableEvent("DORBEFEN_RscCalendar")]
	internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// Reads the form into a fresh document, then lets LoadToFormBeforeAdd validate or adjust
		/// the form. If it returns false, the error is shown and bubbling is switched off, which
		/// stops the add.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					// If the factory result is not an IResourceCalendar, the as cast yields null
					// and the next call throws into the catch below, which cancels the add.
					var udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_RESCAL) as IResourceCalendar;
					(udo as UIUDOBean).LoadFromForm(form, true);
					if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
						form.Freeze(false);
						this.SetBubbleEvent(false);
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
					Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
					// Any exception while preparing the add also cancels it, after the error is
					// shown and registered.
					this.SetBubbleEvent(false);
				}
				finally
				{
					// Unfreezes the form on every path, even after the failure branch has already
					// unfrozen it.
					form.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					// Any error from this lookup is swallowed, so it cannot affect the completed
					// add.
					form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
				}
				catch
				{
				}

			}
			catch (Exception)
			{

				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					// Stored in fields because OnFormDataUpdateAfter writes this same document
					// back to this same form.
					tempForm = businessObjectInfo.CurrentForm;
					// With no finally here, a successful path leaves the form frozen until
					// OnFormDataUpdateAfter unfreezes it.
					tempForm.Freeze(true);

					tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_RESCAL) as IResourceCalendar;
					(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
					if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
						tempForm.Freeze(false);
						this.SetBubbleEvent(false);
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
					Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
					this.SetBubbleEvent(false);
					// Only the failure path unfreezes here; the null check covers a failure that
					// happens before tempForm is assigned.
					if (tempForm != null)
						tempForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(tempUdo as UIUDOBean).LoadToForm(tempForm);
					// Ends the freeze started in OnFormDataUpdateBefore; the catch below also
					// unfreezes it.
					tempForm.Freeze(false);
				}
				catch (Exception ex)
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
					Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
				}

				// The SAP UI MessageBox returns the 1-based index of the clicked button, so 1
				// means Yes. The question is asked only when the update succeeded.
				if (businessObjectInfo.ActionSuccess
						&& ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
				{
					// Sets both the from and to resource filters to the same code, so the range
					// covers just this calendar's resource.
					var mcoFilteredSched = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
					mcoFilteredSched.Item("resource_f").Value = tempUdo.U_ResourceCode;
					mcoFilteredSched.Item("resource_t").Value = tempUdo.U_ResourceCode;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					var udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_RESCAL) as IResourceCalendar;
					(udo as UIUDOBean).LoadFromForm(form);
					// CanDelete alone decides; when it is false, turning off bubbling blocks the
					// delete.
					if (!udo.CanDelete())
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
						this.SetBubbleEvent(false);
					}
					else
					{
						try
						{
							// Cleared only when the delete may go ahead; errors are ignored, as
							// after an add.
							form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
						}
						catch
						{
						}
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
					Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
					this.SetBubbleEvent(false);
				}
				finally
				{
					form.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{

			}
			catch (Exception)
			{

				throw;
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					var udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_RESCAL) as IResourceCalendar;
					(udo as UIUDOBean).LoadFromForm(form);
					(udo as UIUDOBean).LoadToFormAfterLoad(form);
					// OK mode marks the freshly loaded data as unchanged; a form in view mode
					// keeps that mode.
					if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					// Load errors are shown and registered, but the event still bubbles.
					Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);

				}
				finally
				{
					form.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Matches the form type named in the EnableEvent attribute.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
