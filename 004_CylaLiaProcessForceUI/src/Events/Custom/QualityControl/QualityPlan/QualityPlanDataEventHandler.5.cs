/*
 * Handles SAP Business One data events for the quality plan form by passing each add, update,
 * delete and load through an IQualityPlan document built by UdoFactoryClass. Each handler copies
 * the form into the document with LoadFromForm and then calls a document method that validates the
 * data or writes it back. In the before events, a false result or an exception cancels the action
 * through SetBubbleEvent with a translated message. Update is split across two calls that share
 * the tempForm and tempUdo fields: the before handler fills them and leaves the form frozen, and
 * the after handler writes back, unfreezes and releases. HandleEvent limits all of this to forms
 * whose FormTypeEx is "DORBEFEN_QualityPlan".
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Runs before an add is committed. A fresh quality plan document is filled from the form,
        /// and if LoadToFormBeforeAdd returns false the add is cancelled with the document's
        /// ErrorDescription in the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IQualityPlan udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, shows its message and is logged.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally means the form is thawed on success, veto and
                    // exception alike. The form's COM reference is then released.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so failures outside the inner try, such as
                // reading CurrentForm, reach the caller.
                throw;
            }
        }
        /// <summary>
        /// Freezes and unfreezes the form after an add without changing it, then releases the user
        /// data sources, data sources and form in the reverse order they were obtained.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form;
            DataSource dataSource;
            UserDataSources userDataSources;
            try
            {
                form = businessObjectInfo.CurrentForm;
                dataSource = form.DataSources;
                userDataSources = dataSource.UserDataSources;

                try
                {
                    form.Freeze(true);


                }
                catch (Exception)
                {
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);

                    Memory.ReleaseComObject(form);

                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// On success the form stays frozen and tempForm is not released here.
        /// OnFormDataUpdateAfter uses tempUdo and tempForm from this call, then unfreezes and
        /// releases the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo = (IQualityPlan)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // When the document rejects the update, the update is cancelled. The form is
                    // unfrozen and released here because the cleanup in the after handler is not
                    // relied on for this path.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        tempForm.Freeze(false);
                        Memory.ReleaseComObject(tempForm);
                    }


                }
                catch (Exception ex)
                {
                    // The exception path repeats the same veto and cleanup as a rejected update,
                    // and also logs the error.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the stored form and
        /// unfreezes it. Failures go to the status bar and the log instead of SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // tempForm is released whether or not LoadToForm succeeded.
                    Memory.ReleaseComObject(tempForm);
                }

                // The form is read again from businessObjectInfo for the mode and flag changes.
                // This reference is unfrozen but not released.
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Only a successful update sets OK mode and the "Load" user data source to
                    // "1".
                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item fails when "Load" does not exist yet. The bare catch then
                            // creates it as a short number of size 5 and assigns it, so any
                            // failure of the first assignment leads to Add.
                            form.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                    }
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
        /// <summary>
        /// A delete is cancelled with a translated message when CanDelete returns false. Otherwise
        /// the data sources are obtained and released in finally.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IQualityPlan udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;

                        try
                        {

                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // An exception also cancels the delete and is logged.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the form is read into a document and LoadToFormAfterLoad
        /// writes the document's view back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityPlan udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // The mode is set to OK unless the form is in view mode, so a read-only form
                    // stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown on the status bar and logged. Nothing is vetoed
                    // after a load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from forms of type "DORBEFEN_QualityPlan" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exact, case-sensitive string comparison, so any other form type returns false
                // and is not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }


}
