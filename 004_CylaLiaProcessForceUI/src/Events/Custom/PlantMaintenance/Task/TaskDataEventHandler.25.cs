/*
 * Handles add, update, delete and load data events for forms of type "DORBEFEN_Task". Each before
 * event freezes the form, creates a Task document from the factory and fills it from the form. The
 * document and form are kept in the shared TemporaryUdo and TemporaryForm fields, so each after
 * handler depends on its before handler having run first. After handlers pass ActionSuccess to
 * that document, unfreeze the form and release its COM object. The load handler uses its own local
 * document instead.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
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
        /// On success the form is left frozen and both fields stay set, so OnFormDataAddAfter can
        /// unfreeze it and reuse the same document.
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
                // On failure the form is unfrozen here. The add is then cancelled with the
                // exception text, and the form's COM object is released in this handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// TemporaryUdo and TemporaryForm come from OnFormDataAddBefore. ActionSuccess tells the
        /// document whether the add actually succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showInStatusBar: true, ex);
            }
            finally
            {
                // This runs whether or not AfterAdd throws, so the form frozen in the before step
                // is always unfrozen and released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This follows the same pattern as the add path, except that the form is prepared through
        /// LoadToFormBeforeUpdate.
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
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After an update, the document's data is written back into the form and checkpoint-list
        /// column access is reapplied before the "Load" user data source is set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                UserDataSource dataSource;

                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch then adds it as a short number of size 5, so both paths end with
                        // its value set to "3".
                        dataSource = userDataSources.Item("Load");
                        try
                        {
                            dataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch
                    {
                        dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                finally
                {
                    // Both collection objects are released even if the lookup or the add throws,
                    // and they are released in reverse order of acquisition.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }


            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showInStatusBar: true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This checks whether the Task may be deleted. A refusal cancels the delete with a
        /// translated message built from the document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(TemporaryUdo as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", new object[] { TemporaryUdo.Code }));
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading or checking also cancels the delete, with the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike the add and update paths, the form is unfrozen here even when the delete
                // goes ahead.
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise it stays
                // referenced in TemporaryForm so OnFormDataDeleteAfter can use and release it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reuses the document filled in OnFormDataDeleteBefore and reports whether the delete
        /// succeeded.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showInStatusBar: true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// There is no paired before event here, so a local form and document are used rather than
        /// the shared fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            API.Documents.PlantMaintenance.Task.ITask Task = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                form.Freeze(true);

                (Task as UIUDOBean).LoadFromForm(form);
                (Task as UIUDOBean).LoadToFormAfterLoad(form);

                // After loading, any mode other than view mode is switched to OK mode, and view
                // mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // Column access on the checkpoint-list matrix is set from the freshly loaded
                // document.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, Task);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showInStatusBar: true, ex);
            }
            finally
            {
                // The form is always unfrozen and released, even when loading throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_Task" are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
