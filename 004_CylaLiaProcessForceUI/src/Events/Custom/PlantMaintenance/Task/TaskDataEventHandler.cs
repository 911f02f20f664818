/*
 * Handles the data events of DORBEFEN_Task forms by passing form values through a Task document
 * that UdoFactoryClass creates. The add, update and delete Before handlers each store the current
 * form and a new Task in the inherited TemporaryForm and TemporaryUdo fields, freeze the form and
 * load it into the Task. The matching After handlers reuse those two fields, so each Before call
 * must come before its After call. After handlers pass ActionSuccess to the Task, show and
 * register errors instead of rethrowing, unfreeze the form and release its COM reference. Load
 * uses only local variables.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These two fields carry the form and Task from this Before handler to
            // OnFormDataAddAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // On success the form stays frozen here; OnFormDataAddAfter unfreezes it and
                // releases TemporaryForm.
                TemporaryForm.Freeze(true);
                var udoBean = (TemporaryUdo as UIUDOBean);
                udoBean.LoadFromForm(TemporaryForm, true);
                udoBean.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // A failure cancels the add with the exception message, so the form is unfrozen
                // and released here.
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors are shown and registered rather than thrown, and the finally block still
                // unfreezes and releases the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and Task are kept in the shared fields for OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // The form stays frozen until OnFormDataUpdateAfter unless loading throws.
                TemporaryForm.Freeze(true);
                var udoBean = (TemporaryUdo as UIUDOBean);
                udoBean.LoadFromForm(TemporaryForm, true);
                udoBean.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // A failure cancels the update with the exception message and cleans up here.
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Column access on the checkpoint list matrix is set again because LoadToForm has
                // just rewritten the form's values.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var ds = TemporaryForm.DataSources;
                var userDataSources = ds.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" user data source exists yet, and the catch
                        // below then creates it, so the value ends up as "3" on either path.
                        var uds = userDataSources.Item("Load");
                        try
                        {
                            uds.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        }
                    }
                    catch
                    {
                        // The new source is a short number of length 5.
                        var uds = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uds.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        }
                    }
                }
                finally
                {
                    // The collection is released before the DataSources object it came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the Task's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, with its message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only when the delete was cancelled; otherwise
                // OnFormDataDeleteAfter still uses it and releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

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
                // The form is unfrozen again even though the Before handler already did so.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Local variables are used here rather than the shared fields, since no later handler
            // needs this form or Task.
            ITask task = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                (task as UIUDOBean).LoadFromForm(form);
                (task as UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad writes values, the form is set to OK mode unless it is
                // in view mode, which is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // Column access on the checkpoint list matrix follows the loaded Task's state.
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Task reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
