/*
 * Handles the data events of DORBEFEN_Task forms by moving form contents through a Task document
 * created by UdoFactoryClass. Each Before handler for add, update and delete freezes the form,
 * loads it into a new document and keeps both in TemporaryForm and TemporaryUdo. If that step
 * fails, the handler cancels the event with a message. The matching After handler reuses the
 * stored document, then unfreezes and releases the stored form, so it depends on its Before
 * handler having run for the same form. The load handler works on its own local form and document
 * instead.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
    using SAPbouiCOM;
    using System;

    /* including task data event handler in an attribute enables this particular event for data events trigger mechanism */

    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TaskDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, the form is read into the document with the extra true argument, and
        /// LoadToFormBeforeAdd then writes values back into the form before it is saved. On success
        /// the form stays frozen until OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            // A new document is created on every call and replaces whatever the previous event
            // stored.
            TemporaryUdo = UdoFactoryClass.CreateDocument(TaskForm.FormUdoType, ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // A failure cancels the add with the exception text as its message, so the form is
                // unfrozen and released here instead of being left for OnFormDataAddAfter.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// AfterAdd receives ActionSuccess, so the document is told whether the add succeeded or
        /// failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The error is registered and shown instead of rethrown, so the finally block
                // still unfreezes and releases the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors the add path, but the values are written back with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument(TaskForm.FormUdoType, ObjectTypes.Task);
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

        /// <summary>
        /// After an update, the document processes the result, reloads its values into the form and
        /// reapplies column access on the checkpoint list matrix before the grid refresh below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                #region refreshing grid

                var sources = TemporaryForm.DataSources;
                var collection = sources.UserDataSources;

                try
                {
                    // Item throws when no user data source named Load exists yet. The catch branch
                    // then creates it as a short number of size 5 and writes the same value, so
                    // "3" is set either way.
                    var loadSource = collection.Item("Load");
                    try
                    {
                        loadSource.ValueEx = "3";  //if OK: refresh the form
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                    }
                }
                catch
                {
                    var loadSource = collection.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadSource.ValueEx = "3"; //if OK: refresh the form
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                    }
                }
                finally
                {
                    // The data source objects are COM references and are released after each use,
                    // even if setting Load failed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(collection);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sources);
                }

                #endregion refreshing grid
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
        /// Before a delete, the form is read without the extra argument used for add and update.
        /// The document then decides whether the entry may be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument(TaskForm.FormUdoType, ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    // The translated refusal message is filled in with the document's Code.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also cancels the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes the form straight away; a cancelled
                // event releases the stored form here, otherwise OnFormDataDeleteAfter releases it.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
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
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After a record is loaded, the values are read from the form and written back with
        /// LoadToFormAfterLoad, and matrix column access is set. Local variables are used, so the
        /// stored fields shared by the Before and After handlers are left untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ITask udo = UdoFactoryClass.CreateDocument(TaskForm.FormUdoType, ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept as it is. Any other mode is set to OK mode after the values
                // have been written back.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is always unfrozen and released here, whether or not loading threw.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Task are handled, matching the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
