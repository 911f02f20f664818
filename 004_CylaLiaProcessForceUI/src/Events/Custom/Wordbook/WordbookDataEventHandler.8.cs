/*
 * Validates and refreshes the "DORBEFEN_Wordbook" form around its data events by moving form data
 * into a wordbook document object from UdoFactoryClass and back. Before add, update and delete, it
 * loads the form into a new document, runs that document's check, and on failure or exception
 * shows a status-bar error and calls SetBubbleEvent(false). After load, the document writes its
 * data back to the form. Update is split over two events: the before-update handler stores the
 * form and document in tempForm and tempUdo, and the after-update handler reuses them.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Wordbook;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    partial class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while it is read and written; the finally
                    // block always unfreezes it, even when an exception is caught.
                    form.Freeze(true);
                    IWordbook _udoObject = UdoFactoryClass.CreateDocument("", ObjectTypes.uoWordbook) as IWordbook;
                    (_udoObject as UIUDOBean).LoadFromForm(form);
                    // A false result means the document rejected the data. Its ErrorDescription is
                    // shown, and SetBubbleEvent(false) reports the event as not to proceed.
                    if (!(_udoObject as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", _udoObject.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions are shown under the same message key as a failed check and also
                    // stop the event, so the add never goes on after an error.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Nothing runs after an add; the form is not refreshed from a document here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { }
            catch (System.Exception) { throw; }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These fields carry state to OnFormDataUpdateAfter, so this handler must run
                    // first for the same form. Unlike add and delete, the form is not frozen here.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoWordbook) as IWordbook;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// If no before-update ran, tempUdo is null, the call throws, and the catch only shows an
        /// error. The update is not stopped here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
                }
            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IWordbook _udoObject = UdoFactoryClass.CreateDocument("", ObjectTypes.uoWordbook) as IWordbook;
                    (_udoObject as UIUDOBean).LoadFromForm(form);
                    // Delete uses CanDelete instead of a form-loading check. A false result shows
                    // ErrorDescription and stops the event as with add.
                    if (!_udoObject.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", _udoObject.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IWordbook _udoObject = UdoFactoryClass.CreateDocument("", ObjectTypes.uoWordbook) as IWordbook;
                    (_udoObject as UIUDOBean).LoadFromForm(form);
                    (_udoObject as UIUDOBean).LoadToForm(form);
                    // After a load, an editable form is set to OK mode; a form in view mode keeps
                    // that mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are only shown; the event is not stopped.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception) { throw; }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses an exact, case-sensitive comparison, so a form type differing only in
                // letter case does not match.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
            }
            catch (System.Exception) { throw; }
        }
    }
}
