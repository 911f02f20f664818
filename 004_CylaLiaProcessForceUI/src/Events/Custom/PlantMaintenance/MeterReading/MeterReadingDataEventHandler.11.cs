/*
 * Hooks the data events of the meter reading form so that an IMeterReading document built from the
 * form's contents runs its own logic around add, update, delete and load. Each Before handler
 * stores the current form and a fresh document in the shared TemporaryForm and TemporaryUdo fields
 * and freezes the form. The matching After handler then reads those same fields, unfreezes the
 * form and releases it, so each After handler depends on its Before handler having run first. Load
 * events use local variables instead, so they leave those fields alone.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Documents.ProductionOrders.Allocation;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Subscribes this handler to data events of the form type "DORBEFEN_MeterRead"; HandleEvent
    /// applies the same string as a second filter, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {

        }
        /// <summary>
        /// If loading fails, the form is unfrozen and released here and the add is cancelled with
        /// the exception message. On success the form stays frozen and held in TemporaryForm until
        /// OnFormDataAddAfter releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                // Each add, update or delete gets a new document, so no state carries over from an
                // earlier operation.
                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm,true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// This reuses the document and form stored by OnFormDataAddBefore and passes it whether
        /// the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors are shown rather than rethrown, so the finally block below still
                    // unfreezes and releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // This undoes the freeze left in place by OnFormDataAddBefore; without it the
                    // form would stay frozen after the add.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// This follows the same pattern as OnFormDataAddBefore: the form is released and the
        /// update cancelled only on failure, and otherwise it is kept frozen for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After the document's update logic runs, it writes its data back into the form and sets
        /// the user data source "Load" to "3", then unfreezes and releases the form stored by
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    var df = TemporaryForm.DataSources;
                    var uds = df.UserDataSources;
                    try
                    {
                        // Item throws when "Load" does not exist yet on this form, and the catch
                        // below then creates it. Either way the value ends up as "3".
                        var uf = uds.Item("Load");
                        try
                        {
                            uf.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uf);
                        }
                    }
                    catch
                    {
                        // The data source is created as a short number of size 5, so a later
                        // update finds it through Item and takes the branch above.
                        var uf = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uf.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uf);
                        }
                    }
                    finally
                    {
                        // These wrappers are released whichever branch ran, so no COM references
                        // from this lookup stay held.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(df);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// Deletion is refused when CanDelete returns false, and the document's ErrorDescription
        /// becomes the message. It is also refused with the exception message if loading throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo =  (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
                // This tracks whether the delete was cancelled, so the finally block knows whether
                // the form must be released here or left for OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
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
                    // The form is always unfrozen here, unlike in the add and update paths. It is
                    // released only on cancellation, because otherwise OnFormDataDeleteAfter still
                    // needs TemporaryForm.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// This passes the delete result to the document stored by OnFormDataDeleteBefore, then
        /// unfreezes the form again and releases it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// This rebuilds the document from the loaded form, lets it adjust the form and its
        /// controls, and then puts the form into OK mode unless it is in view mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;


                // Local variables are used instead of TemporaryForm and TemporaryUdo, so a load
                // does not overwrite a form or document that a pending After handler still
                // expects.
                IMeterReading TempUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
                try
                {
                    form.Freeze(true);
                    TempUdo.LoadFromForm(form);
                    TempUdo.LoadToFormAfterLoad(form);
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, TempUdo);
                    // View mode is left untouched, so a read-only form is not switched into an
                    // editable OK state.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen and released even when loading fails, because the catch
                    // above only displays the error.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This compares FormTypeEx exactly, with case-sensitive string equality, so only
                // that form type reaches the handlers above.
                bool doesMatch = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
                return doesMatch;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
