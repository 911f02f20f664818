/*
 * Validates and reloads calendar template records on the form whose type is "DORBEFEN_CalTemplate"
 * when they are added, updated, deleted or loaded. Each handler asks UdoFactoryClass for a
 * calendar template document and fills it from the form with LoadFromForm. On failure it writes
 * back LoadToForm results or cancels the event with SetBubbleEvent(false) and a status bar error.
 * Update is split across two events that share tempForm and tempUdo, so OnFormDataUpdateBefore
 * must run before OnFormDataUpdateAfter. A "Load" user data source on the form is set to "0"
 * before a load and to "3" after an update reload.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using PF = CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using log = PostSharp.Patterns.Diagnostics.LoggingServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Constructors and public methods

        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form, copies its values into a new document and lets LoadToFormBeforeAdd
        /// decide whether the add may go on; the finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                PF.ICalendarTemplate document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as PF.ICalendarTemplate);

                ((UIUDOBean)document).LoadFromForm(form);

                // A false result means the document rejected the data, so its ErrorDescription is
                // shown and the add is cancelled rather than saved.
                if (((UIUDOBean)document).LoadToFormBeforeAdd(form) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)document).ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception also cancels the add, so a record is not saved after a validation
                // that did not finish.
                SetBubbleEvent(false);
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
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter reloads this same document into this same form.
                tempForm = businessObjectInfo.CurrentForm;

                // There is no finally here, so on success the form stays frozen until
                // OnFormDataUpdateAfter unfreezes it after the reload.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as PF.ICalendarTemplate;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    tempForm.Freeze(false);
                    // The update is cancelled, and because the freeze is released just before, the
                    // form is not left frozen when the after-update event does not follow.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // Guards the unfreeze, since the exception may be thrown while tempForm is still
                // unset.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure the "Load" source exists; an error from Add, such as the source
                // already being there, is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }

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
                // Marks the form with "3" once the post-update reload has run;
                // OnFormDataLoadBefore resets it to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                PF.ICalendarTemplate document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as PF.ICalendarTemplate);

                ((UIUDOBean)document).LoadFromForm(form);

                // CanDelete checks the document loaded from the form; false cancels the delete and
                // shows the document's ErrorDescription.
                if (((IUDOBean)document).CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)document).ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Item fails when the source does not exist yet, so the catch adds it with size 5
                // and then sets the same "0".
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                PF.ICalendarTemplate document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otCalendarTemplate) as PF.ICalendarTemplate);

                ((UIUDOBean)document).LoadFromForm(form);
                ((UIUDOBean)document).LoadToForm(form);

                // LoadToForm writes values into the form, so a form not in view mode is put back
                // into OK mode, meaning no unsaved changes. View mode is kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this exact type are handled, the same type named in the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate");
        }

        #endregion Constructors and public methods
    }
}
