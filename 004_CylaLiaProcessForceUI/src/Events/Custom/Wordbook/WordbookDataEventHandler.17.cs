/*
 * Checks Wordbook records on the DORBEFEN_Wordbook form through the form's data events, rebuilding
 * a Wordbook object from the form each time. Before add, update and delete, a failed check or any
 * exception puts an error on the status bar and clears the bubble flag. Update is the only step
 * split over two events: the before-handler stores the form and object in the shared tempForm and
 * tempUdo, and the after-handler writes that same object back to the form. The update-before event
 * must therefore run before its after-event.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Wordbook;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {
        }


        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values are read and written; the finally block
                // unfreezes the form even when an exception is thrown.
                form.Freeze(true);
                IWordbook udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWordbook) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(form);
                // A fresh Wordbook is filled from the form and then checked by
                // LoadToFormBeforeAdd; false means it was rejected, and its ErrorDescription gives
                // the reason.
                if(!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                    // Clearing the bubble flag is how this handler cancels the add.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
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
                // Stored in fields rather than locals because OnFormDataUpdateAfter reads them
                // again once the update is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reuses the object built in OnFormDataUpdateBefore rather than re-reading the form.
            // If that handler never set tempUdo, the cast gives null and the call throws, which
            // the catch shows on the status bar.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWordbook udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWordbook) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(form);
                // Deleting is blocked only by CanDelete. The form's values are not written back as
                // they are for add and update.
                if(!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWordbook udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttWordbook) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // View mode is left as it is. Every other mode is reset to OK so that the record
                // just loaded shows as unchanged.
                if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Returns true only for the Wordbook form type, so these handlers run for that form
            // alone.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
