/*
 * Handles SAP Business One form-data events (add, update, delete and load) for the form type
 * "DORBEFEN_Task", moving values between the form and a task document made by UdoFactoryClass.
 * Each Before handler stores the current form and a fresh task in the shared TemporaryForm and
 * TemporaryUdo fields, freezes the form, and loads the task from it. The matching After handler
 * then uses those same stored objects to run the task's after-action logic, unfreezes the form and
 * releases its COM reference. For this to work, a Before handler must run before its After
 * handler. The load handler works only on local objects.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Translations;

    /// <summary>
    /// Registers the handler under the same form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Storing the form and task in shared fields lets OnFormDataAddAfter act on the same
            // objects; each new Before event overwrites them.
            TemporaryForm = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // The form stays frozen while the add runs and is unfrozen either in the catch
                // below or in OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Setting the bubble flag to false cancels the add and shows the message. The form
                // is unfrozen and released here because a cancelled action gets no After handler
                // to do it.
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                // Errors after the add are logged and shown to the user instead of being thrown.
                // The finally block still unfreezes and releases the form that was frozen in the
                // Before handler.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // As in the add path, the form stays frozen until the catch below or
                // OnFormDataUpdateAfter unfreezes it.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // After the saved task is written back to the form, column access on the
                // checkpoint list matrix is set again from the task's current state.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no user data source has this name. In that case the
                        // catch adds one (short number, size 5), so after every update the data
                        // source holds "3".
                        UserDataSource userDataSource = userDataSources.Item("Load");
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
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // The collections taken from the form are released even if setting the value
                    // fails. The form itself is released later, in the outer finally.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // If the task refuses deletion, the delete is cancelled with a translated message
                // that includes the task's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                // Any other error while loading the task also cancels the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only when the delete was cancelled. Otherwise
                // OnFormDataDeleteAfter uses TemporaryUdo and releases TemporaryForm.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                // Errors after the delete are logged and shown rather than thrown, and the finally
                // block still frees the form.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Using locals instead of the shared fields means that a load cannot overwrite the
            // form and task held between another Before and After pair.
            SAPbouiCOM.Form TemporaryFormInner = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            ITask TemporaryUdoInner = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryFormInner.Freeze(true);
                ((UIUDOBean)TemporaryUdoInner).LoadFromForm(TemporaryFormInner);
                ((UIUDOBean)TemporaryUdoInner).LoadToFormAfterLoad(TemporaryFormInner);
                // Writing the loaded values can leave the form marked as changed, so it is put
                // back into OK mode. View mode is left as it is.
                if (TemporaryFormInner.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    TemporaryFormInner.Mode = BoFormMode.fm_OK_MODE;
                }
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryFormInner, TemporaryUdoInner);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // The form is unfrozen and released in the same handler because load events have
                // no matching Before handler.
                TemporaryFormInner.Freeze(false);
                Memory.ReleaseComObject(TemporaryFormInner);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Task" are handled; events from other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
