/*
 * Validates SAP Business One form data for the "DORBEFEN_WorkReg" form around add, update, delete
 * and load events. Each handler builds a fresh work-registration document from the factory, copies
 * the form's values into it with LoadFromForm, then validates or writes back through the document.
 * If validation fails or an exception is thrown, the handler shows a status-bar error and clears
 * the bubble flag so the action stops. The update pair shares the tempForm and tempUdo class
 * members, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The PostSharp Log attribute with AttributeExclude set leaves this constructor out of
        /// logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public WorkRegistrationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is read outside the inner try, so a failure here reaches the outer catch
                // and is rethrown without a status message.
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // The document is created empty and is filled only from the current form on
                    // the next line.
                    var tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeAdd returns false when the document rejects the add, and
                    // ErrorDescription then holds the reason.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Setting the bubble flag to false stops the add from going ahead.
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // The finally block unfreezes the form on every path, including after a
                    // validation failure.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are class members rather than locals, so OnFormDataUpdateAfter can
                    // reuse the same form and document.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // On success the form is left frozen, and OnFormDataUpdateAfter unfreezes it
                    // after reloading.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        // The failure paths unfreeze here because the update will not reach the
                        // after-event.
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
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
                    // Any error from adding the "Load" user data source, for example when it
                    // already exists, is swallowed so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // This releases the freeze set in OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // A failure here is only reported, because the update itself has already
                    // happened.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // Once the reload is done the "Load" value is set to "2". Any error is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (System.Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Whether deletion is allowed is decided by the document's CanDelete, using
                    // the values just copied from the form.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        // Setting the bubble flag to false cancels the delete.
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing the form keeps it from redrawing while values are written back.
                    tempForm.Freeze(true);
                    var tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // After LoadToForm writes values, the mode is reset to OK so the loaded record
                    // counts as unchanged. View mode is kept as it is.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown. There is no bubble flag to clear in an
                    // after-event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The return value is a plain string comparison on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only the form type "DORBEFEN_WorkReg" is handled; data events from all other forms
                // are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
