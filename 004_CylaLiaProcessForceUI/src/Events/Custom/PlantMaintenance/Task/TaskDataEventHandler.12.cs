/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_Task" by passing add, update,
 * delete and load through a Task document that UdoFactoryClass creates. Each before-handler stores
 * the current form and a new document in TemporaryForm and TemporaryUdo, freezes the form and
 * copies the form's data into the document. The matching after-handler reads that shared state,
 * calls the document's After method with the action's result, then unfreezes and releases the
 * form. This means each after-handler depends on its before-handler having run first. Errors in
 * before-handlers cancel the action through SetBubbleEvent, while errors in after-handlers are
 * only reported through ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
    using BoDataType = SAPbouiCOM.BoDataType;
    using BoFormMode = SAPbouiCOM.BoFormMode;
    using PForm = SAPbouiCOM.Form;
    using Tools = CylaLia.Core.DI.Tools;

    [EnableEvent("DORBEFEN_Task")]
    partial class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {
        }

        /// <summary>
        /// On success the form stays frozen and held, and OnFormDataAddAfter unfreezes and releases
        /// it. On an exception this handler unfreezes the form, cancels the add with the
        /// exception's message and releases the form itself.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Each add, update or delete replaces whatever document an earlier event left in
            // TemporaryUdo.
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Task);

            try
            {
                TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo and TemporaryForm set in OnFormDataAddBefore, and ActionSuccess
        /// tells AfterAdd whether the add succeeded. The finally block unfreezes and releases the
        /// form even when AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Follows the same pattern as OnFormDataAddBefore: it freezes the form and keeps it held
        /// for OnFormDataUpdateAfter, or unfreezes it, cancels and releases it here on failure.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Task);

            try
            {
                TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is written back into the form, access to the checkpoint
        /// list columns is applied again, and the user data source "Load" is set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var src = TemporaryForm.DataSources;
                var uds = src.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when "Load" does not exist yet, so the catch creates it as a
                        // short number of size 5 and sets the same value.
                        var x = uds.Item("Load");
                        try
                        {
                            x.ValueEx = "3";
                        }
                        finally
                        {
                            Tools.Memory.ReleaseComObject(x);
                        }
                    }
                    catch
                    {
                        var x = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            x.ValueEx = "3";
                        }
                        finally
                        {
                            Tools.Memory.ReleaseComObject(x);
                        }
                    }
                }
                finally
                {
                    // Releases the COM wrappers for the data source collections that were taken
                    // above, in reverse order.
                    Tools.Memory.ReleaseComObject(uds);
                    Tools.Memory.ReleaseComObject(src);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Task);

            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, delete always unfreezes here, but the form is released
                // here when the delete is cancelled, else in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the state from OnFormDataDeleteBefore. That method has already unfrozen the form,
        /// so the Freeze(false) here repeats it, and the form is released here.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
        /// Unlike the other handlers, this one works on the locals f and Udo instead of the shared
        /// fields, so it leaves TemporaryForm and TemporaryUdo unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            PForm f = businessObjectInfo.CurrentForm;
            ITask Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Task);

            try
            {
                f.Freeze(true);
                (Udo as UIUDOBean).LoadFromForm(f);
                (Udo as UIUDOBean).LoadToFormAfterLoad(f);
                // A form in view mode keeps that mode. Any other mode is set to OK mode once the
                // loaded data has been pushed to the form.
                if (f.Mode != BoFormMode.fm_VIEW_MODE)
                    f.Mode = BoFormMode.fm_OK_MODE;
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(f, Udo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                f.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
            }
        }

        /// <summary>
        /// Accepts only forms whose FormTypeEx equals "DORBEFEN_Task", the same identifier given to
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Task");
        }
    }
}
