/*
 * Validates and refreshes records on forms of type "DORBEFEN_Label". Each handler asks the factory
 * for a Label document and fills it from the current form. The before-add, before-update and
 * before-delete handlers then run the document's checks, show an error on the status bar and
 * cancel the event when a check fails. The after-load and after-update handlers write the
 * document's values back onto the form. The update pair shares state: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so
 * it relies on the before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{

    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        [LogMethod]
        public LabelDataEventHandler()
        {
        }

        [LogMethod]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends repainting while the document reads and writes the form; the
                // finally block unfreezes on success, on the early return and after an exception.
                form.Freeze(true);
                var Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (Udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document rejects the add, and the
                // message shown comes from the document's ErrorDescription.
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        Udo.ErrorDescription);
                    // Passing false stops the event from bubbling, which cancels the add.
                    SetBubbleEvent(false);
                }

                return;
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, and the exception message is shown instead
                // of the document's error text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogMethod]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the FileNameDs user data source is cleared. A failure here is only
                // reported because the add has already taken place.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            }
        }

        [LogMethod]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // OnFormDataUpdateAfter reads these same fields, so this handler must assign them
                // before the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Unlike the add and delete handlers, this handler does not freeze the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        [LogMethod]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document loaded before the update is written back onto the same form. Errors are
            // only reported because the update is already done.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        [LogMethod]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (Udo as UIUDOBean).LoadFromForm(form);

                // When CanDelete returns false, the delete is cancelled with the document's error
                // text.
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

                // FileNameDs is cleared even when CanDelete failed and the delete was cancelled.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                return;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogMethod]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The form's values are read into the document and then written back, so the
                // document can fill the form after a record loads.
                var Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (Udo as UIUDOBean).LoadFromForm(form);
                (Udo as UIUDOBean).LoadToForm(form);

                // Unless the form is view-only, it is set to OK mode so the freshly loaded record
                // does not count as having unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                return;
            }
            catch (Exception e)
            {
                // Load errors are only shown, and the event is not cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogMethod]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Label" are handled; the comparison is
            // case-sensitive.
            var Event = businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
            return Event;
        }
    }
}
