/*
 * Handles SAP Business One data events for the DORBEFEN_Shift form by building a Shift document
 * through the UDO factory and moving values between it and the form. Before an add or update, the
 * form's values are loaded into a new document. The result of LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate is then passed to SetBubbleEvent, and an exception cancels the event with
 * a translated status bar error. After a load, the document reads the form, writes back to it, and
 * the form is put in OK mode. HandleEvent limits all of this to the shift form type.
 */
using System;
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
        public ShiftDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A new document is created for each event, so nothing carries over between events,
            // and LoadFromForm fills it before any check runs.
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (doc as UIUDOBean).LoadFromForm(form);

            try
            {
                // The bool returned here goes straight to SetBubbleEvent, so a false result stops
                // the add.
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception exBefore)
            {
                // If validation throws, the bubble flag is cleared so the add is cancelled, and the
                // message appears on the status bar.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exBefore.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (doc as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception exBefore)
            {
                // As in the add path, an exception clears the bubble flag and the update is
                // cancelled, with the UpdateError text shown.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exBefore.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            }
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (doc as UIUDOBean).LoadFromForm(form);
            (doc as UIUDOBean).LoadToForm(form);
            // OK mode is set last, after LoadToForm has written values to the form.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handleEvent;
            // Only forms of type DORBEFEN_Shift are handled; events from any other form are ignored
            // by this handler.
            handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
            return handleEvent;
        }
    }
}
