/*
 * Wires the wordbook form's data events to a wordbook document: each handler builds a fresh
 * document through the factory, fills it from the form with LoadFromForm, and then asks it to
 * check or rewrite the form. A failed check or a thrown exception shows a status-bar error, and
 * the before-handlers also call SetBubbleEvent(false). The update pair is the one place that
 * shares state: OnFormDataUpdateBefore stores the form and document in fields that
 * OnFormDataUpdateAfter reads, so the two must run in that order for the same form.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    class WordbookDataEventHandler : ApplicationDataEvent
    {
        public WordbookDataEventHandler() { }
        /// <summary>
        /// Lets the document validate and adjust the form before an add; a false result from
        /// LoadToFormBeforeAdd carries its reason in ErrorDescription.
        /// </summary>
        [LogChannel]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is undone in the finally block, so the form is unfrozen even when the
                // factory, the load or the check throws.
                oForm.Freeze(true);
                IWordbook doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Wordbook) as IWordbook;
                doc.LoadFromForm(oForm);
                if (!doc.LoadToFormBeforeAdd(oForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", doc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        [LogChannel]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// These two fields hold only the most recent update and are overwritten by each
        /// OnFormDataUpdateBefore call.
        /// </summary>
        IWordbook tempUdo;
        SAPbouiCOM.Form tempForm;
        [LogChannel]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the add and delete handlers, this one does not freeze the form.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Wordbook) as IWordbook;
                tempUdo.LoadFromForm(tempForm);
                // A false result reports ErrorDescription and turns off bubbling, just as the add
                // path does.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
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
        [LogChannel]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document built before the update back into the same form once the
                // update has run.
                tempUdo.LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                // Errors here are only displayed; SetBubbleEvent is not called in this
                // after-handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex.Message);
            }
        }
        [LogChannel]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IWordbook doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Wordbook) as IWordbook;
                doc.LoadFromForm(oForm);
                // CanDelete decides whether the record may be removed, and ErrorDescription gives
                // the reason when it may not.
                if (!doc.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", doc.ErrorDescription);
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
                oForm.Freeze(false);
            }
        }
        [LogChannel]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IWordbook doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Wordbook) as IWordbook;
                // Reads the loaded record into the document and then writes the document back, so
                // the form shows what the document derives from that data.
                doc.LoadFromForm(oForm);
                doc.LoadToForm(oForm);
                // The mode is set to OK after LoadToForm changes the form's values, so the freshly
                // loaded record shows as unchanged, and view mode is left as it is.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;                
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        [LogChannel]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handleResult = false;
            // Only the DORBEFEN_Wordbook form type is handled, and events from every other form type
            // are ignored.
            handleResult = businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
            return handleResult;
        }
    }
}
