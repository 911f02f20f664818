/*
 * Runs data-event checks for forms whose FormTypeEx is "DORBEFEN_Wordbook". Each handler asks the
 * factory for a new document object, fills it from the form with LoadFromForm, and then runs a
 * check or writes back to the form. When a before-event's check fails or throws, it shows a
 * status-bar error and calls SetBubbleEvent(false) to cancel the action. The update pair shares
 * the tempUdo and tempForm fields, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore
 * having run first on the same instance.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookDataEventHandler : ApplicationDataEvent
    {

        public WordbookDataEventHandler() { }

        /// <summary>
        /// Freezes the form and builds the object from its contents. LoadToFormBeforeAdd decides
        /// whether the add may go ahead: on false, its ErrorDescription is shown; on an exception,
        /// the exception message is shown. Both paths cancel the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORD) as API.Documents.Wordbook.IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", err.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on success, on failure and on exceptions, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the other handlers, the update pair keeps the object and form in fields so the
        /// after-event can reuse them.
        /// </summary>
        IWordbook tempUdo;
        SAPbouiCOM.Form tempForm;

        /// <summary>
        /// Same check pattern as the add handler, but without freezing the form, and the object is
        /// kept for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORD) as API.Documents.Wordbook.IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", err.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the object built in the before-event back to tempForm. If the before-event never
        /// set the fields, the cast call throws and the catch reports it. No cancel is attempted
        /// here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", err.Message);
            }
        }

        /// <summary>
        /// CanDelete is the only check applied here. If it returns false or throws, the delete is
        /// cancelled with the delete error message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORD) as API.Documents.Wordbook.IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", err.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Re-reads the loaded record into a new object and writes it back to the form. Errors are
        /// only shown, because there is nothing left to cancel after the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWORD) as API.Documents.Wordbook.IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // Writing values back can leave the form marked as changed. Resetting it to OK
                // mode makes a freshly loaded record appear unmodified, while view mode is left as
                // it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", err.Message);
            }
            finally
            {
                form.Freeze(false);

            }
        }

        /// <summary>
        /// Limits these handlers to forms whose FormTypeEx exactly matches "DORBEFEN_Wordbook".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
