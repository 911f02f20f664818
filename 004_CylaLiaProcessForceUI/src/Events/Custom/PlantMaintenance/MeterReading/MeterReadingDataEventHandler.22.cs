/*
 * Ties the data events of the "DORBEFEN_MeterRead" form to a meter reading document that
 * UdoFactoryClass creates. Before add, update or delete, the handler stores the current form and a
 * new document in TemporaryForm and TemporaryUdo, freezes the form and loads the form's data into
 * the document. The matching after-handler reads those same fields, reports ActionSuccess to the
 * document, then unfreezes and releases the form, so each after-handler depends on its
 * before-handler having run first on this instance. Errors in a before-handler go to
 * SetBubbleEvent with false and the message, while errors in an after-handler are registered and
 * displayed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Database.Stubs.MSSQL2005.Tables;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    partial class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base() {}
        /// <summary>
        /// Passing true to LoadFromForm here and in the update path differs from the delete and
        /// load paths, which use the single-argument overload.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfPM_MeterRead);
                try
                {
                    // If these steps succeed, the form stays frozen and held until
                    // OnFormDataAddAfter unfreezes and releases it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released at once, and the exception
                    // message is passed to SetBubbleEvent with false.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Reads the TemporaryUdo and TemporaryForm stored by OnFormDataAddBefore. The finally
        /// block unfreezes and releases the form whether AfterAdd succeeds or fails.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
                finally { TemporaryForm.Freeze(false); Memory.ReleaseComObject(TemporaryForm); }
            }
            catch (Exception ex)
            { throw; }
        }
        /// <summary>
        /// Same pattern as the add path, but the document prepares the form with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfPM_MeterRead);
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
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// After AfterUpdate, the document is written back into the form before the "Load" user
        /// data source is set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    var ds = TemporaryForm.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        // Item throws when no "Load" source exists on the form, so the catch block
                        // adds one as a short number of size 5 and sets the same value "3".
                        var udsLoad = uds.Item("Load");
                        try { udsLoad.ValueEx = "3"; }
                        finally { Memory.ReleaseComObject(udsLoad); }
                    }
                    catch
                    {
                        var udsLoad = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try { udsLoad.ValueEx = "3"; }
                        finally { Memory.ReleaseComObject(udsLoad); }
                    }
                    finally
                    {
                        // The data source collections are released in the finally block whichever
                        // branch ran.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
                finally { TemporaryForm.Freeze(false); Memory.ReleaseComObject(TemporaryForm); }
            }
            catch (Exception ex){ throw; }
        }

        /// <summary>
        /// Unlike add and update, the form is always unfrozen here. It is released only when the
        /// delete is stopped, so OnFormDataDeleteAfter can still use it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfPM_MeterRead);
                // Set when CanDelete returns false or loading throws. The finally block reads it
                // to decide whether to release the form.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // When CanDelete fails, the document's ErrorDescription is passed to
                    // SetBubbleEvent instead of an exception message.
                    if (!TemporaryUdo.CanDelete())
                    { cancelled = true; SetBubbleEvent(false, TemporaryUdo.ErrorDescription); }
                }
                catch (Exception ex){ cancelled = true; SetBubbleEvent(false, ex.Message); }
                finally{ TemporaryForm.Freeze(false); if (cancelled) Memory.ReleaseComObject(TemporaryForm); }
            }
            catch (Exception ex){ throw; }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
                finally { TemporaryForm.Freeze(false); Memory.ReleaseComObject(TemporaryForm); }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Uses a local document and form reference instead of the shared fields, so a pending add,
        /// update or delete keeps its stored state.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IMeterReading MeterReading = UdoFactoryClass.CreateDocument("", ObjectTypes.pfPM_MeterRead);
                try
                {
                    form.Freeze(true);
                    (MeterReading as UIUDOBean).LoadFromForm(form);
                    (MeterReading as UIUDOBean).LoadToFormAfterLoad(form);
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, MeterReading);
                    // A form in view mode stays in view mode; any other mode is set to OK mode
                    // after the load.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events whose FormTypeEx exactly matches the form type named in the
                // EnableEvent attribute are handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            }
            catch (Exception ex) { throw; }
        }        
    }
}
