/*
 * Handles the data events of the test property group form, working with one test property group
 * document object built from the form's current values. Before an add, update or delete, the
 * handlers validate that document and cancel the event with a translated message when the check
 * fails or throws. The update pair shares state: the before handler stores the form and document
 * in tempForm and tempUdo, and the after handler writes that same document back to the form. After
 * a load, the form is refreshed from the document.
 */
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    using System;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.UI;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;

    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document reads every form value, then checks and adjusts the form for adding. A
        /// false result cancels the add, and the message carries the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its items.
                // The finally block unfreezes it on every path, including a cancelled add or a
                // thrown exception.
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                // Apart from cancelling the event, the exception is also passed to
                // ExceptionHandler.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                // The form is released only after unfreezing, because Freeze(false) still needs
                // the reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// No freeze is applied here. The form and document stay in fields so that
        /// OnFormDataUpdateAfter can reuse this document rather than building a new one.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
        }

        /// <summary>
        /// This depends on OnFormDataUpdateBefore having set tempForm and tempUdo for the same
        /// form. Failures are only shown on the status bar, since nothing here cancels the event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides whether the delete may go ahead. A refusal gives a fixed
                // message with no detail from the document.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The document reads the loaded record from the form and writes its values back. The mode
        /// is then set to OK so the form does not show as changed, unless it is in view mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPropertyGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These handlers run only for forms whose type matches the id in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
