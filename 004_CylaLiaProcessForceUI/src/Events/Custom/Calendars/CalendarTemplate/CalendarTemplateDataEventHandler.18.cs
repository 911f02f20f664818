/*
 * Checks add, update and delete on the calendar template form by building a template object from
 * the form's fields. When a check fails or a step throws, the SAP Business One data event is
 * cancelled. Each handler freezes the form while it works, and shows and registers any error. The
 * update pair shares the tempForm and tempUdo fields. OnFormDataUpdateBefore fills them and leaves
 * the form frozen on success, and OnFormDataUpdateAfter writes the object back and unfreezes the
 * form, so they must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.Calendar;



namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
	[EnableEvent("DORBEFEN_CalTemplate")]
	internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
	{

        public CalendarTemplateDataEventHandler()
        { }

		/// <summary>
		/// Runs before the add is saved. SetBubbleEvent(false) cancels the add when
		/// LoadToFormBeforeAdd returns false or any step throws, so nothing is saved.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				// The object starts empty and is filled from the form, so the check sees the
				// values on screen rather than stored data.
				ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emOperationTemplate) as ICalendarTemplate;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
					tempForm.Freeze(false);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		/// <summary>
		/// Unlike the add and delete handlers, this one keeps the form and object in fields rather
		/// than locals. It also has no finally block, so on success the form stays frozen until
		/// OnFormDataUpdateAfter unfreezes it.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emOperationTemplate) as ICalendarTemplate;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					tempForm.Freeze(false);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Add throws if "Load" already exists. The empty catch lets that case go on to the
			// value assignment further down.
			try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
			catch { }
			// Reuses the object built in OnFormDataUpdateBefore, so the form gets back the values
			// that were checked there.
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
			try { tempForm.DataSources.UserDataSources.Item("Load").Value = "3"; }
			catch { }
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emOperationTemplate) as ICalendarTemplate;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				// Only CanDelete decides whether the delete goes ahead. When it returns false, the
				// object's error text is shown and the delete is cancelled.
				if (!tempUdo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form f = businessObjectInfo.CurrentForm;
			// Item throws when the source does not exist yet, for example on the first load of the
			// form. The catch then creates it with length 5 and sets the same value.
			try { f.DataSources.UserDataSources.Item("Load").Value = "0"; }
			catch
			{
				f.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
				f.DataSources.UserDataSources.Item("Load").Value = "0";
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form f = businessObjectInfo.CurrentForm;
			try
			{
				f.Freeze(true);
				// Passes the loaded values through a fresh template object and back onto the form
				// before the mode is set.
				ICalendarTemplate tempTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emOperationTemplate) as ICalendarTemplate;
				(tempTemplate as UIUDOBean).LoadFromForm(f);
				(tempTemplate as UIUDOBean).LoadToForm(f);
				// Any mode other than view mode becomes OK mode, and view mode is kept as it is.
				if (f.Mode != BoFormMode.fm_VIEW_MODE)
					f.Mode = BoFormMode.fm_OK_MODE;
				else
					f.Mode = BoFormMode.fm_VIEW_MODE;

			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				f.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Every handler above acts only on forms of type DORBEFEN_CalTemplate.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
		}
	}
}
