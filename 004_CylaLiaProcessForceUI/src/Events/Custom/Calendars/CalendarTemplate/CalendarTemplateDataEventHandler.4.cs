/*
 * Checks and refreshes a calendar template form around SAP Business One UI data events. The add,
 * update and delete before-handlers freeze the form and fill a calendar template document from it
 * via UdoFactoryClass. They cancel the event with SetBubbleEvent(false) when the document's check
 * fails or an exception is caught, and show the error on the status bar. Update spans two calls:
 * OnFormDataUpdateBefore keeps the form and document in the tempForm and tempUdo fields and leaves
 * the form frozen on success, and OnFormDataUpdateAfter reuses them and unfreezes the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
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
        /// LoadToFormBeforeAdd runs the document's before-add check, and a false result shows the
        /// document's ErrorDescription and vetoes the add. The finally block unfreezes the form on
        /// every path past the freeze, so the Freeze(false) inside the failure branch only repeats
        /// it.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            ICalendarTemplate udo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A new document is built on each call, so nothing from an earlier event feeds
                // into this check.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ECalendarTemplate) as ICalendarTemplate;
                ((UIUDOBean)udo).LoadFromForm(tempForm);

                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// There is no finally block here, unlike the add and delete handlers. On success the form
        /// stays frozen, and tempForm and tempUdo stay set for OnFormDataUpdateAfter, which writes
        /// the document back and unfreezes the form.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ECalendarTemplate) as ICalendarTemplate;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // tempForm can still be null here if reading CurrentForm threw before any form had
                // been stored in the field.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch ignores a failed add, as when OnFormDataLoadBefore has already
                // created "Load", so the value can still be set below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            // This writes the document kept by OnFormDataUpdateBefore back onto the form. A
            // failure is reported but does not veto anything, since the update has already
            // happened by this point.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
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
                // After an update "Load" holds "3", whereas OnFormDataLoadBefore resets it to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        /// <summary>
        /// Only the CanDelete result decides the veto. The document is read from the form, but
        /// nothing is written back to it.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            ICalendarTemplate udo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ECalendarTemplate) as ICalendarTemplate;
                ((UIUDOBean)udo).LoadFromForm(tempForm);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet, so the catch creates it with length
                // 5 and then sets "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A fresh document is read from the loaded form and written straight back through
                // LoadToForm. Errors are reported but cancel nothing.
                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ECalendarTemplate) as ICalendarTemplate;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                // Any mode other than view mode becomes OK mode, which marks the just-loaded data
                // as unchanged. View mode is kept as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                else
                    tempForm.Mode = BoFormMode.fm_VIEW_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only when the event's FormTypeEx equals the same literal that the class
        /// passes to EnableEvent.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool isCalendarTemplate;
            isCalendarTemplate = businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            return isCalendarTemplate;
        }
    }
}
