/*
 * Validates and synchronizes records on SAP Business One forms of type "DORBEFEN_AccQualLmt", the
 * same type HandleEvent filters on. Each handler creates an IAcceptanceQualityLimit document
 * through UdoFactoryClass and fills it from the form. Before add and before update, the document's
 * LoadToFormBefore* call decides whether to cancel the event with a translated message. Before
 * delete, CanDelete decides instead. After load, the document writes back to the form and the form
 * is set to OK mode. The update path is split across two events: OnFormDataUpdateBefore stores
 * tempForm and tempUdo, and OnFormDataUpdateAfter consumes them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The add is vetoed when LoadToFormBeforeAdd returns false or anything throws.
        /// SetBubbleEvent(false, ...) cancels it and shows the translated message with the error
        /// text. Freeze brackets the work, and the finally unfreezes and releases the COM form on
        /// every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var uDocument = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OAQL);
                (uDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result means the document rejected the form data, and its
                // ErrorDescription becomes the message shown to the user.
                if (!(uDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", uDocument.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The exception is both surfaced as the cancel message and registered with the
                // exception handler.
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Added records get no post-processing here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add handler, there is no Freeze and no finally release. On success, tempUdo
        /// keeps the document that OnFormDataUpdateAfter writes back to the same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This form is kept in a field rather than released in a finally block, because
                // OnFormDataUpdateAfter still needs it to write the loaded values back; it is
                // released here only when the update is cancelled and that handler does not run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OAQL) as IAcceptanceQualityLimit;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Cancelling here means OnFormDataUpdateAfter does not run.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempUdo and tempForm during the same update.
        /// The finally releases tempForm on every path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // The update pair shares tempForm and tempUdo across the Before and After events.
                // The form is not frozen here, so this Freeze(false) only matters if other code
                // froze it, and it must also run on the error path.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // Errors go to the status bar rather than SetBubbleEvent, since this handler only
                // reports.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Deletion is refused only when CanDelete returns false or an exception occurs. Nothing is
        /// written back to the form here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm; ;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit uDocument = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OAQL);
                (uDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!uDocument.CanDelete())
                {
                    // This message carries no error detail, unlike the exception path below.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form and LoadToFormAfterLoad gets
        /// the form back to fill.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IAcceptanceQualityLimit uDocument = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OAQL);
                (uDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (uDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view becomes OK mode after loading; for example, update mode
                // returns to OK. View mode is kept so a read-only form stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // Load errors are only reported, and the load itself is not cancelled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match against the same string as the EnableEvent attribute,
            // so only forms of this type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
