/*
 * Runs the template checkpoint form's data events (add, update, delete and load) around the SAP
 * Business One UI API. For add, update and delete, the Before handler stores the current form and
 * a new template checkpoint object in the shared TemporaryForm and TemporaryUdo fields and freezes
 * the form. The matching After handler then uses those same fields, so each After call depends on
 * its Before call having run first. The After handler finishes the object's work, unfreezes the
 * form and releases it. The load handler works only with local variables.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() : base()
        { }

        /// <summary>
        /// Fills a new object from the form and lets it write its add-time values back before the
        /// add goes ahead. On success, the form is left frozen and held in TemporaryForm until
        /// OnFormDataAddAfter runs.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

            try
            {
                // The freeze is not undone on the success path here. It is undone only in the
                // catch below or in the After handler.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (System.Exception ex)
            {
                // On failure, the form is unfrozen and released at once, because the After handler
                // may not follow. Passing false with the message to SetBubbleEvent reports the
                // error and stops the add.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Hands the add result (ActionSuccess) to the object stored by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs whether AfterAdd throws or not, so the freeze and the COM reference taken
                // in the Before handler are always ended here.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add path, except the object writes its update-time
        /// values to the form and SetControls is not called.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After the update, the object reloads the form from its own state. The "Load" user data
        /// source is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // If looking up "Load" throws, the catch below creates it instead. Either
                        // way, the value ends up as "1".
                        UserDataSource uds = userDataSources.Item("Load");
                        try
                        {
                            uds.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number field of size 5, then sets it to the
                        // same value.
                        UserDataSource uds = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uds.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        }
                    }
                }
                finally
                {
                    // The data source collections are released even if setting "Load" fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Checks CanDelete before the delete. If it returns false, the delete is stopped with a
        /// translated message that includes the entry's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    // This return still runs the finally block, so the form is unfrozen and
                    // released.
                    return;
                }
            }
            catch (System.Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was stopped. Otherwise it stays in
                // TemporaryForm for OnFormDataDeleteAfter, which releases it.
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the object stored by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables rather than the shared fields, so loading a record does not disturb
        /// any add, update or delete in progress.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint udo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept as it is. Any other mode is set to OK mode once the record has
                // loaded.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                TemplateCheckpointForm.SetControls(form, udo, false);
            }
            catch (System.Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx matches this form type are handled. Events from any other
        /// form return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
