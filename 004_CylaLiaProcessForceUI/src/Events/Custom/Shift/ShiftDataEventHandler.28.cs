/*
 * Handles the data events of the shift form in the SAP Business One UI. Before an add or an
 * update, it builds a new shift document, fills it from the form, and lets that document's
 * before-add or before-update check decide whether the event goes on. If the check throws, the
 * event is cancelled and a translated error is shown in the status bar. After a load, the document
 * is filled from the form, written back to it, and the form is put in OK mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
[assembly: Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.Shift.*", AttributeTargetMemberAttributes = MulticastAttributes.Public | MulticastAttributes.Protected)]
namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A new shift document is made for each event, so nothing carries over between calls.
            // LoadFromForm must run before the check so the check sees the form's current values.
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag takes the result of the before-add check, so a false result
                // cancels the add. If the check throws, the flag is set to false and the
                // error message is shown.
                SetBubbleEvent((shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($@"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {
                // The exception skipped the check's result, so the update is cancelled here. The
                // translated text is followed by the exception message.
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($@"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Loads from the form and then writes back to it, in that order, so the form shows
            // whatever the document derives from the loaded data.
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (shift as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            // Set after LoadToForm, so the form ends in OK mode even if writing the values changed
            // its mode.
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type must match exactly, including case. Any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
