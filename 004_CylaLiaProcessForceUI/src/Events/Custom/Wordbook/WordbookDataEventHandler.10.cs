/*
 * Checks and syncs Wordbook form data around add, update, delete and load events. Before each add,
 * update or delete, it builds a Wordbook object from the form's current values and runs a check.
 * If the check fails or throws, it shows an error and cancels the event. After a load, it reloads
 * the object from the form and writes it back. The update path is split across two calls:
 * UpdateBefore stores the form and object in tempForm and tempUdo, and UpdateAfter reuses them, so
 * it relies on UpdateBefore having run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Wordbook;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler()
        {

        }
        /// <summary>
        /// The Wordbook object is filled from the form, and its LoadToFormBeforeAdd result decides
        /// whether the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and rewritten. The
                // finally block unfreezes it even if an exception is thrown, so the form never
                // stays frozen.
                Form.Freeze(true);
                IWordbook Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (Udo as UIUDOBean).LoadFromForm(Form);
                // A false result means the object refused the add. SetBubbleEvent(false) then
                // cancels the add, and ErrorDescription supplies the message text.
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { Udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a half-finished check never lets the data
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // writes the same object back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { tempUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Uses tempUdo and tempForm as UpdateBefore left them. Errors here are only shown and the
        /// event is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", new object[] { e.Message });
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IWordbook Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (Udo as UIUDOBean).LoadFromForm(Form);
                // CanDelete alone decides whether the delete is blocked. A false result cancels it
                // with the object's ErrorDescription.
                if (!Udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { Udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                var Udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Wordbook) as IWordbook;
                (Udo as UIUDOBean).LoadFromForm(Form);
                (Udo as UIUDOBean).LoadToForm(Form);
                // Writing the values back through LoadToForm is followed by setting the mode to
                // OK. View mode is left unchanged.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    Form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", new object[] { e.Message });
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches this exact string reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
