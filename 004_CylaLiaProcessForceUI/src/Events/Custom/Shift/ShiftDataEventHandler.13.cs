/*
 * Handles SAP Business One data events for the Shift form. Before an add or update, a new Shift
 * document is built through the UDO factory and filled from the form, and its before-add or
 * before-update check decides whether the event goes on. After a load, the document reads the form
 * and writes back to it, and the form is returned to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created empty and gets all its data from the form on the next line,
            // so it reflects the form's current values rather than stored data.
            var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of LoadToFormBeforeAdd decides whether the add goes on; if it throws,
                // the add is cancelled and the exception is shown on the status bar.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception nexc)
            {
                // Cancelling first means the add is blocked even though only a status bar message
                // follows.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), nexc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same path as the add handler, with the before-update check and an update
        /// error text.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception nexc)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), nexc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);
            // Set last, so the form ends in OK mode whatever writing the values back to it
            // changed.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
