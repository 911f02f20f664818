/*
 * Handles SAPbouiCOM form-data events for the meter-reading form type, pairing each add, update or
 * delete "before" event with its "after" event through the inherited TemporaryForm and
 * TemporaryUdo fields. Each Before handler captures the current form, creates a fresh
 * meter-reading document, freezes the form and lets the document read the form data; the matching
 * After handler reports the outcome to that same document, then unfreezes and releases the form. A
 * failure in a Before handler cancels the action with SetBubbleEvent(false, message). The
 * load-after handler uses only locals, so it shares no state with the others.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The attribute registers this handler for the same form type string that HandleEvent compares
    /// against, so the two values have to stay identical.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log]
        public MeterReadingDataEventHandler()
        { }
        /// <summary>
        /// Starts the add: on success the form stays frozen and is unfrozen and released only in
        /// OnFormDataAddAfter, so the two handlers run as a pair.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created on every Before event, so each action works on a fresh
                // instance rather than state left from an earlier add, update or delete.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                try
                {
                    // Freezing suspends form redraws while LoadFromForm copies the form's values
                    // into the document, after which LoadToFormBeforeAdd is given the same form.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    // Passing false cancels the add and shows the exception message; the form has
                    // already been unfrozen and released above, so nothing stays frozen.
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Tells the document whether the add succeeded through ActionSuccess; errors are shown to
        /// the user, not rethrown, and the finally block unfreezes and releases the form left
        /// frozen by OnFormDataAddBefore.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Mirrors OnFormDataAddBefore but prepares the form with LoadToFormBeforeUpdate, and again
        /// hands the frozen form over to OnFormDataUpdateAfter.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After AfterUpdate, the document reloads the form and the user data source "Load" is set
        /// to "3" before the form is unfrozen and released.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                var dataSrc = TemporaryForm.DataSources;
                var dataSources = dataSrc.UserDataSources;
                try
                {
                    // Item throws when the form has no user data source named "Load", so the catch
                    // below creates it as a short number of size 5 and sets the same value; an
                    // existing source is simply overwritten.
                    var loadSourceBtn = dataSources.Item("Load");
                    try
                    {
                        loadSourceBtn.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSourceBtn);
                    }
                }
                catch (Exception)
                {
                    // If this Add also fails, the exception reaches the outer catch, which
                    // displays it, and the finally blocks still release the COM objects and the
                    // form.
                    var loadSourceBtn = dataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadSourceBtn.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSourceBtn);
                    }
                }
                finally
                {
                    // The user data sources collection is released before its parent DataSources
                    // object, whichever of the two paths above ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSrc);
                }

            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Unlike add and update, the delete check calls LoadFromForm without the second true
        /// argument and asks the document CanDelete; a refusal cancels the delete with the
        /// document's ErrorDescription.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                // Records whether the delete was stopped, so the finally block knows whether to
                // release the form now or leave it for OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    cancelled = true;
                }
                finally
                {
                    // The delete path unfreezes in its Before handler on every outcome; the form
                    // is released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the delete outcome to the document; the form was already unfrozen in
        /// OnFormDataDeleteBefore, so the main cleanup here is releasing the form captured there.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Runs after a record loads into the form and works only on a local form and document, so
        /// it neither reads nor changes TemporaryForm or TemporaryUdo.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                IMeterReading meterReads = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                try
                {
                    frm.Freeze(true);
                    (meterReads as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    (meterReads as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(frm);
                    // Applies control settings from the loaded document to the form through the
                    // static UISetFormControls.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(frm, meterReads);
                    // A form in view mode keeps that mode; any other mode, such as add or update,
                    // is switched to OK mode, the mode for a record with no pending changes.
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are shown, not rethrown, and the finally block still unfreezes
                    // and releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    frm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals this string exactly; C# string equality is
        /// ordinal and case-sensitive, so "dorbefen_meterread" would not match.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_MeterRead" are handled, matching the EnableEvent
                // attribute.
                var Result = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";

                return Result;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
