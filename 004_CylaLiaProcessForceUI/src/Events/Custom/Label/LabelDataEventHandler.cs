/*
 * Handles data events for the label form. Before add, update and delete, it builds a label
 * document from the factory, fills it from the form and checks it. If the check fails or throws,
 * it shows a status bar error and calls SetBubbleEvent(false) to cancel the event. After a load,
 * it refreshes the form from the document. The update handlers share the tempForm and tempUdo
 * fields, so the after handler depends on the before handler having run first for the same update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() { }

        /// <summary>
        /// The add is cancelled if LoadToFormBeforeAdd returns false or anything throws, and the
        /// document's ErrorDescription is shown as the reason.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its
                // fields; the finally block unfreezes it on every path, including after an
                // exception.
                form.Freeze(true);
                // A new document is created for each event. If the factory result is not an ILabel
                // or UIUDOBean, the as casts yield null and the exception that follows is caught
                // below, cancelling the add.
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ENG_LabelDocument) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)udo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Once the add has gone through, the FileNameDs user data source is reset to an
                // empty value. A failure here is only reported, because the record is already
                // written.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields because OnFormDataUpdateAfter reuses this same form and
                // document instead of building new ones.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ENG_LabelDocument) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back onto the form. Errors are
        /// only reported, since the update cannot be cancelled at this point.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ENG_LabelDocument) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete may proceed, and its ErrorDescription is
                // shown when it refuses.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)udo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
                // FileNameDs is cleared here before the delete continues.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                base.SetBubbleEvent(false);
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
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ENG_LabelDocument) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After a load, a form that is not in view mode is put into OK mode, so the values
                // just written by LoadToForm do not count as unsaved edits.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the label type are routed to these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
