/*
 * Guards and refreshes a reason-group form around SAP Business One form data events. Before an
 * add, update or delete, it rebuilds a reason-group document from the form's current values and
 * lets that document veto the action. After a load or update, it writes the document's values back
 * into the form. An update is split across two calls that share tempForm and tempUdo, so the
 * before handler must run first for the same form. A veto or any exception cancels the action by
 * setting the bubble event to false with a translated message.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    using System;
    using API.Core;
    using API.Core.Factory;
    using API.Documents.QualityControl;
    using API.Documents.QualityControl.ReasonGroup;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Tools;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ReasonGrp")]
    internal partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or anything throws. The form
        /// stays frozen during the check and is unfrozen and released afterwards.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is built on each call, and LoadFromForm then copies the form's
                // current values into it, so nothing carries over from earlier events.
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT_REASON_GROUP);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false,
                                        Translation.GetTranslatedMessage(
                                                                         "DORBEFEN_ProcessForceForm_AddError",
                                                                         new object[]
                                                                             {
                                                                                 udo.ErrorDescription
                                                                             }));
            }
            catch (Exception ex)
            {
                // An exception cancels the add just as a rejected check does, and the exception is
                // also passed to ExceptionHandler.
                this.SetBubbleEvent(false,
                                    Translation.GetTranslatedMessage(
                                                                     "DORBEFEN_ProcessForceForm_AddError",
                                                                     new object[]
                                                                         {
                                                                             ex.Message
                                                                         }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on success, on rejection and on exception alike, so the form is never
                // left frozen or held by this handler.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter reloads
                // this same document into this same form. For that reason the form is not released
                // here unless the update is cancelled, unlike in the add, delete and load handlers.
                if (this.tempForm != null)
                {
                    // A reference left over from an earlier update whose after event did not clear
                    // it is released before being replaced.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                    this.tempForm = null;
                }
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT_REASON_GROUP);
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                // On rejection the form is released at once, because no after event follows to
                // clear it. tempUdo stays set until the next update overwrites it.
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    this.SetBubbleEvent(false,
                                        Translation.GetTranslatedMessage(
                                                                         "DORBEFEN_ProcessForceForm_UpdateError",
                                                                         new object[]
                                                                             {
                                                                                 this.tempUdo
                                                                                     .ErrorDescription
                                                                             }));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                    this.tempForm = null;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false,
                                    Translation.GetTranslatedMessage(
                                                                     "DORBEFEN_ProcessForceForm_UpdateError",
                                                                     new object[]
                                                                         {
                                                                             ex.Message
                                                                         }));
                // The null check covers exceptions thrown before tempForm is assigned or after the
                // rejection path has already released it.
                if (this.tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                    this.tempForm = null;
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having set tempUdo and tempForm for the same
        /// update. The form reference is released and tempForm cleared after this call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                // The form is unfrozen here on success; on failure the catch does it before the
                // message is shown.
                this.tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                this.tempForm.Freeze(false);
                // The update has already been saved at this point, so an error is only reported in
                // the status bar instead of cancelling anything.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                                                                          "DORBEFEN_ProcessForceForm_UpdateError",
                                                                          new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing in finally drops the stored form whichever branch ran, so the next
                // update starts with tempForm empty.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                this.tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT_REASON_GROUP);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A document that reports it cannot be deleted cancels the delete with a fixed
                // message that carries no details.
                if (!udo.CanDelete())
                    this.SetBubbleEvent(false,
                                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                // An exception also cancels the delete, this time with the delete-error message
                // and the exception text.
                this.SetBubbleEvent(false,
                                    Translation.GetTranslatedMessage(
                                                                     "DORBEFEN_ProcessForceForm_DeleteError",
                                                                     new object[] { ex.Message }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT_REASON_GROUP);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept as it is. Any other mode is set to OK, so the values written
                // by LoadToFormAfterLoad do not leave the form marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The load has already happened, so there is nothing to cancel and the error only
                // goes to the status bar and ExceptionHandler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The events are handled only for forms whose FormTypeEx equals the same string named
            // in EnableEvent; any other form type returns false.
            var handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
            return handleEvent;
        }
    }
}
