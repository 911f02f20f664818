/*
 * Validates and prepares Test Property Group documents as the SAP Business One client adds,
 * updates, deletes and loads them on DORBEFEN_TestPrpGrp forms. Each handler gets a document
 * object from UdoFactoryClass, fills it from the current form with LoadFromForm, then lets it
 * check or rewrite the form. A failed check calls SetBubbleEvent with false and a translated
 * message, which stops the client from completing the action. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and document in the class's tempForm and tempUdo members,
 * and OnFormDataUpdateAfter reuses them, so it depends on the Before handler having run first.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SAP;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezing stops the form from redrawing while the document object reads from it and
        /// writes back into it; the finally block unfreezes the form and releases its COM reference
        /// even when an exception was caught.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeAdd returns false when the document rejects the add, and the
                // document's ErrorDescription becomes part of the cancellation message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.ProcessForceForm_AddError, tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, and RegisterError records it as well as
                // showing it.
                SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.ProcessForceForm_AddError, ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are assigned to members rather than locals so that OnFormDataUpdateAfter
                // can write the same document back into the same form after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.ProcessForceForm_UpdateError, tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.ProcessForceForm_UpdateError, ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This writes the document held since OnFormDataUpdateBefore back into the form. A
            // failure here only shows a status-bar error, because this handler does not call
            // SetBubbleEvent.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(CoreTranslationKeys.ProcessForceForm_UpdateError, ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When CanDelete refuses, the delete is cancelled with a fixed message instead of
                // the document's error description.
                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.QualityControl_DataCannotBeDeleted));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(CoreTranslationKeys.ProcessForceForm_DeleteError, ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // After the load-time writes, any mode other than view mode is set to OK mode so
                // the loaded record shows as unchanged, while a form in view mode keeps view mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(CoreTranslationKeys.ProcessForceForm_LoadError, ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This limits these handlers to the form type that the EnableEvent attribute also
            // names, and any other form type returns false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp");
        }
    }
}
