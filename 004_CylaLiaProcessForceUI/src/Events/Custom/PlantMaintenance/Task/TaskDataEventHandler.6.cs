/*
 * Handles SAP Business One UI data events (add, update, delete and load) for forms whose type is
 * "DORBEFEN_Task", moving data between the form and a newly created Task document. Each Before
 * handler stores the current form and a new Task document in TemporaryForm and TemporaryUdo. It
 * then freezes the form and prepares or checks the data, and any failure cancels the action
 * through SetBubbleEvent with the error message. The matching After handler reuses those two
 * members, passes the outcome to the document, unfreezes the form and releases its reference, so
 * each Before call must come before its After call. Load works only on locals and leaves the form
 * in OK mode unless it is in view mode.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        /// <summary>
        /// When preparation succeeds, the form stays frozen and held in TemporaryForm until
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                // A new Task document is created for every action and replaces whatever
                // TemporaryUdo held before.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Cancels the add and shows the exception message, so the form is unfrozen and
                    // released here rather than in the After handler.
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                // Errors outside the inner block, such as from reading CurrentForm or from the
                // factory, go to the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm as left by OnFormDataAddBefore, and hands
        /// ActionSuccess to the document so it can react to the result of the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Errors are shown to the user, not rethrown, and the finally block still
                // unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same path as the add handler, but prepares the form with
        /// LoadToFormBeforeUpdate.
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
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the saved document is written back into the form, column access on the
                // checkpoint list matrix is worked out again from that document.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                // Sets the form's "Load" user data source to "3", and creates it as a short number
                // of size 5 first if it is not there yet.
                SAPbouiCOM.DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;
                try
                {
                    UserDataSource load = uds.Item("Load");
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Reached when Item throws because the source does not exist, so the source is
                    // added and then given the same value.
                    UserDataSource load = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Both data source collections are released on either path.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    // Unlike add and update, LoadFromForm is called here without the second
                    // argument.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // If the document refuses deletion, the event is cancelled with a translated
                    // message that carries the document's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, delete unfreezes the form here in every case. The
                    // form reference is released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the members left by OnFormDataDeleteBefore; that handler already unfroze the form,
        /// so the Freeze(false) here only repeats it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only locals are used here: the local TemporaryUdo hides the member of the same
                // name, so the state shared by the other handlers is neither read nor changed.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                ITask TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    form.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                    (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view mode, for example add or update, is set to OK mode,
                    // while view mode is kept.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE ;
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, TemporaryUdo);
                }
                catch (Exception e)
                {
                    // Load errors are shown, not rethrown, and the form is still unfrozen and
                    // released afterwards.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only data events of forms of type "DORBEFEN_Task" are handled.
                bool hasBeenHandled = businessObjectInfo.FormTypeEx == "DORBEFEN_Task";

                return hasBeenHandled;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
