/*
 * Handles the add, update, delete and load data events of inspection reading forms by moving data
 * between the form and a document object created by UdoFactoryClass. Each "before" handler stores
 * the current form and a new document in the shared TemporaryForm and TemporaryUdo fields, freezes
 * the form and loads the form's data into the document. The matching "after" handler reuses those
 * two fields, passes the action's success flag to the document, then unfreezes and releases the
 * form, so a before call must come first. A failure in a before handler cancels the event with its
 * message, while a failure in an after handler is only registered and displayed. The load handler
 * uses local variables and does not touch the shared fields.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        /// <summary>
        /// Prepares the document for an add and leaves the form frozen on success, so that
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // This call and the cast run before the try block, so an exception here escapes the
            // method without SetBubbleEvent being called.
            TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.INSPECTION_READING);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen and released here, because the after handler may
                // not run once the event is cancelled.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                // Passing false cancels the add and shows the exception message.
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Finishes the add using the document and form saved by OnFormDataAddBefore; it runs
        /// whether the add succeeded or failed, and ActionSuccess tells which.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The error is not rethrown, so the finally block still unfreezes and releases the
                // form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, but uses the before-update step, and leaves the form frozen
        /// for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.INSPECTION_READING);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Besides finishing the update, this writes the document back to the form and sets the
        /// form's "Load" user data source to 3.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" source exists yet; the catch below then creates
                    // it as a short number of size 5 and sets the same value.
                    var userDataSource = userDataSources.Item("Load");
                    try { userDataSource.ValueEx = 3.ToString(); }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource); }
                }
                catch
                {
                    var newUserDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try { newUserDataSource.ValueEx = 3.ToString(); }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newUserDataSource); }
                }
                finally
                {
                    // The collections are released in reverse order of how they were obtained,
                    // whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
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

        /// <summary>
        /// Loads the form into the document and asks it whether the delete may proceed; a false
        /// answer cancels the event with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.INSPECTION_READING);
            // Tracks cancellation, so the form is released here only when the event is stopped;
            // otherwise OnFormDataDeleteAfter still needs it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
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
                // Unlike add and update, the form is unfrozen here even when the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete result to the document created in OnFormDataDeleteBefore, then
        /// unfreezes and releases the saved form.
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form: it fills a document from the form, lets it
        /// adjust the form, and sets its controls.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            var Udo = (IInspectionReading)UdoFactoryClass.CreateDocument("",
                CylaLia.ProcessForce.API.Core.ObjectTypes.INSPECTION_READING);
            try
            {
                Form.Freeze(true);
                (Udo as UIUDOBean).LoadFromForm(Form);
                (Udo as UIUDOBean).LoadToFormAfterLoad(Form);
                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(Form, Udo);
                // Any mode other than view mode, such as update mode caused by the document
                // writing to the form, is reset to OK mode.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    Form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// This handler acts only on events from forms of type DORBEFEN_InspRead.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == operator makes an exact, case-sensitive comparison of the form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
