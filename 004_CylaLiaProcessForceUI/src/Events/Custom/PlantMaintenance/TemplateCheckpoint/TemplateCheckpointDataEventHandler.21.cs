/*
 * Handles data events for forms of type DORBEFEN_TempCheck by pairing each before-event with its
 * after-event through the shared TemporaryForm and TemporaryUdo fields. A before-handler freezes
 * the form, builds a fresh template-checkpoint document of type DORBEFEN_OTmpl and loads it from
 * the form. On failure it thaws and releases the form and cancels the action with the error
 * message. Otherwise the form is left for the matching after-handler, which runs the document's
 * after-step, reports any error and then thaws and releases the form. Load-after stands alone and
 * uses local variables instead of the shared fields.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {

        }

        /// <summary>
        /// The true passed to LoadFromForm differs from the delete path, which omits it.
        /// SetControls then adjusts the form from the loaded document before the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTmpl);
            try
            {
                // On success the form stays frozen and unreleased here, because OnFormDataAddAfter
                // still uses TemporaryForm and is the one that thaws and releases it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (System.Exception e)
            {
                // Cancelling through SetBubbleEvent(false, ...) stops the add, so no after-event
                // is expected to clean up, and the form is thawed and released here instead.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form was frozen in the before-event and, when the add goes ahead, is thawed and
                // released here, so this must run even when AfterAdd throws.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as the add path, but with the before-update step, and without a SetControls
        /// call.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTmpl);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// After the update the document is written back to the form, and the user data source
        /// "Load" is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var DS = TemporaryForm.DataSources;
                var UD = DS.UserDataSources;
                // Item throws when no source named "Load" exists yet. The catch then adds one as a
                // short number of size 5 and sets the same value, so either way the source ends up
                // holding "1".
                try
                {
                    var UDS = UD.Item("Load");
                    try
                    {
                        UDS.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(UDS);
                    }
                }
                catch
                {
                    var UDS = UD.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        UDS.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(UDS);
                    }
                }
                finally
                {
                    // The collection wrappers are released whichever branch ran. The form itself
                    // is released by the outer finally.
                    Memory.ReleaseComObject(UD);
                    Memory.ReleaseComObject(DS);
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this path unfreezes the form in every case. It keeps
        /// TemporaryForm unreleased only when the delete is allowed, so OnFormDataDeleteAfter can
        /// still use it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTmpl);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete refuses, the delete is cancelled with a translated message that
                // carries the document's Code.
                if (!(TemporaryUdo as IUDOBean).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only for a cancelled delete, because no after-event
                // will follow to do it.
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs the document's after-delete step with the action's success flag, then releases the
        /// form kept by the before-event.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Syncs a freshly loaded record from the form into a new document and back, then resets
        /// controls. Everything is local, so nothing carries over to other handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form FormV = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint UDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTmpl);
            try
            {
                FormV.Freeze(true);
                (UDocument as UIUDOBean).LoadFromForm(FormV);
                (UDocument as UIUDOBean).LoadToFormAfterLoad(FormV);
                // A form left in view mode stays in view mode. Any other mode becomes OK mode,
                // since the data was just loaded and is unchanged.
                if (FormV.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    FormV.Mode = BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(FormV, UDocument, false);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                FormV.Freeze(false);
                Memory.ReleaseComObject(FormV);
            }
        }

        /// <summary>
        /// Only events whose form type equals "DORBEFEN_TempCheck" are handled. This is the same
        /// string given to the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
