/*
 * Handles the SAP Business One form data events (add, update, delete, load) for the DORBEFEN_Task
 * form by moving data between the form and a task document created through UdoFactoryClass. Each
 * Before handler stores the current form and a new task document in TemporaryForm and
 * TemporaryUdo, freezes the form, and on success leaves it frozen. The matching After handler
 * reads those same fields, passes ActionSuccess to the document, then unfreezes and releases the
 * form. When a Before step throws or vetoes, SetBubbleEvent(false, ...) cancels the action and the
 * form is unfrozen and released at once. Load is handled in one step with local variables only.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Copies the form into the new task document (second argument true), then lets the
        /// document write back to the form before the add runs. On success the form stays frozen
        /// and held in TemporaryForm until OnFormDataAddAfter.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SR_Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On this failure path the add is cancelled with the exception text, and
                // unfreezing and releasing here undo the setup done above.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. Errors are
            // reported rather than rethrown, and the finally ends the freeze begun there.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Same setup as the add path, except that the document's LoadToFormBeforeUpdate prepares
        /// the form.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SR_Task);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After the document handles the update result, it is written back to the form and the
            // checkpoint list matrix column access is reapplied from the task.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists yet. The catch then creates it
                        // as a short number of size 5 and writes the same value "3".
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            // Each COM object obtained is released in its own finally, innermost
                            // first, whether or not the write succeeded.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // The user data source collection is released before the data sources object
                    // it came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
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

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SR_Task);
            try
            {
                // Unlike add and update, LoadFromForm is called here without the second argument.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    // Vetoes the delete with a translated message that receives the task Code. The
                    // return still runs the finally below.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // A cleared bubble event means the delete is cancelled, so the form is released
                // here. Otherwise it stays in TemporaryForm for OnFormDataDeleteAfter to release.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze set in OnFormDataDeleteBefore on the successful path.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a local form and task instead of the shared fields, so a pending Before/After
            // pair is left untouched.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITask task = UdoFactoryClass.CreateDocument("", ObjectTypes.SR_Task);
            try
            {
                form.Freeze(true);
                (task as UIUDOBean).LoadFromForm(form);
                (task as UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view is set to OK mode after loading. View mode is kept as
                // it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, task);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive string match.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for the DORBEFEN_Task form type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
