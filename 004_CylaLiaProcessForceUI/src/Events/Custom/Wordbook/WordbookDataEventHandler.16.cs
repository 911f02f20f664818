/*
 * Handles data events for the DORBEFEN_Wordbook form by building a wordbook document from the
 * form's fields for each event. Before add, update and delete, that document runs its checks, and
 * a failed check or an exception cancels the event with a status bar message. After a load or an
 * update, the document writes its data back into the form. The update path spans two events: the
 * before-update handler stores the form and document in tempForm and tempUdo, and the after-update
 * handler reuses them, so it depends on that earlier call.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using System;
using SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;

using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The Log attribute excludes this constructor from PostSharp logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public WordbookDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while its fields are read and written.
                // The finally block unfreezes it on every path, including the early return and
                // exceptions.
                currentForm.Freeze(true);
                // A new document is created for each event, so no state is carried over from
                // earlier adds.
                var wordbookUDO = Factory.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;
                (wordbookUDO as UIUDOBean).LoadFromForm(currentForm);
                // A false result means the check failed and ErrorDescription holds the reason.
                // SetBubbleEvent(false) then stops the add.
                if (!(wordbookUDO as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", wordbookUDO.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so an error while reading the form does not
                // let an unchecked record be added.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept on the instance because OnFormDataUpdateAfter
                // writes back through these same objects. Unlike add, this handler does not freeze
                // the form.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = Factory.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm);
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", this.tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors here are only reported, because the update has already been carried out and
            // cannot be cancelled from this handler.
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var wordbookUDO = Factory.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;
                (wordbookUDO as UIUDOBean).LoadFromForm(currentForm);

                // The delete path only asks CanDelete and writes nothing back to the form.
                if (!wordbookUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", wordbookUDO.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // The document is filled from the freshly loaded form and then written back, so
                // the form shows the document's own version of the record.
                var wordbookUDO = Factory.CreateDocument(string.Empty, ObjectTypes.WordBook) as IWordbook;
                (wordbookUDO as UIUDOBean).LoadFromForm(currentForm);
                (wordbookUDO as UIUDOBean).LoadToForm(currentForm);

                // Writing values back can mark the form as changed. Resetting to OK mode keeps an
                // untouched record from looking edited, and view mode is left as it is.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the wordbook form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
