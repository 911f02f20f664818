/*
 * Runs Wordbook checks on data events of forms whose FormTypeEx is "DORBEFEN_Wordbook". Before an
 * add, update or delete, it builds a Wordbook document from the factory, fills it from the form
 * and validates it. A failed check or an exception shows a status bar error and cancels the event
 * with SetBubbleEvent(false). The update-before handler stores the form and document in tempForm
 * and tempUdo, which the update-after handler reads, so the two must run as a pair for the same
 * form. After a load, the document is rebuilt from the form and written back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Validation happens in LoadToFormBeforeAdd. The form stays frozen while the document
        /// reads and writes it, and the finally block unfreezes it even when an exception is
        /// caught.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // A false result means the document rejected the data, and its ErrorDescription
                // holds the reason that is shown to the user.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                    // Returning a false bubble status stops the add from going ahead.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add, delete and load handlers, this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals so that OnFormDataUpdateAfter can
                // write the same document back to the same form.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        /// <summary>
        /// Depends on tempUdo and tempForm set by the last OnFormDataUpdateBefore. A failure here
        /// is only reported, because SetBubbleEvent is not called.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides whether the delete proceeds, and its ErrorDescription
                // explains a refusal.
                if (!udo.CanDelete())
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWordbook udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Sets the form to OK mode so the loaded record shows no pending changes. A form
                // in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The data-event handlers above apply only when this returns true, which is for this
            // form type alone.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
