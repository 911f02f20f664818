/*
 * Handles the data events of the reason NCMR form. Before an add, update or delete, it builds a
 * reason NCMR object from the form's current values and lets that object check or prepare the
 * form. After an add, update or load, it writes state back to the form. Failures in the before
 * handlers are passed to SetBubbleEvent with a translated message and registered with
 * ExceptionHandler, while the update-after and load handlers show them in the status bar. Only the
 * update pair shares state: OnFormDataUpdateBefore stores the form in tempForm and the object in
 * tempUdo, and OnFormDataUpdateAfter consumes and releases them, so the two must run in that
 * order.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// The form type named here is the same one that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing the form batches the changes below, and the finally block unfreezes
                    // it even if the object throws.
                    form.Freeze(true);
                    // A new reason NCMR object is created for each add, then filled from the form;
                    // it does not outlive this call.
                    IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.L_ReasonNcmrCode);
                    ((UIUDOBean)reasonNcmr).LoadFromForm(form, true);
                    // A false result from LoadToFormBeforeAdd means the object rejected the add,
                    // and its ErrorDescription becomes the argument of the translated add-error
                    // message.
                    if (!((UIUDOBean)reasonNcmr).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(cancelBubbleEvent: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)reasonNcmr).ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(cancelBubbleEvent: false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    // Any exception is first turned into the same translated add error, then
                    // registered with displayError set, so it is both signalled to SetBubbleEvent
                    // and shown.
                    ExceptionHandler.RegisterError(ex.Message, displayError: true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form's COM reference is released here because nothing else in this
                    // handler keeps it after the add.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                // The four user data sources are fetched by name before the try, so a missing name
                // throws before the form is frozen.
                UserDataSource userDataSource = userDataSources.Item("RnGrCodDs");
                UserDataSource userDataSource2 = userDataSources.Item("RnGrNamDs");
                UserDataSource userDataSource3 = userDataSources.Item("RnGrRmkDs");
                UserDataSource userDataSource4 = userDataSources.Item("RnUseDs");
                try
                {
                    form.Freeze(true);
                    // After a successful add, the code, name, remark and use fields in the user
                    // data sources are reset to empty.
                    userDataSource.ValueEx = "";
                    userDataSource2.ValueEx = "";
                    userDataSource3.ValueEx = "";
                    userDataSource4.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // COM objects are released in the reverse order of acquisition: the data
                    // sources, then their collections, then the form.
                    Memory.ReleaseComObject(userDataSource4);
                    Memory.ReleaseComObject(userDataSource3);
                    Memory.ReleaseComObject(userDataSource2);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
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
                // Unlike the add, delete and load handlers, this handler neither freezes nor
                // releases the form, because OnFormDataUpdateAfter still needs tempForm; only a
                // cancelled update releases it here.
                tempForm = businessObjectInfo.CurrentForm;
                // tempUdo is kept in a field so that OnFormDataUpdateAfter can write this same
                // object's state back to the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.L_ReasonNcmrCode);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate rejects the update. Because tempForm
                // is released and set to null here, OnFormDataUpdateAfter would find no form for
                // that update.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(cancelBubbleEvent: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(cancelBubbleEvent: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, displayError: true, ex);
                // The null check covers the case where CurrentForm or an earlier step threw before
                // tempForm was assigned.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// If OnFormDataUpdateBefore threw before tempForm or tempUdo were assigned, tempForm is
        /// null and tempUdo holds what an earlier update left, and the catch block's Freeze call
        /// can itself throw.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the error path, and tempForm is
                // released in finally.
                tempForm.Freeze(enable: false);
            }
            catch (Exception ex)
            {
                // Unfreezing again on the error path keeps the form from staying frozen when
                // LoadToForm throws partway.
                tempForm.Freeze(enable: false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, displayError: true, ex);
            }
            finally
            {
                // Releasing and nulling tempForm here ends the before/after pairing, so the next
                // update must begin with OnFormDataUpdateBefore again.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.L_ReasonNcmrCode);
                    ((UIUDOBean)reasonNcmr).LoadFromForm(form, true);
                    // CanDelete decides whether the delete may go ahead. When it is refused, the
                    // translated cannot-delete message goes to SetBubbleEvent and the user data
                    // sources are left untouched.
                    if (!((IUDOBean)reasonNcmr).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // The four user data sources are cleared only when deletion is allowed,
                        // since they are fetched inside this branch.
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource userDataSource = userDataSources.Item("RnGrCodDs");
                        UserDataSource userDataSource2 = userDataSources.Item("RnGrNamDs");
                        UserDataSource userDataSource3 = userDataSources.Item("RnGrRmkDs");
                        UserDataSource userDataSource4 = userDataSources.Item("RnUseDs");
                        try
                        {
                            userDataSource.ValueEx = "";
                            userDataSource2.ValueEx = "";
                            userDataSource3.ValueEx = "";
                            userDataSource4.ValueEx = "";
                        }
                        finally
                        {
                            // Here the finally block releases only the data source objects; the
                            // form itself is released by the outer finally.
                            Memory.ReleaseComObject(userDataSource4);
                            Memory.ReleaseComObject(userDataSource3);
                            Memory.ReleaseComObject(userDataSource2);
                            Memory.ReleaseComObject(userDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(cancelBubbleEvent: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, displayError: true, ex);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // After a record loads, a new object is filled from the form and then writes
                    // its after-load values back through LoadToFormAfterLoad.
                    IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.L_ReasonNcmrCode);
                    ((UIUDOBean)reasonNcmr).LoadFromForm(form, true);
                    ((UIUDOBean)reasonNcmr).LoadToFormAfterLoad(form);
                    // Any mode other than view is forced to OK after loading, and view mode is
                    // left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors go to the status bar and the error register instead of
                    // SetBubbleEvent, as in OnFormDataUpdateAfter.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, displayError: true, ex);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ReasonNcmr are handled, and all other forms
                // are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
