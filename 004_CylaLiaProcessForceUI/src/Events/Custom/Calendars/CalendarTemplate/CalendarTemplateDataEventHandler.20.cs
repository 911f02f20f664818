/*
 * Checks and refreshes the calendar template form around SAP Business One form data events (add,
 * update, delete and load). Each handler gets a calendar template object from the factory, fills
 * it from the form with LoadFromForm, and lets it check or rewrite the form. A failed check or an
 * exception shows a status-bar error and calls SetBubbleEvent(false) to stop the event. Update is
 * split across two calls: OnFormDataUpdateBefore stores the form and object in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so the after handler depends on the before
 * handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Rejects the add when LoadToFormBeforeAdd returns false, showing the object's
        /// ErrorDescription. The finally block unfreezes the form on every path, including the
        /// early returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // A new local object is built from the form's current values on each add, so
                // nothing is kept between events.
                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoCalendarTemplateName) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    form.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add and delete, this keeps the form and object in tempForm and tempUdo rather
        /// than in locals, because OnFormDataUpdateAfter writes that same object back to the form.
        /// On success the form stays frozen here and is released in the after handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoCalendarTemplateName) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception also releases the freeze, so the form does not stay frozen after a
                // failed update.
                tempForm?.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If adding the "Load" user data source fails, for example because
                // OnFormDataLoadBefore already created it, the empty catch lets the method carry
                // on.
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
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "Load" to 3 after an update, while the load path sets it to 0. Any failure
                // here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoCalendarTemplateName) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // CanDelete alone decides whether the delete goes ahead. When it returns false,
                // its ErrorDescription is shown and the event is cancelled.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            #region USER DATA SOURCE
            // Resets "Load" to 0 before every load. The first time, Item throws because the data
            // source does not exist yet, so the catch adds it with size 5 and then sets the value.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            #endregion
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Passes the loaded form through a fresh object, first with LoadFromForm and then
                // with LoadToForm, while the form is frozen.
                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoCalendarTemplateName) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);


                // Any mode other than view becomes OK mode, so a freshly loaded record is not
                // shown as changed. View mode is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                else
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares against the same form type named in the EnableEvent attribute, so any other
            // form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
