/*
 * Validates and refreshes shift documents in response to SAP Business One form data events. Before
 * an add or an update, a new shift document is built from the form's current data, and its check
 * result decides whether the operation goes ahead. After a record loads, the form is written back
 * from such a document and returned to OK mode. Each event creates its own document through the
 * factory, so no state carries from one event to the next. An exception while checking shows a
 * translated error on the status bar and cancels the event.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// The same form type string is compared again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            // The document is created with an empty key and then filled only from what the form
            // currently shows.
            IShift baseDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Shift) as IShift;
            (baseDocument as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bool returned by LoadToFormBeforeAdd becomes the bubble-event flag, so false
                // stops the add.
                SetBubbleEvent((baseDocument as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }

            catch (Exception exception)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), exception.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Clearing the flag here means a failed check blocks the add instead of letting it
                // through.
                SetBubbleEvent(false);
            }


        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift baseDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Shift) as IShift;
            (baseDocument as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((baseDocument as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }

            catch (Exception exception)
            {
                // Here the flag is cleared before the message is shown, the reverse of the add
                // path, with the same result.
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exception.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift baseDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_Shift) as IShift;
            (baseDocument as API.Core.UIUDOBean).LoadFromForm(form);
            (baseDocument as API.Core.UIUDOBean).LoadToForm(form);
            // Writing values back can mark the form as changed, so resetting to OK mode shows the
            // loaded record as unedited.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Shift are handled; every other form type is passed over.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";

            return result;
        }

    }
}
