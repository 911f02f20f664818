/*
 * Validates and refreshes calendar template records as their form is added, updated, deleted or
 * loaded, and only for forms whose type is "DORBEFEN_CalTemplate". Each before-event builds a
 * calendar template object from the factory, fills it from the form and asks it to validate. If
 * validation fails or an exception is thrown, it shows a status bar error and calls
 * SetBubbleEvent(false) to cancel the action. The update handlers share state:
 * OnFormDataUpdateBefore keeps the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them to reload the form, so it depends on the before-event having
 * run for the same update. The "Load" user data source is set to "0" before a load and to "3"
 * after an update.
 */
#region

using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using Enums=CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Test;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.Elements.ConsumedResources;
using CylaLia.ProcessForce.API.Elements.WorkingDays;
using CylaLia.ProcessForce.API.Items.BOM;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.Resources.Calendars;
using CylaLia.ProcessForce.UI.Documents;
using CylaLia.ProcessForce.UI.Documents.Calendars;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add and cancels it when the object built from the form fails
        /// LoadToFormBeforeAdd or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            try
            {
                var aForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the object reads and writes it. The
                    // finally block unfreezes it on every path, including after the explicit
                    // unfreeze on the failure branch.
                    aForm.Freeze(true);
                    var AddUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ttCalendarTemplate) as ICalendarTemplate;
                    (AddUdo as UIUDOBean).LoadFromForm(aForm);
                    // A false result means validation failed. The message comes from the object's
                    // ErrorDescription, and SetBubbleEvent(false) stops the add.
                    if (!(AddUdo as UIUDOBean).LoadToFormBeforeAdd(aForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", AddUdo.ErrorDescription);
                        aForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    // Exceptions are registered as well as shown, and they cancel the add just as
                    // a failed validation does.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    aForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// On success this handler leaves the form frozen. Only OnFormDataUpdateAfter releases it,
        /// after reloading the form from tempUdo.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ttCalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                // This check covers an exception thrown before any form was stored in tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the same form, then
        /// unfreezes that form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                try
                {
                    // Add throws if "Load" already exists. The empty catch ignores that, so the
                    // assignment further down works either way.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // This is where the freeze set during update-before is released after a
                    // successful update.
                    tempForm.Freeze(false);

                }
                catch (Exception e)
                {
                    // A reload failure still unfreezes the form and reports the error. It does not
                    // stop "Load" from being set below.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // "Load" is set to "3" only after LoadToForm has run, whether or not that call
                    // succeeded.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Cancels a delete when the object, loaded from the form, reports CanDelete as false or
        /// throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            try
            {
                var aForm = businessObjectInfo.CurrentForm;
                try
                {
                    aForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ttCalendarTemplate) as ICalendarTemplate;
                    (udo as UIUDOBean).LoadFromForm(aForm);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    aForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Resets "Load" to "0" before every record load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                var aForm = businessObjectInfo.CurrentForm;
                try
                {
                    aForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    // Item throws when the source is absent, so it is created here with size 5 and
                    // then set. The update path creates it with size 1.
                    aForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    aForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, it is read from the form into the object and written straight
        /// back, so the object can fill the form from that data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            try
            {
                var aForm = businessObjectInfo.CurrentForm;
                try
                {
                    aForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ttCalendarTemplate) as ICalendarTemplate;
                    (udo as UIUDOBean).LoadFromForm(aForm);
                    (udo as UIUDOBean).LoadToForm(aForm);
                    // A form in view mode stays in view mode. Any other mode becomes OK mode, so
                    // rewriting the form does not leave it marked as changed.
                    if (aForm.Mode != BoFormMode.fm_VIEW_MODE)
                        aForm.Mode = BoFormMode.fm_OK_MODE;
                    else
                        aForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are reported but nothing is cancelled, because this runs after
                    // the load has completed.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    aForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// The exact, case-sensitive comparison limits every handler above to the calendar template
        /// form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
