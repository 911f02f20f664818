/*
 * Handles the add, update, delete and load data events of the template checkpoint form. Each
 * Before handler freezes the form, builds a template checkpoint document from the factory and
 * fills it from the form. It keeps the form and document in TemporaryForm and TemporaryUdo. The
 * matching After handler reads those fields, reports the outcome through AfterAdd, AfterUpdate or
 * AfterDelete, then unfreezes and releases the form, so each Before must run before its After.
 * When a Before step fails, the form is unfrozen and released at once and SetBubbleEvent(false,
 * message) stops the action.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Preview;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointDataEventHandler: CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
            
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field because OnFormDataAddAfter unfreezes and releases this
            // same object; on success it is not released here.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The document is also kept so OnFormDataAddAfter can call AfterAdd on the same
            // instance that was loaded from the form.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OTEMPCHEK);
            try
            {
                // The form stays frozen past this method on success and is unfrozen only in
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                // Control states are refreshed from the document before the add goes ahead; the
                // update path skips this step.
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception exception)
            {
                // Because the add is stopped, no After handler is relied on to clean up, so the
                // form is unfrozen and released here.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exception.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                // Errors from AfterAdd are shown and logged but not rethrown, so the finally block
                // still cleans up.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // This releases the form captured and frozen in OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is built for every update, so the After handler works on the one
            // loaded here rather than an earlier one.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OTEMPCHEK);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception exception)
            {
                // The same cleanup as the add path, for a failed pre-update step.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exception.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, LoadToForm writes the document back to the form, and a "Load" user
        /// data source is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                // Each COM wrapper is held in its own variable so it can be released separately.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" data source exists; the catch then creates it as
                    // a short number of size 5, so the value ends up "1" either way.
                    var dataSource = userDataSources.Item("Load");
                    try
                    {
                        dataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    var dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        dataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                finally
                {
                    // These run whether the existing data source was found or a new one was added.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OTEMPCHEK);
            // This flag tells the finally block whether to release the form now, because
            // OnFormDataDeleteAfter is not relied on when the delete is stopped.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // If CanDelete refuses, the message names the document's Code and the delete is
                // stopped.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception exception)
            {
                cancelled = true;
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case; it is released
                // here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This ends the delete begun in OnFormDataDeleteBefore; the form was already unfrozen
        /// there, so Freeze(false) below repeats it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Unlike the other events, load works only with local variables, because no later
            // handler needs them.
            ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OTEMPCHEK);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // For example, a form left in update mode after loading is reset to OK mode, while
                // view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(form, udo, false);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                // The form is released in the same call, since nothing else holds it.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_TempCheck form type are handled; every other form is left to
        /// other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison.
            var info = businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck" ? true : false;
            return info;
        }
    }
}
