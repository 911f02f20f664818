/*
 * Drives the add, update, delete and load data events of DORBEFEN_InspRead forms through an
 * IInspectionReading object made by UdoFactoryClass. Each Before handler stores the form and a new
 * object in TemporaryForm and TemporaryUdo, freezes the form and copies the form into the object.
 * The matching After handler passes ActionSuccess to that object, then unfreezes and releases the
 * stored form. A failure in a Before handler cancels the event through SetBubbleEvent with the
 * exception message. Failures in After handlers and in load are registered and displayed by
 * ExceptionHandler instead.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.Core.DI.Database.Properties;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base() { }
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stored in shared state rather than locals because OnFormDataAddAfter works on the
            // same form and object.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
            try
            {
                // On success the form stays frozen; OnFormDataAddAfter unfreezes and releases it.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                // ...) cancels the add with the exception text as its message.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        
        /// <summary>
        /// ActionSuccess tells the object whether the add went through; the finally unfreezes and
        /// releases the form whether or not AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The add has already run, so an error here is registered and displayed rather
                // than passed to SetBubbleEvent.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as add: the form stays frozen on success and is unfrozen and released
            // in OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After AfterUpdate, the object is written back to the form with LoadToForm, and then
            // the user data source "Load" is set to "3".
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no user data source named "Load" exists; the catch then
                        // adds it as a short number of size 5 and sets the same value, so "Load"
                        // ends as "3" either way.
                        SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // These two wrappers are released here, before the outer finally unfreezes and
                    // releases TemporaryForm.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
            // Records whether this handler cancelled the delete; that decides in the finally
            // whether the form is released now or left for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // CanDelete lets the object refuse the delete; its ErrorDescription becomes the
                // message of the cancelled event.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Delete unfreezes here, unlike add and update; the form is released here when the
                // delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        /// <summary>
        /// Uses the form and object stored by OnFormDataDeleteBefore, which only reaches here when
        /// the delete was not cancelled.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        /// <summary>
        /// Works on locals because load has no Before step that stores state; the form is copied
        /// into the object, the object back into the form, and both are passed to
        /// UISetFormControls.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IInspectionReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                // Any mode other than view is set to OK mode once the record has loaded, so the
                // loaded record starts unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        
        /// <summary>
        /// The comparison is exact and case-sensitive, so a form type that differs only in case is
        /// not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Data events are handled only for forms whose type is DORBEFEN_InspRead.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
