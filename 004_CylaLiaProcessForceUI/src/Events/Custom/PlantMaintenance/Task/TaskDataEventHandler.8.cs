/*
 * Prepares and finishes the saving, updating, deleting and loading of task documents on
 * "DORBEFEN_Task" forms. For add, update and delete, each Before handler stores the current form
 * and a newly created task document in TemporaryForm and TemporaryUdo. It freezes the form and
 * moves the form data into the document. The matching After handler then reads the same two
 * fields, reports the result to the document, unfreezes the form and releases it, so each Before
 * must run ahead of its After. Load is handled separately with local variables.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a task document from the form before an add, so that OnFormDataAddAfter can reuse
        /// it through the shared fields.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    // On success the form stays frozen after this method returns; it is unfrozen
                    // only in OnFormDataAddAfter.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception E)
                {
                    // On failure the add is cancelled with the exception's message, and the form
                    // is unfrozen and released here instead.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, E.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the TemporaryUdo and TemporaryForm set by OnFormDataAddBefore and passes on
        /// whether the add succeeded. Errors are displayed rather than thrown, and the finally
        /// block ends the freeze begun in the Before step.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Same preparation as OnFormDataAddBefore, but uses the update-specific form step. The
        /// form stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception E)
                {
                    // A failed preparation cancels the update with the message and releases the
                    // form at once.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, E.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After an update, writes the document back into the form and reapplies column access on
        /// the checkpoint list matrix. It also sets the "Load" user data source to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // This runs after LoadToForm, so column access is based on the values just written
                // back.
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws if "Load" does not exist yet. The catch branch then adds it as a
                    // short number of length 5 and writes the same "3", so both paths end with the
                    // same value.
                    var load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // The collections are released in reverse order of retrieval, after the item
                    // taken from them.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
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
        /// Checks whether the task may be deleted and cancels the delete if not. Unlike add and
        /// update, the freeze ends in this method whatever the outcome.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // A refusal cancels the event with a translated message that includes the
                    // task's Code.
                    if (!TemporaryUdo.CanDelete())
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
                catch (Exception E)
                {
                    SetBubbleEvent(false, E.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The form is released here only when the delete was cancelled. Otherwise it
                    // is kept in TemporaryForm for OnFormDataDeleteAfter, which releases it.
                    if (!GetBubbleEvent())
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo from OnFormDataDeleteBefore. Errors are displayed, and the form is
        /// released in every case.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
        /// Uses its own local form and document, so it neither reads nor overwrites the fields
        /// shared by the other handler pairs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var UsedForm = businessObjectInfo.CurrentForm;
                ITask UsedUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    UsedForm.Freeze(true);
                    (UsedUdo as UIUDOBean).LoadFromForm(UsedForm);
                    (UsedUdo as UIUDOBean).LoadToFormAfterLoad(UsedForm);
                    // For example, a form in view mode stays in view mode, while any other mode is
                    // set to OK mode once the loaded data is in place.
                    if (UsedForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        UsedForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    // Column access is set after the mode change, using the document loaded from
                    // this form.
                    Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(UsedForm, UsedUdo);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    UsedForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UsedForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Task" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form type must match exactly, with the same case and no surrounding spaces.
                var result = (businessObjectInfo.FormTypeEx == "DORBEFEN_Task");
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
