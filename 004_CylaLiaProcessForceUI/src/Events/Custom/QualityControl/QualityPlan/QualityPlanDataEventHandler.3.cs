/*
 * Handles data events of the SAP Business One Quality Plan form by loading a Quality Plan document
 * object from the form and letting it check or adjust the data before add, update and delete, and
 * after load. Each handler freezes the form while it works and unfreezes it and releases the COM
 * references afterwards. Update is split across two events: OnFormDataUpdateBefore keeps the form
 * and the loaded object in tempForm and tempUdo and leaves the form frozen when the check passes,
 * and OnFormDataUpdateAfter reuses, unfreezes and releases them, so the after call depends on the
 * before call having run. Failures in before events pass false to SetBubbleEvent with a translated
 * message, failures in after events go to the status bar, and caught exceptions are registered
 * with ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
            
        }
        /// <summary>
        /// Builds a new Quality Plan object from the form's current values and asks
        /// LoadToFormBeforeAdd whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityPlan udo = (IQualityPlan)(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan));
                    ((UIUDOBean)((object)udo)).LoadFromForm(form, true);

                    // A false result from LoadToFormBeforeAdd cancels the add, and the object's
                    // ErrorDescription is placed in the translated message.
                    if (!((UIUDOBean)((object)udo)).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                                ((IUDOBean)udo).ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the check also passes false, so a failed check blocks
                    // the add rather than letting it through.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, so the form is not left frozen whether the check passed,
                    // failed or threw.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Fetches the form's data sources and releases them together with the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;

                try
                {
                    form.Freeze(true);
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);

                    // Releases the innermost object first and the form last, the reverse of the
                    // order in which they were obtained.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one keeps the form frozen and stores it and the loaded
        /// object in tempForm and tempUdo on success. OnFormDataUpdateAfter then writes the object
        /// back to the form, unfreezes it and releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo = (IQualityPlan)(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan));
                    ((UIUDOBean)((object)tempUdo)).LoadFromForm(tempForm, true);

                    if (!((UIUDOBean)((object)tempUdo)).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                ((IUDOBean)tempUdo).ErrorDescription));
                        // When the object rejects the update, the form is unfrozen and released
                        // here, because no later step in this method would do it.
                        tempForm.Freeze(false);
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Consumes tempUdo and tempForm as set by OnFormDataUpdateBefore. LoadToForm writes the
        /// object's state back onto the form, and Freeze(false) ends the freeze begun in the before
        /// handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)((object)tempUdo)).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // The update has already been processed by this point, so the error is only
                    // shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // Only after a successful update is the form set to OK mode and the "Load"
                    // user data source set to "1".
                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // If reading the "Load" item fails, the catch adds it as a short
                            // number of size 5 and then sets it. A form without that data source
                            // therefore gains it on the first successful update.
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
                    Memory.ReleaseComObject(form);
                    // tempForm, held since the before handler, is released here together with this
                    // event's form reference.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Loads the object from the form and cancels the delete with a translated message when
        /// CanDelete returns false. Otherwise the event continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityPlan QualityPlanUDO = (IQualityPlan)(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan));
                    ((UIUDOBean)((object)QualityPlanUDO)).LoadFromForm(form, true);

                    if (!((IUDOBean)QualityPlanUDO).CanDelete())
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
                    // An exception during the check also cancels the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// After a record is loaded, the object reads the form and LoadToFormAfterLoad adjusts it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityPlan qualityPlanUDO = (IQualityPlan)(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan));
                    ((UIUDOBean)((object)qualityPlanUDO)).LoadFromForm(form, true);
                    ((UIUDOBean)((object)qualityPlanUDO)).LoadToFormAfterLoad(form);
                    // Moves the form to OK mode unless it is in view mode, so a form opened in
                    // view mode stays in view mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only shown and registered, because the load has already
                    // happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_QualityPlan" reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == is a case-sensitive ordinal comparison, so a form type that differs only
            // in letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
