/*
 * Runs the data-event logic of the SAP Business One task form, form type "DORBEFEN_Task": before
 * an add, update or delete it builds a task document through the factory, fills it from the form
 * and lets it prepare or veto the action, and after the action it passes the outcome to that same
 * document. Each Before handler stores the form and document in TemporaryForm and TemporaryUdo,
 * which the matching After handler reads, so a Before call must come first. Add and update keep
 * the form frozen from Before until After unfreezes and releases it. Load-after works only with
 * local objects.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using API.Documents.PlantMaintenance.Task;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh task document is created on every add, so no state carries over from an
            // earlier action.
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TASK);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception exc)
            {
                // On failure the form is unfrozen and released here, and the bubble flag is set to
                // false with the exception text, which stops the add in SAP Business One; on
                // success it stays frozen until OnFormDataAddAfter.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Errors are registered and shown instead of rethrown, so the finally block still
                // unfreezes and releases the form.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form was frozen in OnFormDataAddBefore and is released only here on the
                // success path.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TASK);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception exc)
            {
                // The same failure handling as for add: unfreeze, cancel with the exception text
                // and release the form.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                // After a successful update the document is written back to the form and the
                // checkpoint-list columns are set again from the refreshed document.
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                Form smForm = TemporaryForm;
                DataSources dataSources = smForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource oLoadCheckpointList;
                // Any exception from Item is taken to mean the "Load" user data source does not
                // exist yet, so the catch block creates it as a short number of size 5 and writes
                // the same value.
                try
                {
                    oLoadCheckpointList = userDataSources.Item("Load");
                    try
                    {
                        oLoadCheckpointList.ValueEx = "3";
                    }
                    finally
                    {
                        // Each COM wrapper fetched here is released in its own finally block, so
                        // it is freed even if setting ValueEx throws.
                        Core.DI.Tools.Memory.ReleaseComObject(oLoadCheckpointList);
                    }
                }
                catch
                {
                    UserDataSource oLoadCheckpointList1 = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        oLoadCheckpointList1.ValueEx = "3";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(oLoadCheckpointList1);
                    }
                }
                finally
                {
                    // smForm is the same object as TemporaryForm, so it is not released here; the
                    // outer finally block releases it.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
            TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TASK);
            // cancelled decides ownership: the form is released in this method only when the
            // delete is stopped, otherwise OnFormDataDeleteAfter still needs it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // A veto from the document cancels the delete with a translated message that
                // includes the task Code.
                if (TemporaryUdo.CanDelete() == false)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    cancelled = true;
                }
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
                cancelled = true;
            }
            finally
            {
                // Unlike add and update, the form is unfrozen before the delete runs, in every
                // case.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Failures from AfterDelete are only reported; the form is still unfrozen and
                // released.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A local document is used here, so loading a record never overwrites the pair shared
            // by the Before and After handlers.
            ITask temp = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TASK);
            try
            {
                form.Freeze(true);
                (temp as API.Core.UIUDOBean).LoadFromForm(form);
                (temp as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode; any other mode is set to OK mode once the
                // data has been loaded.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, temp);
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Acts as the filter for every handler in this class: it returns true only for
            // business-object events whose FormTypeEx is exactly "DORBEFEN_Task".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
