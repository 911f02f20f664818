/*
 * Handles SAP Business One data events for the test property group form: it checks adds, updates
 * and deletes before they run, and refreshes the form after loads and updates. Each handler asks
 * the factory for a test property group document, fills it from the form, then calls a hook on it.
 * When the hook fails or throws, SetBubbleEvent(false, …) cancels the action and shows a
 * translated message. An update spans two calls: the before-handler keeps the form and document in
 * tempForm and tempUdo, and the after-handler reuses them, so the before-handler must run first.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    [Log]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while values are read and written back. The
                // finally block unfreezes the form and releases its COM reference, even after the
                // early return or an exception.
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                // A false result means the document rejected the add. Bubbling is turned off so
                // the add is cancelled, and the document's ErrorDescription goes into the message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // An exception cancels the add too, so a failure while reading the form never lets
                // the record be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields, not locals, so OnFormDataUpdateAfter can write the
                // same document back to the same form once the update is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This relies on tempForm and tempUdo set by OnFormDataUpdateBefore. Errors here only
            // reach the status bar and cancel nothing.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                // CanDelete decides whether the group may be removed. When it refuses, the delete
                // is cancelled with a fixed message that carries no error detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                // The form is switched to OK mode after the document writes its values, which
                // marks the record as unchanged. View mode is left alone, so a read-only form
                // stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only shown on the status bar, because the load has already
                // happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the test property group form type gets these handlers. Every other form returns
            // false and is left alone.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
