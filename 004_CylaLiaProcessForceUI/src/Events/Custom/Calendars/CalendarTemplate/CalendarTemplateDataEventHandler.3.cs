/*
 * Runs the data events of forms of type "DORBEFEN_CalTemplate" around a calendar template object
 * that is built fresh from the form's fields on each event. Before add, update and delete, that
 * object validates the form and can veto the action by cancelling the event; after load and
 * update, it writes its state back into the form. The update pair shares the fields tempForm and
 * tempUdo: OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reads them, so the second
 * relies on the first having run for the same form. A user data source named "Load" is set to "0"
 * before a load and "3" after an update. Caught failures are shown on the status bar and
 * registered, and the form is frozen while it is changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.Collections.Tools;
using CylaLia.ProcessForce.API.Collections.Tools.SearchUdo;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Collections;
using CylaLia.UI;
using CylaLia.Core.UI.Filters;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Menu;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Authorization;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler() : base() { }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;

                try
                {
                    sapForm.Freeze(true);
                    // The object is created with an empty key, so it starts blank and takes all
                    // its values from the form in the next call.
                    ICalendarTemplate addNewUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;

                    (addNewUDO as UIUDOBean).LoadFromForm(sapForm);

                    // A false result means the object rejected the new record;
                    // SetBubbleEvent(false) then cancels the add, and ErrorDescription supplies
                    // the reason shown to the user.
                    if (!(addNewUDO as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", addNewUDO.ErrorDescription);
                        sapForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                } // try end
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            } // try end
            catch (Exception ex)
            {
                // The outer catch rethrows unchanged, so a failure outside the inner try, such as
                // reading CurrentForm, reaches the caller.
                throw;
            }
        }

         public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields rather than locals because OnFormDataUpdateAfter uses the
                    // same form and object after the update is written.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        // This method has no finally block. On success the form stays frozen until
                        // OnFormDataUpdateAfter unfreezes it; only the failure paths unfreeze it
                        // here.
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);

                    }
                } // try end
                catch (Exception ex)
                {
                    // The null check covers an exception thrown before tempForm was ever assigned.
                    if (tempForm != null) tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            } // try end
            catch (Exception ex)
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
                    // Add throws when "Load" already exists; the empty catch ignores that, so the
                    // source exists either way. Whichever handler creates it first sets its size:
                    // 1 here, 5 in OnFormDataLoadBefore.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Ends the freeze that began in OnFormDataUpdateBefore.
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
                    // Marks the form as reloaded after the update; a failure here is ignored and
                    // does not undo the reload.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;

                try
                {
                    sapForm.Freeze(true);
                    ICalendarTemplate deleteUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    (deleteUdo as UIUDOBean).LoadFromForm(sapForm);
                    // The object decides whether the record may be deleted; false cancels the
                    // delete and shows ErrorDescription.
                    if (!deleteUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", deleteUdo.ErrorDescription);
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
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

         public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Item throws when "Load" does not exist yet, and the catch then creates it
                    // before setting the same value.
                    sapForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    sapForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    sapForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            } // try end
            catch (Exception ex)
            {
                throw;
            }
        }

         public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
                try
                {
                    sapForm.Freeze(true);
                    // Rebuilt from the record just loaded into the form, then written back so the
                    // form shows the object's own view of that data.
                    ICalendarTemplate loadUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    (loadUDO as UIUDOBean).LoadFromForm(sapForm);
                    (loadUDO as UIUDOBean).LoadToForm(sapForm);

                    // Any mode other than view becomes OK mode, so a freshly loaded record shows
                    // no unsaved changes; view mode is kept as is.
                    if (sapForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) sapForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    else sapForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                catch (Exception ex)
                {
                    // A load failure is only reported; unlike the before-handlers, it does not
                    // cancel the event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            } // try end
            catch (Exception ex)
            {
                throw;
            }
        }

         public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive match on the form type, the same value named in the
                // EnableEvent attribute; any other form gives false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            } // try end
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
