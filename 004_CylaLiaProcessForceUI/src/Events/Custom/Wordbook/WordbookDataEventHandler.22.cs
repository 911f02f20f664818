/*
 * Validates Wordbook records and syncs them with their form during the client's add, update,
 * delete and load data events for forms of type DORBEFEN_Wordbook. Each handler asks the factory
 * for a new Wordbook document and fills it from the current form. It then either checks the
 * document or writes it back to the form. In the before-events, a failed check or an exception
 * shows a keyed status-bar error and calls SetBubbleEvent(false) to cancel the operation. Update
 * spans two events: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so the before-handler must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, the form's values go into a new document and LoadToFormBeforeAdd
        /// validates it against the form; a false result cancels the add and shows the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while values are read and written, and the finally
                    // block unfreezes the form even after an error, so it is never left frozen.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // The document must already hold the form's values, loaded on the line above,
                    // before this call.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception becomes a status-bar message and cancels the add instead of
                    // reaching the client.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    // Stored in fields so OnFormDataUpdateAfter can write this same document back
                    // into this form once the update has gone through.
                    tempForm = form;
                    CylaLia.ProcessForce.API.Documents.Wordbook.IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                    tempUdo = udo;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm set by OnFormDataUpdateBefore; if they were never set,
        /// the as-cast yields null and the call throws a NullReferenceException, which the inner
        /// catch reports.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                }
                catch (System.Exception e)
                {
                    // The update has already been saved at this point, so the error is only
                    // reported and the event is not cancelled.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, the document is filled from the form so that CanDelete can judge the
        /// record being removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // On false the delete is cancelled and the document's ErrorDescription is
                    // shown.
                    if (!udo.CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, its values make a round trip through a document, from the form
        /// and back again, inside a freeze.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Wordbook) as API.Documents.Wordbook.IWordbook;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Unless the form is in view mode, it is set to OK mode after the write-back
                    // so the freshly loaded record shows as unchanged; view mode is kept as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception e)
                {
                    // Load errors are only reported, since this after-event makes no
                    // SetBubbleEvent call.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The match is an exact, case-sensitive string comparison on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Wordbook are handled; all other forms are left to other
            // handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
