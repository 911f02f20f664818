/*
 * Runs calendar-template checks and form refreshes around the data events of
 * "DORBEFEN_CalTemplate" forms, each time building an ICalendarTemplate through UdoFactoryClass
 * and filling it with LoadFromForm. Before an add, update or delete, a false check result or an
 * exception shows a status-bar error and calls SetBubbleEvent(false). After a load or an update,
 * the template writes itself back with LoadToForm. The update path shares tempForm and tempUdo
 * between its two events, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run
 * first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form prodRouteForm = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form on every path, so the early Freeze(false)
                // in the failure branch only releases it sooner.
                prodRouteForm.Freeze(true);
                ICalendarTemplate calendarTemplate = UdoFactoryClass.CreateDocument<ICalendarTemplate>();
                calendarTemplate.LoadFromForm(prodRouteForm);

                // A false result means the template failed its pre-add step; its ErrorDescription
                // is shown before the add is blocked.
                if (!calendarTemplate.LoadToFormBeforeAdd(prodRouteForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", calendarTemplate.ErrorDescription);
                    prodRouteForm.Freeze(false);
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
                prodRouteForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this same
                // form and template to refresh the form.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the freeze is left on here and is released in OnFormDataUpdateAfter,
                // so the form stays frozen between the two events.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument<ICalendarTemplate>();
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Null-conditional because tempForm is still null if no earlier update assigned it
                // and the exception came before the assignment.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" user data source if missing; a failed Add, such as for an
                // existing name, is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }

            try
            {
                // Writes the template captured before the update back into the form, then releases
                // the freeze from OnFormDataUpdateBefore.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Set only after LoadToForm has run, so during the refresh "Load" keeps its
                // earlier value; failures are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form prodRouteForm = businessObjectInfo.CurrentForm;
            try
            {
                prodRouteForm.Freeze(true);
                ICalendarTemplate calendarTemplate = UdoFactoryClass.CreateDocument<ICalendarTemplate>() as ICalendarTemplate;
                calendarTemplate.LoadFromForm(prodRouteForm);
                // No refresh follows a delete, so the finally block alone unfreezes the form.
                if (!calendarTemplate.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", calendarTemplate.ErrorDescription);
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
                prodRouteForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form prodRouteForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" is missing; the catch then creates it with length 5 and
                // sets the same "0".
                prodRouteForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                prodRouteForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                prodRouteForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form prodRouteForm = businessObjectInfo.CurrentForm;
            try
            {
                prodRouteForm.Freeze(true);
                ICalendarTemplate calendarT = UdoFactoryClass.CreateDocument<ICalendarTemplate>() as ICalendarTemplate;
                // Round-trips the loaded record: values read from the form are pushed back through
                // LoadToForm.
                calendarT.LoadFromForm(prodRouteForm);
                calendarT.LoadToForm(prodRouteForm);
                // Any mode other than view becomes OK mode after the round-trip; view mode is
                // assigned back unchanged.
                if (prodRouteForm.Mode != BoFormMode.fm_VIEW_MODE)
                    prodRouteForm.Mode = BoFormMode.fm_OK_MODE;
                else
                    prodRouteForm.Mode = BoFormMode.fm_VIEW_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                prodRouteForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type string as the EnableEvent attribute; any other form type
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
