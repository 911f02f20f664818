/*
 * Handles data events for forms whose type is "DORBEFEN_Task". Before an add, update or delete, a
 * new Task document is built by the factory and filled from the form so it can prepare the form or
 * stop the action. The matching After handler then passes the outcome to that same document.
 * TemporaryForm and TemporaryUdo are set in each Before handler and read in the following After
 * handler, so every After call relies on its Before having run for the same action. The form is
 * frozen while the work runs, then unfrozen and released in the After handler, or at once when the
 * Before handler fails. Load events use local variables and finish within a single call.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Rows;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form's values into a fresh Task, then lets the Task write back to the form
        /// before the add. On success the form stays frozen and held in TemporaryForm until
        /// OnFormDataAddAfter. Any exception cancels the add with its message, and the form is
        /// unfrozen and released here so it is not left frozen.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);

                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the Task built in OnFormDataAddBefore. The finally block
        /// unfreezes and releases that form whether or not the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Works like OnFormDataAddBefore, but calls LoadToFormBeforeUpdate so the Task can prepare
        /// the form for an update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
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
        /// After the update, the Task's data is written back to the form and the checkpoint list
        /// matrix columns are set again. The form's user data source "Load" is then set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var formDataSource = TemporaryForm.DataSources;
                var userDataSources = formDataSource.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist yet. That exception goes to the catch
                    // below, which adds "Load" as a short number of size 5 and sets the same
                    // value.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        // Each COM object taken from the form is released right after use.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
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
        /// The delete is cancelled with a translated message that includes the Task's Code when
        /// CanDelete returns false. Unlike add and update, the form is unfrozen here in every case.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                if (!TemporaryUdo.CanDelete())
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise TemporaryForm
                // is still needed by OnFormDataDeleteAfter.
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
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs after a record loads, using local objects instead of the shared members, so it
        /// depends on no other handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form aForm = businessObjectInfo.CurrentForm;
            ITask aUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

            try
            {
                aForm.Freeze(true);
                (aUDO as UIUDOBean).LoadFromForm(aForm);

                (aUDO as UIUDOBean).LoadToFormAfterLoad(aForm);
                // Any mode other than view mode is reset to OK mode after the load. For example, a
                // form in update mode becomes OK mode, while view mode stays read-only.
                if (aForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    aForm.Mode = BoFormMode.fm_OK_MODE;
                }
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(aForm, aUDO);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                aForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(aForm);
            }
        }

        /// <summary>
        /// Only events from the task form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
