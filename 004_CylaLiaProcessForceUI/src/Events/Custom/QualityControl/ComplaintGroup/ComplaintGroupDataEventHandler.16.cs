/*
 * Checks and refreshes the complaint group form through its data events, using the same pattern in
 * each handler: create a complaint group document from UdoFactoryClass, copy the form into it with
 * LoadFromForm, then let the document check the form or write back to it. Failed checks or
 * exceptions in the add, update and delete before-handlers cancel the operation with a translated
 * message. After an add, three items are enabled again. An update needs OnFormDataUpdateBefore to
 * run first, since it leaves the form and document in tempForm and tempUdo for
 * OnFormDataUpdateAfter, which writes back and releases the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler() { }

        /// <summary>
        /// The form is frozen during the check, and the finally block unfreezes and releases it on
        /// every path, including the early return on rejection.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((udo as UIUDOBean)).LoadFromForm(form, true);
                // A false result cancels the add and reports the document's ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    return;
                }


            }
            catch (System.Exception ex)
            {
                // Exceptions cancel the add as well and are then logged through ExceptionHandler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after an add and enables CustCbx, SuppCbx and IntCbx. There is no catch, so an
        /// exception from Items.Item leaves the handler, but the finally block still unfreezes and
        /// releases the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This form is released here only when the update is cancelled, because otherwise
                // the after handler still needs it.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                // On rejection the update is cancelled with the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    return;
                }


            }
            catch (System.Exception ex)
            {
                // An exception cancels the update, releases the stored form and logs the error.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo from OnFormDataUpdateBefore; writes the document back to
        /// the form and unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // Errors are shown on the status bar and logged, and the form is unfrozen on this
                // path too.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is released on every path, so a later update must store a fresh form
                // first.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides whether the record may be deleted; false cancels with a fixed
                // translated message that carries no detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }


            }
            catch (System.Exception ex)
            {
                // Exceptions cancel the delete with the delete error message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and writes its values back with
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((udo as UIUDOBean)).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Forms in view mode are left alone; other modes are set to OK once the values are
                // in place.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles only events whose FormTypeEx is DORBEFEN_ComplaintGrp.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
