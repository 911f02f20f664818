/*
 * Keeps the Task form and a Task document object in step around the form's add, update, delete and
 * load data events. Each Before handler creates a fresh document through the factory, reads the
 * current form into it and freezes the form. It stores the form and the document in the
 * TemporaryForm and TemporaryUdo fields. The matching After handler then passes the outcome to
 * that same document, unfreezes the form and releases its COM reference, so a Before call must
 * precede its After call. Failures in a Before step cancel the action through SetBubbleEvent,
 * loading works on locals only, and HandleEvent limits all of this to the Task form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.AddOn;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Res;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using SAPbouiCOM;
using System;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Validation;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    partial class TaskDataEventHandler: ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form and document are held in fields so that OnFormDataAddAfter works on the
                // same instances; any later Before call overwrites them.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    // On success the form stays frozen here; OnFormDataAddAfter unfreezes and
                    // releases it.
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Any failure while loading or preparing the form cancels the add with the
                    // exception message, and the form is unfrozen and released at once.
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                // Failures outside the inner block, such as reading the form or creating the
                // document, reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // ActionSuccess tells the document whether the add was actually saved, so it
                    // is called for both outcomes.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors are logged and shown instead of rethrown, so the finally below still
                    // runs and nothing escapes to the caller.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Undoes the freeze left in place by OnFormDataAddBefore.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    // As on the add path, the form stays frozen on success until
                    // OnFormDataUpdateAfter unfreezes it.
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Cancels the update with the exception message and releases the form
                    // immediately.
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // After the update the form is refilled from the document, and the column
                    // access of the checkpoint list matrix is recomputed from it.
                    TemporaryUdo.LoadToForm(TemporaryForm);
                                        TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                    var ds = TemporaryForm.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when the form has no user data source named Load. The
                            // catch below then adds it as a short number of length 5 and sets the
                            // same value, so either way Load ends as "3".
                            var loadUds = uds.Item("Load");
                            try
                            {
                                loadUds.ValueEx = "3";
                            }
                            finally
                            {
                                // Each COM wrapper fetched here is released in its own finally,
                                // even when setting the value fails.
                                Memory.ReleaseComObject(loadUds);
                            }
                        }
                        catch
                        {
                            var loadUds = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                loadUds.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(loadUds);
                            }
                        }
                    }
                    finally
                    {
                        // The collections are released only after the Load data source taken from
                        // them has been released.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }


                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezes the form frozen by OnFormDataUpdateBefore, whether or not the
                    // steps above succeeded.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    TemporaryForm.Freeze(true);
                    // Unlike add and update, no second argument is passed when loading the
                    // document for a delete.
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    // If the document refuses deletion, the delete is cancelled with a translated
                    // message that carries the task's code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception e)
                {
                    // Errors while loading or checking also cancel the delete.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike the add and update paths, the form is unfrozen here on every outcome.
                    // It is released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // Uses the document stored by OnFormDataDeleteBefore and tells it whether the
                    // delete succeeded.
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // Releases the form that OnFormDataDeleteBefore kept when the delete was
                    // allowed to go ahead.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form Form = businessObjectInfo.CurrentForm;
                // This local shadows the TemporaryUdo field, so loading leaves the state shared by
                // the add, update and delete handlers untouched.
                var TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    Form.Freeze(true);
                    TemporaryUdo.LoadFromForm(Form);
                    TemporaryUdo.LoadToFormAfterLoad(Form);
                    // A form in view mode keeps that mode. Any other mode, for example add or
                    // update, is set to OK mode once the loaded data is on the form.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    // Column access of the checkpoint list matrix is set from the freshly loaded
                    // document, as on the update path.
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(Form, TemporaryUdo);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                    // The form was taken from the event info here, so it is unfrozen and released
                    // within this handler.
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only events from forms of type "DORBEFEN_Task" are handled; all others are ignored.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_Task");
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
