/*
 * Handles data events for the task form. Before an add, update or delete, a fresh task document is
 * built, loaded from the frozen form, and allowed to adjust the form or veto the action. After the
 * action, the success flag goes back to that same document, and the form is unfrozen and released.
 * An update also writes the document back to the form, resets column access on the checkpoint list
 * matrix, and sets a "Load" user data source. Loads work on local objects only, and HandleEvent
 * limits the handler to one form type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    partial class TaskDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Event handler for the "DORBEFEN_Task" form. The Before handlers store the form and task
        /// document in TemporaryForm and TemporaryUdo, and the matching After handler reads them,
        /// so each After event depends on its Before event having run first.
        /// </summary>
        [Log]
        public TaskDataEventHandler()
        {
        }

        /// <summary>
        /// On success the form stays frozen and unreleased, so OnFormDataAddAfter must finish both.
        /// LoadFromForm gets true as its second argument here and in the update path, but not in
        /// the delete or load paths.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean ).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean ).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
               
                // A failure cancels the add with the exception text, so the form is unfrozen and
                // released here rather than in the After handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
          

            
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the document whether the add was committed. The finally block
            // runs even when AfterAdd throws, so the form frozen in OnFormDataAddBefore is
            // unfrozen and released.
            try
            {
               (TemporaryUdo as UIUDOBean ).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message,true,e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Follows the same pattern as the add path, with LoadToFormBeforeUpdate in place of
        /// LoadToFormBeforeAdd.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean ).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean ).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
            
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (TemporaryUdo as UIUDOBean ).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean ).LoadToForm(TemporaryForm);
                // Runs after LoadToForm so the column access is worked out from the refreshed
                // document that is passed in.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when the form has no user data source named "Load". The catch
                    // below treats that as missing and creates it as a short number of size 5, so
                    // either branch ends with the value "3".
                    var loadMode = userDataSources.Item($"Load");
                    try
                    {
                        loadMode.ValueEx = "3";
                    }
                    finally
                    {
                        // Each COM object fetched here is released in its own finally, so a failed
                        // assignment does not keep it alive.
                        Memory.ReleaseComObject(loadMode);
                    }
                }
                catch
                {
                    var loadMode = userDataSources.Add($"Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadMode.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadMode);
                    }
                }
                finally
                {
                    // These are released after the Item/Add branches, whichever one ran and
                    // whether or not it threw.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form frozen in OnFormDataUpdateBefore is unfrozen and released even if any
                // step above failed.
                TemporaryForm.Freeze(false);
        
                Memory.ReleaseComObject(TemporaryForm);
            }
            
        }
        /// <summary>
        /// Runs before a delete. CanDelete returning false cancels the delete with a translated
        /// message that includes the task code. When the delete goes ahead, this path does not
        /// release the form, because OnFormDataDeleteAfter still uses it.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean ).LoadFromForm(TemporaryForm);
                // CanDelete is asked of the document just loaded from the form. Returning still
                // runs the finally, which unfreezes the form and, because the bubble flag is now
                // false, releases it.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false,Translation.GetTranslatedMessage(@"DORBEFEN_Task_CannotDeleteThisEntry",TemporaryUdo.Code));
                    return;
                }
            }
            catch (Exception e)
            {
                // A failure while loading or checking also cancels the delete, and the form is
                // released in the finally for the same reason.
                SetBubbleEvent(false,e.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean ).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call repeats
                // that. The release here frees the form that the Before handler kept.
                TemporaryForm.Freeze(false);
        
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Uses locals rather than TemporaryForm and TemporaryUdo, so a load does not overwrite
            // the shared objects a pending Before/After pair relies on.
            var form = businessObjectInfo.CurrentForm;
            ITask taskDocumentType =
                UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                (taskDocumentType as UIUDOBean ).LoadFromForm(form);
                (taskDocumentType as UIUDOBean ).LoadToFormAfterLoad(form);
                // Any mode except view becomes OK mode; a form in update mode after the load, for
                // example, ends in OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, taskDocumentType);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
                // An exact, case-sensitive match on the form type string; events from any other
                // form are skipped.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            
        }
    }
}
