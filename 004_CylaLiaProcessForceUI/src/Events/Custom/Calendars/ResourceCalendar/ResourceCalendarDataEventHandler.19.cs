/*
 * Handles the add, update, delete and load data events of the resource calendar form, and
 * HandleEvent limits them to forms whose FormTypeEx is "DORBEFEN_RscCalendar". Each handler
 * creates a fresh IResourceCalendar from the factory, fills it from the form, and then validates
 * it or writes it back to the form. A failed check shows a status bar error and calls
 * SetBubbleEvent(false) to cancel the pending operation. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and object in fields that OnFormDataUpdateAfter reads, so
 * the after handler depends on the before handler having run on the same instance.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events.Constants;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.API.ExceptionHandling;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.BasicForms.General.M;
using CylaLia.ProcessForce.UI.Forms.Controllers.Containers;
using CylaLia.ProcessForce.UI.Events.Bases.MasterData.OperationRegistration.OperationRegistration;
using CylaLia.ProcessForce.BusinessLogic.Loggers;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.BasicForms.General.M.Calendars;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// The same identifier is compared with FormTypeEx in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {   
        public ResourceCalendarDataEventHandler()
            : base()
        {
        }
        
		
        /// <summary>
        /// Validates the form before an add. A false result from LoadToFormBeforeAdd or any
        /// exception cancels the add, and the finally block unfreezes the form in every case.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
		 
             try
             {
			 
                Form _form = businessObjectInfo.CurrentForm;
                // Exceptions from building, loading or validating the object are shown and logged
                // here, and they cancel the add instead of propagating.
                try
                {
                    _form.Freeze(true);
                    IResourceCalendar udo =CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.ResourceCalendar)as IResourceCalendar; 
                    
                    udo.LoadFromForm(_form, true);

                    if (!udo.LoadToFormBeforeAdd(_form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        _form.Freeze(false);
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
                    _form.Freeze(false);
                }
            }
            catch(Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Once an add is done, clears the ORCL_RscNm user data source. Any exception from Item or
        /// ValueEx is ignored, so clearing it cannot affect the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                try
                {
                    _form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Carry the form and calendar object from OnFormDataUpdateBefore to OnFormDataUpdateAfter.
        /// Each update overwrites them.
        /// </summary>
        private Form tempForm;
        private IResourceCalendar tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On the success path nothing here unfreezes the form. OnFormDataUpdateAfter
                // releases it after writing the object back.
                tempForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCalendar) as IResourceCalendar;
                tempUdo.LoadFromForm(tempForm, true);

                // A rejected update unfreezes at once and cancels the update.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {

                // The null check covers the case where no form has been assigned to tempForm yet.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Writes the object captured before the update back into the form, then
                    // releases the freeze set in OnFormDataUpdateBefore. The catch also unfreezes,
                    // so an error here does not leave the form frozen.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);

                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // The prompt appears only when the update succeeded. The third button text is
                // empty, so only Yes and No are offered, and a reply of 1 means Yes, which opens
                // the scheduling form.
                if(businessObjectInfo.ActionSuccess && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"),1,Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Setting both the from and to resource to the same code limits the new
                    // scheduling form to this calendar's resource.
                    var userDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                    userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Cancels a delete when CanDelete returns false. Unlike add and update, LoadFromForm is
        /// called here without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                try
                {
                    _form.Freeze(true);
                    IResourceCalendar udo =CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.ResourceCalendar)as IResourceCalendar; 
                    
                    udo.LoadFromForm(_form);

                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // The name source is cleared only when the delete is allowed, and any
                            // failure while clearing it is ignored.
                            _form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        }
                        catch { }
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
                    _form.Freeze(false);
                }
            }
            catch(Exception ex)
            {
                throw;
            }

        }
        
        /// <summary>
        /// No work is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                
            try
            {
        
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Refreshes the form from the loaded record. Load errors are reported and logged but the
        /// event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                try
                {
                    _form.Freeze(true);
                    IResourceCalendar udo =CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.ResourceCalendar)as IResourceCalendar; 
                    udo.LoadFromForm(_form);
                    udo.LoadToFormAfterLoad(_form);

                    // Writing values into the form can move it out of OK mode, so the mode is
                    // reset to show unchanged data. View mode is left as it is.
                    if (_form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        _form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally 
                {
                    _form.Freeze(false);
                }
            }
            catch(Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Returns true only for the resource calendar form type, so the handlers above run only
        /// for that form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
      
             try
             {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
             }
            catch(Exception ex)
            {
                throw;
            }
		 
        }
    }
}
