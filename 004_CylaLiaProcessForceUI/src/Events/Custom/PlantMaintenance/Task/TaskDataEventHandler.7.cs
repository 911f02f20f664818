/*
 * Keeps the task form and its task object in step across the add, update, delete and load data
 * events. Each Before handler freezes the form, builds a fresh task object from the factory, fills
 * it from the form, and keeps both in fields. The matching After handler then reports the outcome
 * to that same object, unfreezes the form and releases its COM reference. An exception or a
 * refusal in a Before handler cancels the event through SetBubbleEvent with a message. The load
 * handler uses locals instead and finishes within one call.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Translation = CylaLia.Core.Translations.Translation;
using UDOBean = CylaLia.ProcessForce.API.Core.UIUDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// HandleEvent limits this handler to forms of type DORBEFEN_Task.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Built in a Before handler and used again by the matching After handler, so each After
        /// handler relies on its Before handler having run first for the same action.
        /// </summary>
        [Log(AttributeExclude = true)] private ITask TemporaryUdo;
        /// <summary>
        /// Captured in a Before handler, this form stays frozen and referenced until the After
        /// handler unfreezes and releases it.
        /// </summary>
        [Log(AttributeExclude = true)] private Form TemporaryForm;

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTask);

            try
            {
                TemporaryForm.Freeze(true);

                TemporaryUdo.LoadFromForm(TemporaryForm,true);

                // This writes values back onto the form before the add is committed. On success
                // the form is left frozen, and only OnFormDataAddAfter unfreezes it.
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception Ex)
            {
                // On failure the form is unfrozen and released at once, and SetBubbleEvent(false,
                // ...) cancels the add, showing the exception text.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess tells the task object whether the add went through. Errors here
                // are only registered and displayed, not turned into a cancel through
                // SetBubbleEvent.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // This runs whether or not the call above threw, ending the freeze begun in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTask);

            try
            {
                TemporaryForm.Freeze(true);

                TemporaryUdo.LoadFromForm(TemporaryForm, true);

                // The update path follows the same flow as the add path, but uses
                // LoadToFormBeforeUpdate.
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception Ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After the result is reported, the form is refreshed from the task object and
                // access to the checkpoint list matrix columns is set again.
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                TemporaryUdo.LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);


                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                try
                {
                    // Item throws when the form has no user data source named Load. The catch then
                    // adds one as a short number of size 5, so either way the value ends up as
                    // "3".
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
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
                    // The collections are released after the inner user data source, in the
                    // reverse of the order in which they were obtained.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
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
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTask);

            try
            {
                TemporaryForm.Freeze(true);

                TemporaryUdo.LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the task Code.
                if (!TemporaryUdo.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes already in the Before handler, and the
                // form is released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess tells the task object whether the delete happened. Errors are
                // registered and displayed only.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Unlike the other handlers, load uses locals rather than the shared fields and
            // releases the form in its own finally.
            ITask udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTask);

            try
            {
                form.Freeze(true);

                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);
                // After loading, the form is put in OK mode unless it is in view mode, which is
                // left unchanged.
                if(form.Mode!=BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // Column access on the checkpoint list matrix is set from the loaded task, as in
                // the update path.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);

            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // The form is unfrozen and released even when loading threw, because nothing else
                // holds this local reference.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_Task are handled; any other form type is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        { return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            }

    }
}
