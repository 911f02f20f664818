/*
 * Runs the business-object data events (add, update, delete, load) for the vehicle inspection
 * reason form, checking each change against a reason object built from the form's current values.
 * For each event it creates an object through UdoFactoryClass, fills it with LoadFromForm and asks
 * it to validate or refresh the form. Before-events cancel the action with SetBubbleEvent(false,
 * message) when a check returns false or an exception is thrown. An update spans two events that
 * share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. After an add, and before an allowed delete, the user data sources
 * "CviGNmDs" and "CviGTCDs" are set to empty strings.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using static CylaLia.ProcessForce.API.Core.ObjectTypes;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Custom.CF;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.IForm currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    // A new reason object is created on each call, so nothing from an earlier
                    // event carries over; LoadFromForm fills it with the form's values before the
                    // check.
                    IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_VehInspRsn);
                    ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                    // A false result cancels the add, and the message shown carries the object's
                    // ErrorDescription.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(currentForm))
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            tempUdo.ErrorDescription));

                }
                catch (Exception ex)
                {
                    // Any exception while building or checking the object also cancels the add, so
                    // a failed check never lets the record through; the error is shown in the
                    // bubble message and also registered.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when the check
                    // throws; the form reference is released here, so it must not be used after
                    // this method.
                    currentForm.Freeze(false);

                    Memory.ReleaseComObject(currentForm);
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
                SAPbouiCOM.IForm currentForm = businessObjectInfo.CurrentForm;
                SAPbouiCOM.IItems items = (SAPbouiCOM.IItems)currentForm.Items;
                SAPbouiCOM.IDataSource dataSources = (SAPbouiCOM.IDataSource)currentForm.DataSources;
                SAPbouiCOM.IUserDataSources userDataSources = (SAPbouiCOM.IUserDataSources)dataSources.UserDataSources;
                // These lookups run before the inner try, so if one of them throws, the finally is
                // skipped and nothing obtained so far is released.
                SAPbouiCOM.IUserDataSource reasonNameDataSource = (SAPbouiCOM.IUserDataSource)userDataSources.Item("CviGNmDs");
                SAPbouiCOM.IUserDataSource reasonTypeCodeDataSource = (SAPbouiCOM.IUserDataSource)userDataSources.Item("CviGTCDs");

                try
                {
                    currentForm.Freeze(true);
                    // Both values are set to empty strings after the add event, so the next entry
                    // starts with them cleared.
                    reasonNameDataSource.ValueEx = "";
                    reasonTypeCodeDataSource.ValueEx = "";
                }
                finally
                {
                    currentForm.Freeze(false);

                    // Objects are released in the reverse order they were obtained, each child
                    // before the parent it came from.
                    Memory.ReleaseComObject(reasonTypeCodeDataSource);
                    Memory.ReleaseComObject(reasonNameDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(currentForm);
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
                    // Releases any form reference left by an earlier update whose after event did
                    // not run, before the field is overwritten.
                    if (tempForm != null)
                        Memory.ReleaseComObject(tempForm);
                    // The form and object are stored in fields rather than locals because
                    // OnFormDataUpdateAfter uses them, so the form is not released here; unlike
                    // the add path, this method does not freeze the form.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_VehInspRsn);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                    // A false result cancels the update and shows the object's ErrorDescription.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // An exception cancels the update as well, but tempForm is not released here;
                    // it stays held until a later update event releases it.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempUdo and tempForm for this same update.
        /// If the before event threw before the assignment, tempUdo still holds the previous
        /// update's object and tempForm may be null. tempForm is released once this event ends.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success path and the catch path, so the
                    // form is unfrozen whichever way LoadToForm ends.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // In this after event an error is shown on the status bar rather than passed
                    // to SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                    // Setting the field to null stops the next OnFormDataUpdateBefore from
                    // releasing the same reference a second time.
                    tempForm = null;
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
                SAPbouiCOM.IForm currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_VehInspRsn);
                    ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                    // When CanDelete returns false, the delete is cancelled with a fixed message
                    // and the user data sources keep their values.
                    if (!tempUdo.CanDelete())
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
                        // The two user data sources are cleared only when deletion is allowed;
                        // they are released in the inner finally, while currentForm is released by
                        // the outer one.
                        SAPbouiCOM.IDataSource dataSources = (SAPbouiCOM.IDataSource)currentForm.DataSources;
                        SAPbouiCOM.IUserDataSources userDataSources = (SAPbouiCOM.IUserDataSources)dataSources.UserDataSources;
                        SAPbouiCOM.IUserDataSource reasonNameDataSource = (SAPbouiCOM.IUserDataSource)userDataSources.Item("CviGNmDs");
                        SAPbouiCOM.IUserDataSource reasonTypeCodeDataSource = (SAPbouiCOM.IUserDataSource)userDataSources.Item("CviGTCDs");

                        try
                        {
                            reasonNameDataSource.ValueEx = "";
                            reasonTypeCodeDataSource.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(reasonTypeCodeDataSource);
                            Memory.ReleaseComObject(reasonNameDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }


                }
                catch (Exception ex)
                {
                    // An exception from creating, loading or checking the object cancels the
                    // delete.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                    Memory.ReleaseComObject(currentForm);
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
                SAPbouiCOM.IForm currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    // The object is built from the record just loaded, and LoadToFormAfterLoad
                    // then writes its results back to the same form.
                    IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_VehInspRsn);
                    ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                    ((UIUDOBean)tempUdo).LoadToFormAfterLoad(currentForm);
                    // After that write-back the form is put into OK mode, so the loaded record
                    // shows no pending changes; a form in view mode keeps that mode.
                    if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load has no event to cancel here, so the error is only shown on the status
                    // bar and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                    Memory.ReleaseComObject(currentForm);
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
                // The comparison is exact and case-sensitive, so any other FormTypeEx returns
                // false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
