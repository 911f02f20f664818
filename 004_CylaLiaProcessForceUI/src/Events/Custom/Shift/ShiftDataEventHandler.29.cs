/*
 * Handles data events for DORBEFEN_Shift forms by building a new Shift document from
 * UdoFactoryClass and filling it from the form with LoadFromForm. Before an add or an update, the
 * document's LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides whether the operation
 * continues. An exception from that call is shown on the status bar as a translated message and
 * cancels the operation. After a record loads, the document is copied from the form and written
 * back, and the form is returned to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// Data events for DORBEFEN_Shift forms: validates the record before add or update.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (t as UIUDOBean).LoadFromForm(frm);

            try
            {
                // The bool returned by LoadToFormBeforeAdd becomes the bubble flag, so a false
                // result stops the add.
                SetBubbleEvent((t as UIUDOBean).LoadToFormBeforeAdd(frm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    Translation.GetTranslatedMessage("DORBEFEN_AddError"),
                    ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Cancels the add after an exception so the record is not saved.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (t as UIUDOBean).LoadFromForm(frm);

            try
            {
                // The bool returned by LoadToFormBeforeUpdate becomes the bubble flag, so a false
                // result stops the update.
                SetBubbleEvent((t as UIUDOBean).LoadToFormBeforeUpdate(frm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                   Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),
                   ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Cancels the update after an exception so the changes are not saved.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (t as UIUDOBean).LoadFromForm(frm);
            (t as UIUDOBean).LoadToForm(frm);

            // LoadToForm has just written values into the form, so OK mode is set afterwards to
            // show the loaded record as unchanged.
            frm.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from DORBEFEN_Shift forms are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
