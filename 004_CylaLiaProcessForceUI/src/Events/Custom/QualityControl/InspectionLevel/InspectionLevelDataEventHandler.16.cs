/*
 * Intercepts SAP Business One data events on the inspection level form so that adds, updates and
 * deletes are checked against an inspection level document built from the form's current contents.
 * When the check fails or an exception is thrown, the action is cancelled by clearing the bubble
 * flag and showing a translated message. Add, delete and load each freeze the form while they work
 * and release the COM form reference in a finally block. Update is split over two events: the
 * before handler keeps the form and document in tempForm and tempUdo, and the after handler writes
 * that document back to the form.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using SharpOL = CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// The form type in this attribute is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                SharpOL.IInspectionLevel document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (document as UIUDOBean).LoadFromForm(currentForm, true);
                // A false return from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription is placed into the translated add-error message.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[1]
                    {
              (object) document.ErrorDescription
                    }));
            }
            catch (Exception ex)
            {
                // Any exception thrown while building or checking the document also cancels the
                // add and is registered with the exception handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[1]
                {
            (object) ex.Message
                }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
            finally
            {
                // This runs on success, on a rejected add and on an exception, so the form is
                // never left frozen or held here.
                currentForm.Freeze(false);
                Memory.ReleaseComObject((object)currentForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter needs
                // them, not a new copy.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as SharpOL.IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1]
                    {
              (object) tempUdo.ErrorDescription
                    }));
                    // The form reference is released here and in the catch only on the failure
                    // paths. On success it stays held until OnFormDataUpdateAfter releases it in
                    // its finally block.
                    Memory.ReleaseComObject((object)tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1]
                {
            (object) ex.Message
                }));
                Memory.ReleaseComObject((object)tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document captured before the update back to the form, then unfreezes the
            // form. The catch also unfreezes it, so the form is unfrozen whether or not writing
            // fails.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1]
                {
            ex.Message
                });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
            finally
            {
                // This releases the form that was stored by OnFormDataUpdateBefore.
                Memory.ReleaseComObject((object)tempForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                SharpOL.IInspectionLevel document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (document as UIUDOBean).LoadFromForm(currentForm, true);
                // A document that reports it cannot be deleted cancels the delete with a message
                // that takes no arguments.
                if (!document.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted", new object[0]));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[1]
                {
            (object) ex.Message
                }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject((object)currentForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                SharpOL.IInspectionLevel document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (document as UIUDOBean).LoadFromForm(currentForm, true);
                (document as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // A form in view mode is left as it is; the early return still runs the finally
                // block. Any other mode is set to OK after the reload.
                if (currentForm.Mode == BoFormMode.fm_VIEW_MODE)
                    return;
                currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors go to the status bar only; no bubble flag is set here, so the load
                // itself is not cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[1]
                {
            ex.Message
                });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, (Exception)ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject((object)currentForm);
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx exactly matches the inspection level form
        /// type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
