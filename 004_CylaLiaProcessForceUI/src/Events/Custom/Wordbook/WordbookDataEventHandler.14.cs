/*
 * Checks and refreshes records on the DORBEFEN_Wordbook form as SAP Business One data events fire.
 * Each handler builds a new IWordbook document from the factory and copies the form's values into
 * it with LoadFromForm. It then asks the document whether the add, update or delete may go ahead.
 * A refusal or an exception shows a status-bar error and calls SetBubbleEvent(false) to cancel the
 * action. The update pair shares state: OnFormDataUpdateBefore stores the form and document in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before event must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the document rewrites form fields; the finally
                // block unfreezes the form even when an exception or return leaves the try.
                form.Freeze(true);
                {
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORDBOOK) as IWordbook;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the document rejects the data, and
                    // its ErrorDescription then becomes the message shown.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                        // Cancelling the bubble stops the add from going on to the database.
                        SetBubbleEvent(false);
                    }
                }
                return;
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", err.Message);
                // Any exception also cancels the add, so a failed check never lets the record
                // through.
                SetBubbleEvent(false);

                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    // These are kept in fields so the after-update handler can write the same
                    // document back once the update is saved; each update overwrites them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORDBOOK) as IWordbook;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If no before-update event has filled tempUdo, the cast yields null and the call
            // throws; the catch only reports this, and the saved update is not undone.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                {
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORDBOOK) as IWordbook;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides from the values just loaded; false cancels the delete and
                    // shows the document's reason.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                return;
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", err.Message);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                {
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORDBOOK) as IWordbook;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Values written by LoadToForm would otherwise leave the form looking edited,
                    // so it is reset to OK mode; view mode is left as it is, so a read-only form
                    // stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception err)
            {
                // This runs after the data is loaded, so the error is only shown and nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", err.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_Wordbook reach the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
