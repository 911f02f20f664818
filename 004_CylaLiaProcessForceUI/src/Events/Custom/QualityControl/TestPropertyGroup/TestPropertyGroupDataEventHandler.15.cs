/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_TestPrpGrp". Each handler builds
 * a new test property group document from the factory and fills it from the current form. The add,
 * update and delete "before" handlers cancel the pending action with SetBubbleEvent(false,
 * message) when the document rejects the data or an exception is thrown. OnFormDataUpdateBefore
 * stores the form and document in class members, and OnFormDataUpdateAfter reuses them, so it
 * depends on that earlier call. OnFormDataLoadAfter pushes the document's data back to the form
 * and resets the form's mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freeze stops the form from redrawing while its data is read. The finally block unfreezes
        /// the form even when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            ITestPropertyGroup tempUdo = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription becomes the translated message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (System.Exception e)
            {
                // An exception also cancels the add, and the error is registered with
                // ExceptionHandler as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                // The COM reference is released only after Freeze(false), because that call still
                // needs the form.
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Nothing needs to happen after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are class members, not locals, so OnFormDataUpdateAfter
                // works on this same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        /// <summary>
        /// This handler writes the document stored by OnFormDataUpdateBefore back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                // Errors here are only shown on the status bar; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempTestPropertyGroup = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestPropertyGroup);
                (tempTestPropertyGroup as UIUDOBean).LoadFromForm(tempForm, true);
                // A document that reports it cannot be deleted cancels the delete with a fixed
                // message that carries no error detail.
                if (!tempTestPropertyGroup.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// The document is rebuilt from the freshly loaded form, and LoadToFormAfterLoad writes its
        /// data back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempTestPropertyGroup = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestPropertyGroup);
                (tempTestPropertyGroup as UIUDOBean).LoadFromForm(tempForm, true);
                (tempTestPropertyGroup as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After those form changes the mode goes back to OK. A form in view mode keeps
                // view mode.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load errors are only reported on the status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_TestPrpGrp" reach these handlers; any
        /// other form type is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
    }
}
