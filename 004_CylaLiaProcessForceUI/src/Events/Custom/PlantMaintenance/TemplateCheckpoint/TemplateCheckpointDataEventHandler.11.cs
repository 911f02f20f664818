/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_TempCheck" form through a
 * document object made by UdoFactoryClass. Each Before handler stores the form and a new document
 * in the shared TemporaryForm and TemporaryUdo members, freezes the form and copies its data into
 * the document. The matching After handler reuses those members, hands the document the action's
 * success flag, unfreezes the form and releases it. A Before call must therefore come before its
 * After call on the same instance. Load is handled on its own with local variables.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {

        public TemplateCheckpointDataEventHandler(): base() { }
        /// <summary>
        /// On success the form is left frozen and held in TemporaryForm, because OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTempCheck);
            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // A false bubble flag stops the add, and the exception text is passed along with
                // it.
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Depends on TemporaryForm and TemporaryUdo set by OnFormDataAddBefore. Errors are shown
        /// to the user rather than rethrown, and the finally block unfreezes and releases the form
        /// whether AfterAdd fails or not.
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
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps as the add path but calls LoadToFormBeforeUpdate and does not
        /// call SetControls. On failure the update is cancelled and the form is released at once.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTempCheck);
            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document writes its values back into the form. The user data
        /// source "Load" is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // When the "Load" lookup throws, the catch block creates the source as a
                        // short number of size 5 and sets the same value.
                        var ds = userDataSources.Item("Load");
                        try
                        {
                            ds.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    {
                        var ds = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            ds.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                finally
                {
                    // These COM wrappers are released in the inner finally, so they are freed even
                    // when setting "Load" fails.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, LoadFromForm is called here without the second argument. The form
        /// is unfrozen before OnFormDataDeleteAfter runs.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTempCheck);
            bool cancelled = false;
            try
            {

                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the entry's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete is cancelled. Otherwise
                // OnFormDataDeleteAfter still needs TemporaryForm and releases it itself.
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the outcome through AfterDelete. Freezing again with false is harmless, because
        /// the Before handler already unfroze the form.
        /// </summary>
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
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables, so it does not touch the shared state of a pending add, update or
        /// delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTempCheck);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in any mode other than view ends up in OK mode after a load. For example,
                // an update-mode form becomes OK mode, while view mode is kept.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(form, udo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String equality here is ordinal and case-sensitive, so only this exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
