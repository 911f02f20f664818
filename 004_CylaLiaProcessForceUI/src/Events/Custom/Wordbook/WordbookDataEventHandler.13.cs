/*
 * Validates and refreshes the data of forms whose FormTypeEx is "DORBEFEN_Wordbook" around the
 * add, update, delete and load data events. Each handler creates a fresh document through
 * UdoFactoryClass and copies the current form into it with LoadFromForm. It then asks that
 * document to check the data or write values back to the form. A failed check or any exception
 * before an action shows a status bar error and calls SetBubbleEvent(false) to stop the action.
 * Update is split across two events: OnFormDataUpdateBefore stores the form and document in the
 * tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them, so it depends on the before
 * handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var udfForm = businessObjectInfo.CurrentForm;
            try
            {
                udfForm.Freeze(true);
                // The document is cast to IWordbook and to UIUDOBean. After reading the form,
                // LoadToFormBeforeAdd returns false when the add must not go ahead, and
                // ErrorDescription then holds the reason.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWRD) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(udfForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(udfForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", tempUdo.ErrorDescription);
                    // Cancelling the bubble stops the add, so the record is not saved while the
                    // error message stays visible.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally lets the form repaint even when the factory or validation
                // throws.
                udfForm.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add handler, these are fields rather than locals, so that
                // OnFormDataUpdateAfter can reload the same document into the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWRD) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This uses the tempUdo and tempForm left by OnFormDataUpdateBefore. There is no
            // SetBubbleEvent call here, so a failure is only reported.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", exc.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formToDelete = businessObjectInfo.CurrentForm;
            try
            {
                formToDelete.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWRD) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(formToDelete);
                // CanDelete decides only from the values just loaded from the form.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                formToDelete.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var udfForm = businessObjectInfo.CurrentForm;
            try
            {
                udfForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWRD) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(udfForm);
                (udo as UIUDOBean).LoadToForm(udfForm);
                // After the reload, any mode other than view mode is set to OK mode, so the loaded
                // record shows as unchanged. View mode is left as it is.
                if (udfForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    udfForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exc)
            {
                // Load errors are only shown and do not cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", exc.Message);
            }
            finally
            {
                udfForm.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handlers above run only for this exact form type, and C# string equality here is
            // an ordinal, case-sensitive comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
