/*
 * Validates and fills Shift form data around add, update and load events. Each handler builds a
 * new Shift document from the factory and loads it from the current form. Before add or update, a
 * bean method's boolean result decides whether the event goes on. An exception cancels the event
 * and shows a translated error in the status bar. After load, the document writes its values back
 * to the form, and the form is put in OK mode. The handlers share no state between events.
 */
using System;
using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// Events are enabled for the DORBEFEN_Shift form type; HandleEvent further restricts handling to
    /// that same form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh document is created on every event, so no Shift data carries over from one
            // event to the next.
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result becomes the bubble flag: true lets the add go ahead, false
                // stops it.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                // An exception is shown as a short error in the status bar and is not rethrown;
                // the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                        SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // Same pattern as the add: the bean's result decides whether the update goes
                // ahead.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // A failure cancels the update and reports the translated update error with the
                // exception message.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                        SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            (shift as UIUDOBean).LoadToForm(form);
            // This is set after LoadToForm so the form ends in OK mode, whatever mode writing the
            // values left it in.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly DORBEFEN_Shift are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
