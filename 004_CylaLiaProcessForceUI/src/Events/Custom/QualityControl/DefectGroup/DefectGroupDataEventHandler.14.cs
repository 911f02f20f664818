/*
 * Handles data events for the defect group form. Before an add, update or delete, it builds a new
 * defect group document from the form's values, including user-defined fields, and asks that
 * document to check or adjust the form. If the document reports failure or anything throws, the
 * action is cancelled with a translated message. Update spans two events: the before handler
 * stores the form and document in class fields, and the after handler reads them back, so it
 * relies on the before handler having run first. After a load, the document refreshes the form and
 * the form mode is reset.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document is built from the form first, so its check sees the values the user is
        /// about to add, not stored data.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the document writes into it; the
                // finally block always unfreezes and releases the form, even when the add is
                // cancelled.
                form.Freeze(freeze: true);
                IDefectGroup tempUdo = (IDefectGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(form, loadUDFs: true);
                // A false result means the document rejected the add; its ErrorDescription becomes
                // the argument of the translated message.
                if (!((UIUDOBean)(object)tempUdo).LoadToFormBeforeAdd(form))
                {
                    // Passing false as the bubble flag cancels the add, so no record is written.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object)((IUDOBean)(object)tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, and it is logged with a message box as well
                // as shown in the cancel message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (object)ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
            }
            finally
            {
                form.Freeze(freeze: false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add, the form and document are kept in fields, because OnFormDataUpdateAfter
        /// needs the same instances to write the result back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;
                ((UIUDOBean)(object)tempUdo).LoadFromForm(tempForm, loadUDFs: true);
                if (!((UIUDOBean)(object)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)((IUDOBean)(object)tempUdo).ErrorDescription));
                    // The form is released here only when the update is cancelled; on success it
                    // stays held until the after handler's finally block.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
                // On an exception the form is released at once, as in the rejected case, since the
                // update will not go ahead.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Uses the tempUdo and tempForm set by OnFormDataUpdateBefore, and writes the document's
        /// state into the form after the update is saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(object)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(freeze: false);
            }
            catch (System.Exception ex)
            {
                // The form is unfrozen on failure too, so it does not stay frozen after an error.
                tempForm.Freeze(freeze: false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
            }
            finally
            {
                // Releases the form held since the before handler, which ends its use for this
                // update.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(freeze: true);
                IDefectGroup tempUdo = (IDefectGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(form, loadUDFs: true);
                // Delete is refused when the document reports it cannot be deleted; the message is
                // fixed and carries no error detail.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
            }
            finally
            {
                form.Freeze(freeze: false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(freeze: true);
                IDefectGroup tempUdo = (IDefectGroup)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(form, loadUDFs: true);
                ((UIUDOBean)(object)tempUdo).LoadToFormAfterLoad(form);
                // Any mode other than view mode, for example update mode, is set to OK mode after
                // the refresh. A form opened in view mode keeps it.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, ex);
            }
            finally
            {
                form.Freeze(freeze: false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the same id given to EnableEvent are handled;
            // any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
