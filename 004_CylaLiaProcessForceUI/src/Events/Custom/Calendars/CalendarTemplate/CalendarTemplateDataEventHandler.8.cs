/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_CalTemplate". Before add, update and
 * delete it makes a calendar template object through UdoFactoryClass, fills it from the form and
 * runs a check, cancelling the event with SetBubbleEvent(false) when the check fails. After a load
 * it refills the form from the object. OnFormDataUpdateBefore keeps the form and object in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the two must run in that order.
 * Errors go to the status bar and to ExceptionHandler.RegisterError.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
     : base()
        {
        }

        /// <summary>
        /// Freezes the form while a new object is read from it. If LoadToFormBeforeAdd returns
        /// false, the error description is shown and the add is cancelled. The finally block
        /// unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				ICalendarTemplate Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as ICalendarTemplate;
				(Udo as UIUDOBean).LoadFromForm(form);
				if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
					form.Freeze(false);
					base.SetBubbleEvent(false);
				}
			}
			catch (Exception _ex_)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", _ex_.Message);
				ExceptionHandler.RegisterError(_ex_.Message, true, _ex_);
				base.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
				// These values are kept in fields rather than locals because OnFormDataUpdateAfter
				// reads them after the update is written.
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as ICalendarTemplate;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					tempForm.Freeze(false);
					base.SetBubbleEvent(false);
				}
			}
			catch (Exception _ex_)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", _ex_.Message);
				ExceptionHandler.RegisterError(_ex_.Message, true, _ex_);
				base.SetBubbleEvent(false);
				// There is no finally block here, so on success the form stays frozen until
				// OnFormDataUpdateAfter calls Freeze(false).
				if (tempForm != null)
					tempForm.Freeze(false);
			}
		}

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
				// Any failure of this Add is ignored, so the reload below still runs.
				tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch { }
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// Unfreezes the form that OnFormDataUpdateBefore froze.
				tempForm.Freeze(false);
			}
			catch (Exception _ex_)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", _ex_.Message);
				ExceptionHandler.RegisterError(_ex_.Message, true, _ex_);
			}
			try
			{
				// Sets the "Load" value to "3" once the reload has been tried. A failure here is
				// ignored.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
			}
			catch { }
		}

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				ICalendarTemplate Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as ICalendarTemplate;
				(Udo as UIUDOBean).LoadFromForm(form);
				// The delete check uses CanDelete instead of a LoadToForm method, so the form is
				// not written back before a delete.
				if (!Udo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
					base.SetBubbleEvent(false);
				}
			}
			catch (Exception _ex_)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", _ex_.Message);
				ExceptionHandler.RegisterError(_ex_.Message, true, _ex_);
				base.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				// If reading the "Load" item fails, the catch adds the data source and then sets
				// it to "0".
				form.DataSources.UserDataSources.Item("Load").Value = "0";
			}
			catch
			{
				form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
				form.DataSources.UserDataSources.Item("Load").Value = "0";
			}
		}

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				ICalendarTemplate Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as ICalendarTemplate;
				(Udo as UIUDOBean).LoadFromForm(form);
				(Udo as UIUDOBean).LoadToForm(form);//To show additional data diffrent than Code and Name
				// After the reload, any mode other than view mode becomes OK mode, and view mode
				// is kept as it was.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
					form.Mode = BoFormMode.fm_OK_MODE;
				else
					form.Mode = BoFormMode.fm_VIEW_MODE;
			}
			catch (Exception _ex_)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", _ex_.Message);
				ExceptionHandler.RegisterError(_ex_.Message, true, _ex_);
			}
			finally
			{
				form.Freeze(false);
			}
		}

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
			// Returns true only for this form type, so events from other forms are not handled
			// here.
			bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";

			return result;
		}
    }
}
