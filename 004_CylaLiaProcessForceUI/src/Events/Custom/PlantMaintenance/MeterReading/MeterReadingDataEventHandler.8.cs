/*
 * Handles SAP Business One data events on the meter reading form by running each add, update,
 * delete and load through a meter reading document built from the form. Each Before handler stores
 * the current form and a new document in TemporaryForm and TemporaryUdo, freezes the form and lets
 * the document read from and adjust it. The matching After handler passes ActionSuccess to that
 * same document, then unfreezes and releases the form. Because of this, a Before call must come
 * before its After call on the same instance. An exception in a Before handler cancels the action
 * through SetBubbleEvent with the error text, while an exception in an After handler is only
 * registered and displayed.
 */
using System;
using CylaLia.Core.Common.Extensions;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.General;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Ties the handler to the same meter reading form type that HandleEvent checks against.
    /// </summary>
    [EnableEvent(FormTypes.DORBEFEN_MeterRead)]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() { }
        /// <summary>
        /// If this succeeds, the form stays frozen and referenced until OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;
                this.TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MeterReading);
                try
                {
                    // The freeze is not undone on the success path, so the form stays frozen
                    // across the add itself.
                    this.TemporaryForm.Freeze(true);
                    ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                    ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(this.TemporaryForm);
                }
                catch (Exception e)
                {
                    // The add is cancelled, so no After call will clean up the form; it is
                    // unfrozen and released here instead.
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            {
                // AfterAdd receives ActionSuccess, so the document is told about failed adds too.
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // This runs even when AfterAdd throws, which ends the freeze that began in
                    // OnFormDataAddBefore.
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except that the document prepares the form with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;
                this.TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MeterReading);
                try
                {
                    this.TemporaryForm.Freeze(true);
                    ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                    ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(this.TemporaryForm);
                }
                catch (Exception e)
                {
                    // The update is cancelled here, so the form is released now rather than in
                    // OnFormDataUpdateAfter.
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            {
                // After the update is reported, LoadToForm writes the document's state back onto
                // the still-frozen form.
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)this.TemporaryUdo).LoadToForm(this.TemporaryForm);

                    DataSource src = TemporaryForm.DataSources;
                    UserDataSources usrds = src.UserDataSources;
                    try
                    {
                        // Item throws if the form has no "Load" user data source; the catch then
                        // creates it, so "Load" ends up as "3" either way.
                        UserDataSource ds = usrds.Item("Load");
                        try
                        {
                            ds.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    {
                        // The data source is created as a short number of length 5 before it is
                        // given the same value.
                        UserDataSource ds = usrds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            ds.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    finally
                    {
                        // The COM wrappers for the collections are released whether the item was
                        // found or added.
                        Memory.ReleaseComObject(usrds);
                        Memory.ReleaseComObject(src);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Unlike add and update, this unfreezes in finally, so the form is not frozen across the
        /// delete itself. The form reference is still kept for the After handler, which releases
        /// it; when the delete is cancelled here, the form is released here instead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;
                this.TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MeterReading);
                // Records whether the delete was stopped, so that finally knows to release the
                // form now instead of in the After handler.
                bool cancelled = false;
                try
                {
                    this.TemporaryForm.Freeze(true);
                    ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm);
                    // When CanDelete is false, the delete is refused and the document's
                    // ErrorDescription is shown as the reason.
                    if (!this.TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        this.SetBubbleEvent(false, this.TemporaryUdo.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(this.TemporaryForm);
                    }
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            {
                // Relies on TemporaryUdo and TemporaryForm set by OnFormDataDeleteBefore, which
                // keeps the form only when the delete went ahead.
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    // Releases the form reference kept from OnFormDataDeleteBefore.
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Uses a local form and document rather than the shared fields, so it does not depend on
        /// any earlier Before call.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            {
                SAPbouiCOM.Form businessObjectInfoForm = businessObjectInfo.CurrentForm;
                IMeterReading udo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_MeterReading);
                try
                {

                    businessObjectInfoForm.Freeze(true);
                    ((UIUDOBean)udo).LoadFromForm(businessObjectInfoForm);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(businessObjectInfoForm);
                    // Passes both the form and the loaded document to the static
                    // MeterReading.UISetFormControls.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(businessObjectInfoForm, udo);

                    // A form in view mode is left alone; any other mode is set to OK after the
                    // load.
                    if (businessObjectInfoForm.Mode != BoFormMode.fm_VIEW_MODE)
                        businessObjectInfoForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Here the freeze and release happen in the same handler, because no After
                    // handler follows a load.
                    businessObjectInfoForm.Freeze(false);
                    Memory.ReleaseComObject(businessObjectInfoForm);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the event's FormTypeEx is the meter reading form type.
            return businessObjectInfo.FormTypeEx == FormTypes.DORBEFEN_MeterRead;
        }
    }
}
