/*
 * Runs business logic for the "DORBEFEN_Task" form around add, update, delete and load by building
 * a Task document, filling it from the form and passing it back to the form. Each before handler
 * stores the current form and a new Task document in the shared TemporaryForm and TemporaryUdo
 * fields. The matching after handler reads those fields, so a before handler must run before its
 * after handler. The form is frozen in the before step and unfrozen and released in the after
 * step. If a before step fails, it cancels the action through SetBubbleEvent(false, message).
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler() { }

        /// <summary>
        /// Fills the Task document from the form and writes prepared values back before the add. On
        /// success the form stays frozen and held, and OnFormDataAddAfter later unfreezes and
        /// releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the add is cancelled with the exception message. The form is unfrozen
                // and released here so it is not left frozen.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess so the document can also react to a failed add. The finally
        /// unfreezes and releases the form captured in OnFormDataAddBefore whatever the outcome.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }

            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore but calls LoadToFormBeforeUpdate. The
        /// frozen form is handed on to OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // Runs after the document has been written back to the form, so the checkpoint
                // list matrix column access is based on the updated data.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when the form has no "Load" user data source. The outer catch
                    // then adds one (short number, length 5), so either path ends with the value
                    // "3".
                    var current = userDataSources.Item("Load");
                    try
                    {
                        current.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(current);
                    }
                }
                catch
                {
                    // Reached only when the lookup above throws. The new data source gets the same
                    // value, and this object is released in its own finally.
                    var current = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        current.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(current);
                    }
                }
                finally
                {
                    // Runs after either branch so both COM wrappers are released even if setting
                    // the value fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Loads only the form values (no second argument, unlike add and update) and cancels the
        /// delete with a translated message containing the Code when CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezes in every case. The form is released here only when the delete was
                // cancelled; otherwise it stays held for OnFormDataDeleteAfter, which calls
                // Freeze(false) again and releases it.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document and then releases the form kept by
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document instead of the shared fields, so it does not depend on
        /// any before handler. It releases its own form in the finally.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITask docTemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                (docTemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (docTemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // A form loaded in view mode stays read-only. Any other mode, for example update
                // mode set while the form was filled, is reset to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // Runs after the mode is set so the checkpoint list matrix column access reflects
                // the loaded document.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, docTemporaryUdo);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Task" are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
