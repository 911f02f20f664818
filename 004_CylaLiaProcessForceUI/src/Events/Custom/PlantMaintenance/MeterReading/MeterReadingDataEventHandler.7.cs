/*
 * Drives a meter reading document object through the add, update, delete and load data events of
 * forms of type "DORBEFEN_MeterRead". Each "before" handler stores the current form in
 * TemporaryForm and a new meter reading object in TemporaryUdo, freezes the form and copies the
 * form's data into the object. The matching "after" handler reuses those two shared fields: it
 * passes ActionSuccess to the object, then unfreezes and releases the form. A before call must
 * therefore come before its after call on the same instance. The load handler keeps its form and
 * object in locals instead, and HandleEvent filters events by form type.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SettingsEngine;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    partial class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
            : base()
        { }

        /// <summary>
        /// On success the form is left frozen and unreleased so OnFormDataAddAfter can finish with
        /// it. If loading fails, the form is unfrozen and released at once, and false with the
        /// exception message goes to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.HIST_METERREADING);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception except)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, except.Message);
                }
            }
            finally
            { }
        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. The finally
        /// unfreezes and releases the form even when AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception except)
            {
                ExceptionHandler.RegisterErrorAndDisplay(except.Message, true, except);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same flow as OnFormDataAddBefore, except the object writes back to the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.HIST_METERREADING);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception except)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, except.Message);
                }
            }
            finally
            { }
        }

        /// <summary>
        /// After AfterUpdate, LoadToForm writes the object's state back into the still-frozen form,
        /// and the user data source "Load" is then set to 3.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var sboForm = TemporaryForm.DataSources;
                var Sources = sboForm.UserDataSources;
                try
                {
                    // Item throws when the form has no user data source named "Load". The catch
                    // then creates it as a short number of size 5 and sets the same value, so
                    // "Load" holds 3 on either path.
                    var intItem = Sources.Item("Load");
                    try
                    {
                        intItem.ValueEx = "3";
                    }
                    finally
                    {
                        // Each COM wrapper is released in a finally so the release still happens
                        // if setting ValueEx throws.
                        Memory.ReleaseComObject(intItem);
                    }
                }
                catch
                {
                    var intItem = Sources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,5);
                    try
                    {
                        intItem.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(intItem);
                    }
                }
                finally
                {
                    // Runs after both the lookup path and the create path, so the collections are
                    // released exactly once either way.
                    Memory.ReleaseComObject(Sources);
                    Memory.ReleaseComObject(sboForm);
                }
            }
            catch (Exception except)
            {
                ExceptionHandler.RegisterErrorAndDisplay(except.Message, true, except);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this unfreezes the form in its own finally. It releases the form
        /// only when the delete was refused or failed; otherwise TemporaryForm is kept for
        /// OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.HIST_METERREADING);
                // Set when CanDelete returns false, which reports ErrorDescription, and also when
                // any step throws.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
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
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            finally
            { }
        }

        /// <summary>
        /// Calls Freeze(false) again even though OnFormDataDeleteBefore already unfroze the form.
        /// It then releases the form kept from the before step.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception except)
            {
                ExceptionHandler.RegisterErrorAndDisplay(except.Message, true, except);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

            }
        }

        /// <summary>
        /// The local TemporaryUdo hides the shared field, so loading neither reads nor overwrites
        /// state left by the add, update or delete handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sboForm = businessObjectInfo.CurrentForm;
                IMeterReading TemporaryUdo = ((IMeterReading)(UdoFactoryClass.CreateDocument("", ObjectTypes.HIST_METERREADING)));
                try
                {
                    sboForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(sboForm);
                    (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(sboForm);
                    // Adjusts the form's controls from the freshly loaded object after its data
                    // has been written to the form.
                    API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(sboForm, TemporaryUdo);

                    // A form in view mode keeps that mode; every other mode is set to OK mode once
                    // the load has finished.
                    if (sboForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        sboForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception except)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(except.Message, true, except);

                }
                finally
                {
                    // Unfreezes and releases the form whether or not loading threw; errors are
                    // only displayed, not passed to SetBubbleEvent.
                    sboForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(sboForm);
                }
            }
            finally
            { }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var retVal = false;
            try
            {
                // Only events from forms of type "DORBEFEN_MeterRead" are handled; any other form
                // type yields false.
                retVal = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            }
            finally
            {
            }
            return retVal;
        }
    }
}
