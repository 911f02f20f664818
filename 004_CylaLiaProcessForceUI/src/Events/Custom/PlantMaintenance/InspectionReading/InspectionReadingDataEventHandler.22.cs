/*
 * Keeps an Inspection Reading form and its document object in step while a record is added,
 * updated, deleted or loaded. Each before-handler stores the form and a new document object in
 * TemporaryForm and TemporaryUdo, freezes the form and copies the form's values into that object.
 * The matching after-handler reuses the same pair, reports whether the action succeeded, then
 * unfreezes and releases the form. So a before-handler must run before its after-handler, and a
 * cancelled before-step releases the form itself. Data loading is handled on its own with local
 * variables.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form, reads its values into a new document object and lets that object write
        /// back to the form before the add is saved. The form stays frozen until OnFormDataAddAfter
        /// unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Kept in a field rather than a local so that OnFormDataAddAfter can pass the add
                // result to this same object.
                TemporaryUdo = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspection_Reading));

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen, the add is cancelled with the error text,
                    // and the stored form is released here.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception error)
            {
                throw;
            }

        }
        /// <summary>
        /// Passes the add result to the object created in OnFormDataAddBefore, then ends the freeze
        /// that the before-step started.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than rethrown, and the finally block still
                // unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Works like OnFormDataAddBefore, but the document object prepares the form for an update
        /// instead of an add.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspection_Reading));

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the update result, reloads the form from the document object, and sets the
        /// "Load" user data source to "3", creating that source if the form lacks it.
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
                    // Item throws when no source with this name exists, which sends control to the
                    // catch block below.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    // The source is created as a short number of size 5 and given the same value
                    // as in the try block, so both paths leave the form in the same state.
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
                    // Releases the collection objects on both paths, whether the source was found
                    // or created.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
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
        /// <summary>
        /// Cancels the delete when the document object refuses it or loading fails. Unlike add and
        /// update, the form is unfrozen here on every path, but it is released only when the delete
        /// is cancelled, so OnFormDataDeleteAfter can still use it otherwise.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspection_Reading));

                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        // The document object's own ErrorDescription becomes the message shown
                        // with the cancellation.
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }
        /// <summary>
        /// Passes the delete result to the object created in OnFormDataDeleteBefore, then unfreezes
        /// and releases the stored form.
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
        /// Uses local variables instead of the shared fields, because loading has no matching
        /// before-step that would need to share them.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            var form = businessObjectInfo.CurrentForm;
            IInspectionReading temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspection_Reading);


            try
            {
                form.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Sets up the form controls from the loaded document before the form mode is
                // changed.
                InspectionReading.UISetFormControls(form, temporaryUdo);
                // A form in view mode is left as it is. In any other mode it is set to OK mode, so
                // the newly loaded record does not appear to have unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
            }
            catch (Exception error)
            {
                throw;
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Restricts this handler to events from forms of type DORBEFEN_InspRead.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception error)
            {
                throw;
            }
        }
    }
}
