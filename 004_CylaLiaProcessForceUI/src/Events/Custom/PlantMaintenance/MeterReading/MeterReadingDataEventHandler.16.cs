/*
 * Handles add, update, delete and load data events for the meter reading form by building a fresh
 * meter reading document from the form and letting it adjust or check the form's data. For add,
 * update and delete, a Before handler stores the form and document in shared fields, freezes the
 * form and prepares or validates it. The matching After handler then passes the action's success
 * flag to the document and unfreezes and releases the form. A failure in a Before step cancels the
 * event through SetBubbleEvent with the error message. Load is handled in a single call with local
 * variables, and HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Dto;
using CylaLia.Core.DI.Database.SystemObjectService;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.UI.Auxilliary;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Handles data events only for forms of type "DORBEFEN_MeterRead" (see HandleEvent). The Before
    /// handlers store the form and document in TemporaryForm and TemporaryUdo, and the matching
    /// After handler reads them back, so each After call relies on its Before call having run
    /// first.
    /// </summary>
    [ExtremeLogExceptions]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the shared field so that OnFormDataAddAfter can unfreeze and release
                // this same form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created for every add, replacing whatever TemporaryUdo held
                // before.
                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                try
                {
                    // The freeze stays on after a successful Before step and is only turned off in
                    // OnFormDataAddAfter.
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released here, and the add is cancelled
                    // with the exception message shown.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    base.SetBubbleEvent(false, ex.Message);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The error is registered and displayed but not rethrown, so the finally block
                // still runs.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form that OnFormDataAddBefore captured and left frozen.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same capture as the add path, consumed by OnFormDataUpdateAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                try
                {
                    // As with add, the freeze is undone here only when preparing the update fails.
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    base.SetBubbleEvent(false, ex.Message);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document has been written back to the form, the user data source
                // "Load" is set to "3". The nested blocks release each COM object they fetch.
                DataSource formRef = TemporaryForm.DataSources;
                UserDataSources dataSourcesRef = formRef.UserDataSources;
                try
                {
                    // Item throws when no user data source named "Load" exists, which sends
                    // control to the catch below.
                    UserDataSource uds = dataSourcesRef.Item("Load");
                    try
                    {
                        uds.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    }
                }
                catch
                {
                    // Creates the missing data source as a short number of size 5 and then assigns
                    // the same value.
                    UserDataSource udsRef = dataSourcesRef.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        udsRef.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsRef);
                    }
                }
                finally
                {
                    // Runs whether the lookup path or the add path set the value.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSourcesRef);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formRef);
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
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                // Tracks whether the delete was stopped, because the form is released here only in
                // that case. If the delete goes ahead, the form stays held for
                // OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // When CanDelete returns false, the document's ErrorDescription becomes the
                    // cancel message.
                    if (!((IUDOBean)TemporaryUdo).CanDelete())
                    {
                        cancelled = true;
                        base.SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    base.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here even when deletion
                    // proceeds, so the later Freeze(false) in the After handler acts on an already
                    // unfrozen form.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Shown to the user without rethrowing, so the finally block below still releases
                // the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Load keeps the form and document in local variables and releases them within
                // this call, so it does not touch the shared fields used by the other handlers.
                var form = businessObjectInfo.CurrentForm;
                IMeterReading meterReading =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                try
                {
                    form.Freeze(true);

                    (meterReading as UIUDOBean).LoadFromForm(form);
                    (meterReading as UIUDOBean).LoadToFormAfterLoad(form);

                    // Sets up the form's controls from the document's loaded state.
                    ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meterReading);

                    // View mode is left as it is, and any other mode is switched to OK mode after
                    // the load.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Errors are displayed rather than rethrown, and the finally block still
                    // unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var isEventHandled = false;
            // An exact, case-sensitive comparison, so any other form type returns false and these
            // handlers are skipped.
            isEventHandled = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";

            return isEventHandled;
        }

    }
}
