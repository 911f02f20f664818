/*
 * Handles the data events of forms whose type is "DORBEFEN_RscCalendar". Before add, update and
 * delete, and after load, each handler builds a resource calendar document from the factory and
 * fills it from the form. It then either validates the document or writes computed values back to
 * the form; a failure shows a status bar error and cancels the event with SetBubbleEvent(false).
 * An update spans two events that share tempForm and tempUdo, so the before handler must run for a
 * form before its after handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {
            
        }
        /// <summary>
        /// Stores the form and the filled document in the shared fields for OnFormDataUpdateAfter.
        /// On success the form is left frozen, and only the after handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    // The document is kept in tempUdo because the after handler writes it back to
                    // the form and reads U_ResourceCode from it.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // A false result cancels the update using the document's ErrorDescription. The
                    // form is unfrozen here because this method has no finally block.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    { 
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                        tempForm.Freeze(false);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    // Guarded because the exception may be thrown before any form has been stored
                    // in tempForm.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                // The outer try only rethrows, so exceptions that escape the inner handler reach
                // the caller unchanged.
                throw;
            }

        }



        /// <summary>
        /// Depends on tempUdo and tempForm as set by OnFormDataUpdateBefore for the same form. It
        /// writes the document back to the form and releases the freeze taken there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);


                    // Unfreezes the form frozen in OnFormDataUpdateBefore. This is the only place
                    // the success path unfreezes it.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // The catch above does not return, so the reschedule prompt still appears after a
                // failed LoadToForm if the update itself succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    // The result 1 means the first button, "Yes", was chosen, and 1 is also the
                    // default button.
                    if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        // Opens the DORBEFEN_MORSched form and puts the same code in both range
                        // fields, so the range covers one resource. For example, code R1 gives the
                        // range R1 to R1.
                        SAPbouiCOM.UserDataSources us = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                        us.Item("resource_f").Value = tempUdo.U_ResourceCode;
                        us.Item("resource_t").Value = tempUdo.U_ResourceCode;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        
        /// <summary>
        /// Uses a local document instead of the shared fields, so a delete does not disturb an
        /// update in progress.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form;
                 
                form = businessObjectInfo.CurrentForm;
                 

                try
                {
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // A false result from CanDelete cancels the deletion and shows the document's
                    // ErrorDescription.
                    if (!((IUDOBean)udo).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // Clears ORCL_RscNm only when the deletion may go ahead. Any error,
                            // for example a missing data source, is ignored.
                            form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        }
                        catch { }
                    }

                }
                catch (Exception ex)
                {
					
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, so the freeze at the start of this method is always
                    // released.
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Fills a document from the freshly loaded form and writes its computed values back while
        /// the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form;
                 
                  form = businessObjectInfo.CurrentForm;
                 

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view mode is set to OK mode after the values are
                    // written, so the loaded record is not shown as modified. View mode is kept.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                }
                catch (Exception ex)
                {
                   
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }


        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form;
                 
                  form = businessObjectInfo.CurrentForm;
              

                try
                {
                    form.Freeze(true);
                    // Validation follows the same pattern as the update handler. The difference is
                    // that the finally block unfreezes the form on every path.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                    (doc as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add with the document's ErrorDescription.
                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)doc).ErrorDescription);
                        form.Freeze(false);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form;
                  form = businessObjectInfo.CurrentForm;
             
                try
                {
                    // Clears the resource name field after an add, just as a permitted delete
                    // does. Errors are ignored.
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exact, case-sensitive comparison against the same form type named in the
                // EnableEvent attribute. Only matching forms are accepted.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception)
            {
                throw;
            }

        }


    }

}
