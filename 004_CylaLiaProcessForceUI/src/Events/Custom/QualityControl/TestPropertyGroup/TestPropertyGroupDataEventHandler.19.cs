/*
 * Runs the add, update, delete and load data events of the test property group form whose type
 * HandleEvent accepts. Each handler builds a new test property group document through the factory
 * and fills it from the form with LoadFromForm. It then calls the check or copy step for that
 * event. Update is split in two: the before handler stores the form and document in the shared
 * fields tempForm and tempUdo, and the after handler writes that same document back to the form.
 * Errors in before handlers report false through SetBubbleEvent with a translated message and are
 * registered; errors in after and load handlers go only to the status bar.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document is built and checked, and the finally block
        /// unfreezes it even when an exception is thrown.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup testPrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestPropertyGroup);
                (testPrpGrp as UIUDOBean).LoadFromForm(form, true);
                // If LoadToFormBeforeAdd returns false, the document's ErrorDescription is passed
                // into the translated add error.
                if (!(testPrpGrp as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", testPrpGrp.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Uses the same message key as a failed check, but with the exception text, and
                // also registers the exception.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form's COM reference is released only after Freeze(false), because that call
                // still needs the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing happens after a successful add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields so that OnFormDataUpdateAfter can reuse this form and
                // document. Unlike add, update does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Copies the document prepared in OnFormDataUpdateBefore back to the form it was read
            // from.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup testPrpGrp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestPropertyGroup);
                (testPrpGrp as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete is false, the delete is refused with a fixed message that carries
                // no error description.
                if (!testPrpGrp.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup testPrpGrp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestPropertyGroup);
                (testPrpGrp as UIUDOBean).LoadFromForm(form, true);
                (testPrpGrp as UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, the form is set to OK mode unless it is in view mode, so a form
                // opened read-only stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match against the form type that the EnableEvent attribute
            // also names.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
