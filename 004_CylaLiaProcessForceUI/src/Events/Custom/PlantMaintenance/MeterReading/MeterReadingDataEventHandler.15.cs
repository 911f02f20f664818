/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_MeterRead,
 * moving data between the form and a meter-reading document created by UdoFactoryClass. Each
 * Before handler stores the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo fields. The matching After handler reads those fields, so each After must follow
 * its own Before. A failing Before unfreezes the form, releases it and cancels the action with the
 * error text through SetBubbleEvent(false, ...). The load handler uses only local variables and
 * shares no state with the other handlers.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal partial class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {
        }

        /// <summary>
        /// Fills the document from the form and lets it prepare the form before the add. On success
        /// the form stays frozen so that OnFormDataAddAfter can unfreeze and release it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // The add is cancelled here, so the form is unfrozen and released at once, and the
                // exception message becomes the cancel reason.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess is passed on so the document can react to whether the add went
                // through. Errors are reported and not rethrown, so the finally block still
                // unfreezes and releases the form.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Same steps as the add path, except that LoadToFormBeforeUpdate prepares the form for the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After the document's update step, its data is written back to the form before
                // the Load flag is set.
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                TemporaryUdo.LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // The user data source Load is set to "3". Item is tried first, and if it
                        // throws, the source is created instead as a short number of size 5, so
                        // the value is set whether or not the form already had it.
                        var refreshSource = userDataSources.Item("Load");
                        try
                        {
                            refreshSource.ValueEx = "3";
                        }
                        finally
                        {
                            // Each COM wrapper taken here is released in a finally block, the
                            // inner ones before their parent collections.
                            Memory.ReleaseComObject(refreshSource);
                        }
                    }
                    catch
                    {
                        var refreshSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            refreshSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(refreshSource);
                        }
                    }
                }
                finally
                {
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
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            // cancelled decides who releases the form. When the delete goes ahead,
            // OnFormDataDeleteAfter releases it. When the delete is cancelled, it is released
            // here.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // A false CanDelete cancels the delete and uses the document's own
                // ErrorDescription as the message.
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
                // Unlike add and update, the form is unfrozen here in every case, so it is not
                // frozen while the delete runs.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterDelete gets ActionSuccess. Errors are only reported, so the finally block
                // still releases the form kept by OnFormDataDeleteBefore.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var SapForm = businessObjectInfo.CurrentForm;
            // A local form and document are used here, so this handler neither reads nor changes
            // TemporaryForm or TemporaryUdo.
            API.Documents.PlantMaintenance.MeterReading.IMeterReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            try
            {
                SapForm.Freeze(true);
                udo.LoadFromForm(SapForm);
                udo.LoadToFormAfterLoad(SapForm);
                // UISetFormControls receives the form together with the document only after the
                // loaded values have been written to the form.
                API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(SapForm, udo);
                // A form in view mode keeps that mode, and any other mode is set to OK. For
                // example, a form in add mode ends in OK mode after the load.
                if (SapForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    SapForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                SapForm.Freeze(false);
                Memory.ReleaseComObject(SapForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly equals DORBEFEN_MeterRead are handled. The
            // string comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
