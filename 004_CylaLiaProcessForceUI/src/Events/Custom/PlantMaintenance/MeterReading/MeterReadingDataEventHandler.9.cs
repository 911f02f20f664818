/*
 * Runs the meter reading form's add, update and delete through a meter reading document, which can
 * adjust the form or cancel the action, and reports each outcome back to that document afterwards.
 * Each before handler stores the form and a new document in TemporaryForm and TemporaryUdo,
 * freezes the form and reads it into the document. The matching after handler reuses those fields,
 * so it depends on its before handler having run first. The after handler also unfreezes and
 * releases the form. OnFormDataLoadAfter uses only local objects, and HandleEvent limits the
 * handler to form type "DORBEFEN_MeterRead".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field so OnFormDataAddAfter works on the same form; on success it is
                // released there, not here.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_meterReading);

                try
                {
                    // The freeze lasts through the add and is lifted in OnFormDataAddAfter; only
                    // the failure path below lifts it here.
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);

                    // Cancels the add with the exception text as the reason, after the form has
                    // been unfrozen and released.
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                // The error is shown rather than rethrown, so the finally block always unfreezes
                // and releases the form stored by OnFormDataAddBefore.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same sequence as the add: the stored form and document are picked up again by
                // OnFormDataUpdateAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_meterReading);

                try
                {
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);

                    // Cancels the update with the exception text as the reason.
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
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
                // After the update the document is written back to the form, and then the "Load"
                // user data source is set to "3".
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws if "Load" is not yet defined on the form, so the catch below
                    // adds it as a short number of size 5. Either way "Load" ends up holding "3".
                    var item = userDataSources.Item("Load");
                    try
                    {
                        item.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }
                catch
                {
                    var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // Released in finally so the COM wrappers are freed whether or not Item threw.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore.
                TemporaryForm.Freeze(false);

                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_meterReading);

                // Records whether the delete was stopped; only then is the form released here,
                // because otherwise OnFormDataDeleteAfter still uses TemporaryForm.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // The document decides whether the record may be deleted, and its
                    // ErrorDescription becomes the cancel message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    cancelled = true;
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here on every path, so the
                    // Freeze(false) in OnFormDataDeleteAfter repeats it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                // The error is shown rather than rethrown, so the form stored by the before
                // handler is still unfrozen and released.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A local document is used because no after handler follows a load.
                IMeterReading oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_meterReading);
                try
                {
                    form.Freeze(true);

                    (oDocument as UIUDOBean).LoadFromForm(form);
                    (oDocument as UIUDOBean).LoadToFormAfterLoad(form);
                    
                    // Fully qualified because, inside this namespace, the bare name MeterReading
                    // resolves to the namespace rather than the document class.
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, oDocument);

                    // View mode is kept; any other mode becomes OK mode, so a freshly loaded
                    // record shows as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // Released here because nothing later uses this form.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits every handler in the class to forms of this type, the same type named in
                // EnableEvent.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
