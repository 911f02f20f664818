/*
 * Handles data events of the test protocol group form. Before an add, an update or a delete, each
 * handler builds a new test protocol group document from the form's contents and asks that
 * document to check or adjust the form. If the document refuses or an exception is thrown, the
 * event is cancelled with a translated message. After a load, the same document round trip writes
 * values back to the form. An update runs across two events: OnFormDataUpdateBefore stores the
 * document and form in fields that OnFormDataUpdateAfter then reads, so the after handler depends
 * on the before handler having run.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataEventArgs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            ITestProtocolGroup udo;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document writes values into it, and the finally
                // block unfreezes it even when an exception occurs.
                form.Freeze(true);
                udo = (ITestProtocolGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // When this returns false, the add is cancelled and the document's
                // ErrorDescription is placed in the translated add-error message.
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", ((CylaLia.ProcessForce.API.Core.IUDOBean)udo).ErrorDescription));
            }
            catch (Exception cex)
            {
                // Any exception also cancels the add, so a failure while reading or validating the
                // form never lets the record be added.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", cex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(cex.Message, true, cex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// These fields are shared by the two update handlers and are assigned only in
        /// OnFormDataUpdateBefore. They keep whatever the most recent update-before set, and they
        /// are null if no update-before has run on this instance.
        /// </summary>
        ITestProtocolGroup tempUdo;
        SAPbouiCOM.Form tempForm;
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the add and delete handlers, this one never freezes the form, so nothing here
            // needs to be unfrozen.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestProtocolGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));

            }
            catch (Exception cex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", cex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(cex.Message, true, cex);
            }
        }

        /// <summary>
        /// Writes the document kept by the update-before handler back into the same form, so its
        /// values show after the update. The form is unfrozen on both the success and the failure
        /// path. Errors go to the status bar because this handler sets no bubble event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception cex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", cex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(cex.Message, true, cex);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup udo = (ITestProtocolGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // A false CanDelete cancels the delete with a fixed message that carries no detail
                // from the document.
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)udo).CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_QualityControl_DataCannotBeDeleted"));

            }
            catch (Exception cex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_DeleteError", cex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(cex.Message, true, cex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup udo = (ITestProtocolGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                // After the document's values are written back, view mode is left as it is and any
                // other mode becomes OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (Exception cex)
            {
                // Load failures are reported on the status bar and registered, and no bubble event
                // is set.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", cex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(cex.Message, true, cex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type exactly matches the identifier given to EnableEvent are
            // handled, and the ordinal string comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == @"DORBEFEN_TestPrclGrp";
        }
    }
}
