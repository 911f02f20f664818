/*
 * Handles data events of forms whose FormTypeEx is "DORBEFEN_ReasonGrp", the same id the
 * EnableEvent attribute names. Each handler builds a ReasonGroup document through UdoFactoryClass,
 * fills it from the current form with LoadFromForm, and then hands it a form step (before add,
 * before update, after load) or a CanDelete check. A false result or an exception sets the bubble
 * event to false with a translated message, which cancels the operation. The update pair shares
 * tempForm and tempUdo as class-level fields of the partial class, so OnFormDataUpdateAfter uses
 * the objects set by OnFormDataUpdateBefore.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.Translations;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ReasonGrp")]
    internal partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form while the document is read from it and checked before add. The finally
        /// block unfreezes the form and releases the COM form reference on every path, including
        /// after an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                API.Documents.QualityControl.ReasonGroup.IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription is used as the message argument.
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception cancels the add in the same way, and it is also passed to
                // ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { tempForm.Freeze(false); tempForm.ReleaseComObject(); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }


        /// <summary>
        /// Assigns the class fields rather than locals, so the document built here is the one
        /// OnFormDataUpdateAfter writes back. The form is neither frozen nor released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeUpdate cancels the update and reports
                // ErrorDescription.
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }

            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo first, and writes that
        /// document back to the form. It unfreezes the form on both the success and error paths.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // This is an after event, so it shows the error in the status bar instead of
                // cancelling the operation.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                API.Documents.QualityControl.ReasonGroup.IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // Deletion is blocked only when CanDelete returns false for the document as loaded
                // from the form.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { tempForm.Freeze(false); tempForm.ReleaseComObject(); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                API.Documents.QualityControl.ReasonGroup.IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);

                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                ((API.Core.UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);

                // After the document is written back, the form is put into OK mode unless it is in
                // view mode, which is kept.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                // Load errors go to the status bar, and no bubble event is set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { tempForm.Freeze(false); tempForm.ReleaseComObject(); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type are processed, and HandleEvent returns false for any other
            // form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
