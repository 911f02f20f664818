/*
 * Handles SAP Business One data events for the calendar template form by checking adds, updates
 * and deletes against a ProcessForce calendar template document, and by writing the document back
 * to the form after loads and updates. Each handler freezes the form, creates a new document from
 * the factory, fills it from the form with LoadFromForm, and then either checks it or writes it
 * back with LoadToForm. Failures are shown on the status bar and registered with the exception
 * handler; in the Before events they also clear the bubble flag to block the action. An update
 * spans two calls: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so it depends on the Before call having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using NLog;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
	[EnableEvent("DORBEFEN_CalTemplate")]
	internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
	{
		public CalendarTemplateDataEventHandler() : base() {}
		
		/// <summary>
		/// Runs before a record is added. When LoadToFormBeforeAdd returns false, the document's
		/// ErrorDescription is shown and the add is cancelled; the finally block unfreezes the form
		/// on every path.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				
				try
				{
					form.Freeze(true);
					// The empty first argument and the calendar template object type select the
					// document. The result is cast to ICalendarTemplate for its error and delete
					// members, and to UIUDOBean for the form transfer methods.
					var pmUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptCalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

					(pmUdo as UIUDOBean).LoadFromForm(form);
					if (!(pmUdo as UIUDOBean).LoadToFormBeforeAdd(form))						
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", pmUdo.ErrorDescription);
						form.Freeze(false);
						SetBubbleEvent(false);
					}
				}
				catch (System.Exception ex)
				{

					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					SetBubbleEvent(false);
				}
				finally
				{
					form.Freeze(false);
				}

			}
			catch (System.Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Runs the same check as the add, but keeps the form and document in shared fields so that
		/// OnFormDataUpdateAfter can write the saved document back to the same form.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptCalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					// The form is unfrozen here because this method has no finally block; the catch
					// below unfreezes it when an exception is thrown.
					tempForm.Freeze(false);
					SetBubbleEvent(false);
				}
			}
			catch (System.Exception ex)
			{

				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				if (tempForm != null)
					tempForm.Freeze(false);
			}

		}
		/// <summary>
		/// After an update, writes tempUdo back to tempForm. The "Load" user data source is added
		/// with size 1, and any error from that Add is ignored. After the write-back its value is
		/// set to "3".
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
				}
				catch
				{
				}
				try
				{
					(tempUdo as UIUDOBean).LoadToForm(tempForm);
					tempForm.Freeze(false);
				}
				catch (System.Exception ex)
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				try
				{
					tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
				}
				catch (System.Exception)
				{


				}
			}
			catch (System.Exception ex)
			{

				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}

		}
		/// <summary>
		/// Blocks the delete when CanDelete returns false for the document loaded from the form,
		/// and shows that document's ErrorDescription.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			{
				try
				{
					var form = businessObjectInfo.CurrentForm;
					
					try
					{
						form.Freeze(true);
						var pmUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptCalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

						(pmUdo as UIUDOBean).LoadFromForm(form);
						if (!pmUdo.CanDelete())
						{                            
							StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", pmUdo.ErrorDescription);
							SetBubbleEvent(false);
						}
					}
					catch (System.Exception ex)
					{

						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
						SetBubbleEvent(false);
					}
					finally
					{
						form.Freeze(false);
					}

				}
				catch (System.Exception)
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Sets the "Load" user data source to "0" before each load. When Item throws, the source
		/// is added with size 5 and then set.
		/// </summary>
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.DataSources.UserDataSources.Item("Load").Value = "0";
				}
				catch (System.Exception)
				{
					form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "0";
				}

			}
			catch (System.Exception)
			{
				
				throw;
			}
		}
		/// <summary>
		/// Loading is not blocked here. Errors are reported but not rethrown, and the form is
		/// always unfrozen in finally.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				
				try
				{
					form.Freeze(true);
					var pmUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptCalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
					(pmUdo as UIUDOBean).LoadFromForm(form);
					(pmUdo as UIUDOBean).LoadToForm(form);
					// A form in view mode stays in view mode; any other mode becomes OK mode, so
					// the newly loaded record shows as unchanged.
					if (form.Mode != BoFormMode.fm_VIEW_MODE)
						form.Mode = BoFormMode.fm_OK_MODE;
					else
						form.Mode = BoFormMode.fm_VIEW_MODE;
				}
				catch (System.Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
				}

			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			 
			try
			{
				// Only forms of type DORBEFEN_CalTemplate are handled; data events from all other
				// forms are ignored.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
				 
			}
			catch (System.Exception)
			{
				
				 throw;
			}
		}
	}
}
