/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_Task",
 * moving values between the form and a Task document created by UdoFactoryClass. The add, update
 * and delete before-handlers store the form and a new document in the shared TemporaryForm and
 * TemporaryUdo fields, and the matching after-handlers reuse them, so each after-handler relies on
 * its before-handler having run first on the same instance. Errors in a before-handler cancel the
 * action through SetBubbleEvent with the exception message. Errors in an after-handler are
 * registered and displayed, and the stored form is then unfrozen and released.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Task")]
    partial class TaskDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Loads the form into a new document and lets it write values back before the add; on
        /// success the form stays frozen and unreleased until OnFormDataAddAfter.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created on every call, so nothing from an earlier event carries
            // over.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // Freezing suspends form redraws while values are read and written back.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception text.
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the add result to the document stored by OnFormDataAddBefore, then unfreezes and
        /// releases that form even if AfterAdd throws.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Same flow as the add handler, except the document writes back through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After an update, the document reloads the form, column access on the checkpoint list
        /// matrix is reapplied, and the "Load" user data source is set to "3".
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)this.TemporaryUdo).LoadToForm(TemporaryForm);

                // Runs after LoadToForm so that column access matches the values just written to
                // the form.
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // If this lookup throws, the catch below creates the "Load" data source,
                        // so both paths end with the value "3".
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        // Created as a short number of size 5.
                        var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition, whichever path set the value.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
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

        /// <summary>
        /// Cancels the delete with a translated message that includes the document Code when
        /// CanDelete returns false. LoadFromForm is called here without the second argument used in
        /// the add and update handlers.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm);
                if (!((IUDOBean)this.TemporaryUdo).CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike the add and update handlers, the form is unfrozen here even when the
                // delete goes ahead.
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled, either by CanDelete or
                // by an exception. Otherwise it is kept for OnFormDataDeleteAfter.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete result to the stored document, then releases the form kept by
        /// OnFormDataDeleteBefore.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Uses a local form and document instead of the shared fields, so this handler does not
        /// depend on any other handler.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITask load = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)load).LoadFromForm(form);
                ((UIUDOBean)load).LoadToFormAfterLoad(form);

                // A form in any mode other than view ends up in OK mode after loading.
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, load);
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

        /// <summary>
        /// Limits handling to forms whose FormTypeEx matches the same type string given in the
        /// EnableEvent attribute.
        /// </summary>
        [ExtremeLog(LogLevel.Debug)]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
