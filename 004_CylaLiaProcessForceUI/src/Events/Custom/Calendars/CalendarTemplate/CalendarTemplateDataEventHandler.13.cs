/*
 * Handles the data events of the calendar template form and routes each add, update, delete and
 * load through a calendar template document object. Each handler gets that object from
 * UdoFactoryClass, fills it from the form with LoadFromForm, and then validates it, checks it or
 * writes it back to the form. Update work is split across two events: the before-update handler
 * keeps the form and document in the tempForm and tempUdo fields, and the after-update handler
 * reuses them. A "Load" user data source on the form is set to "0" before each load and to "3"
 * after an update. The form is frozen while it is processed.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    /// <summary>
    /// The attribute and HandleEvent both tie this handler to the "DORBEFEN_CalTemplate" form type,
    /// so the two strings must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        { }

        /// <summary>
        /// Checks a new template before it is added. If the check returns false or anything throws,
        /// the handler shows an error and calls SetBubbleEvent(false) so the add does not go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var oUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_uo_CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (oUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // LoadToFormBeforeAdd returns false when the document rejects the form data. Its
                // ErrorDescription supplies the text for the status bar message.
                if (!(oUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { oUdo.ErrorDescription });
                    oForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// On success, this handler leaves the form frozen and keeps tempForm and tempUdo set.
        /// OnFormDataUpdateAfter depends on both, so this handler must run first for the same form.
        /// Only the failure and exception paths unfreeze the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_uo_CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ProcessForceForm_UpdateError",
                        new object[] { tempUdo.ErrorDescription }
                    );
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            { }
            // Writes the kept document back to the form and then unfreezes it. This ends the
            // freeze that OnFormDataUpdateBefore started, even when LoadToForm throws.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            try
            {
                // Marks the form with "3" after an update. Any failure here is silently ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            { }
        }

        /// <summary>
        /// Builds the document from the form and asks CanDelete. A false result or an exception
        /// shows the delete error and stops the event, and the form is always unfrozen in finally.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var oUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_uo_CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (oUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                if (!oUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { oUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before every load. If the item lookup throws because the source is
        /// missing, the catch creates it with size 5 and then sets it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a load, the handler rebuilds the document from the form and writes it back with
        /// LoadToForm. Errors are reported, but the event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var oUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.dorbefen_uo_CalendarTemplate) as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (oUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (oUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                // A form in view mode stays in view mode. Any other mode, such as add or update
                // after LoadToForm changed fields, is forced to OK mode, so the freshly loaded
                // record does not show as modified.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                else
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only when the form's FormTypeEx is exactly "DORBEFEN_CalTemplate".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
