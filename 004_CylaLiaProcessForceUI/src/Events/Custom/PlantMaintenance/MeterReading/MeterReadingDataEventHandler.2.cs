/*
 * Handles data events for meter reading forms by loading the form's data into a document made by
 * UdoFactoryClass and letting that document act before and after each add, update and delete, and
 * after a load. Each Before handler stores the form and a new document in TemporaryForm and
 * TemporaryUdo, freezes the form and loads the form's data into the document. The matching After
 * handler reuses those two fields, passes on ActionSuccess, then unfreezes and releases the form.
 * A Before handler therefore has to run ahead of its After handler. Errors in a Before handler go
 * to SetBubbleEvent with false, while errors elsewhere are registered and displayed.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal partial class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        #region Constructors
        public MeterReadingDataEventHandler()
        {
        }
        #endregion

        #region DataEvents
        /// <summary>
        /// On success the form is left frozen, and OnFormDataAddAfter unfreezes and releases it; it
        /// is unfrozen and released here only when loading throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is made for each event, so nothing from an earlier add, update or
            // delete is carried over.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) Enums.ObjectType.DORBEFEN_ODDT_MERE);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // The exception message is passed to SetBubbleEvent with false, the same way a
                // refused delete is reported below.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm as set by OnFormDataAddBefore, and tells the
        /// document through ActionSuccess whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether AfterAdd succeeded or threw, so the form frozen in the Before
                // handler is always unfrozen.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }


        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, but calls the document's before-update step instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) Enums.ObjectType.DORBEFEN_ODDT_MERE);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document's data is written back to the form, and then the form's
        /// user data source Load is set to 3. Each COM object taken along the way is released in
        /// its own finally.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // If Item throws, for example because no source named Load exists yet, the
                        // catch below adds one.
                        UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = 3.ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        // Created as a short number of length 5 and given the same value 3 as the
                        // path above.
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = 3.ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Released in the reverse order from the one they were obtained in.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) Enums.ObjectType.DORBEFEN_ODDT_MERE);
            // Decides where TemporaryForm is released: here when true, otherwise in
            // OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                // Unlike Add and Update, this handler unfreezes in its own finally, and
                // TemporaryForm is released here when deletion is refused, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the document's ErrorDescription is passed to
                // SetBubbleEvent instead of an exception message.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Uses the form kept by OnFormDataDeleteBefore when deletion was allowed, calls
        /// Freeze(false) on it again and then releases it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables rather than TemporaryForm and TemporaryUdo, so a load leaves the
        /// state kept between a Before and After pair untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IMeterReading meterReading = UdoFactoryClass.CreateDocument("", (ObjectTypes) Enums.ObjectType.DORBEFEN_ODDT_MERE);
            try
            {
                form.Freeze(true);
                (meterReading as UIUDOBean).LoadFromForm(form);
                (meterReading as UIUDOBean).LoadToFormAfterLoad(form);
                // The full global name is needed because inside this namespace the plain name
                // MeterReading would resolve to the namespace's last segment.
                global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meterReading);
                // A form shown for viewing stays in view mode; any other mode is switched to OK so
                // the freshly loaded record does not appear as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form obtained from businessObjectInfo is released after every load, whether
                // it succeeded or failed.
                Memory.ReleaseComObject(form);
            }
        }
        #endregion DataEvents
        #region ItemEvents
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms of type DORBEFEN_MeterRead reach the handlers in this
            // class.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            return result;
        }
        #endregion ItemEvents
    }
}
