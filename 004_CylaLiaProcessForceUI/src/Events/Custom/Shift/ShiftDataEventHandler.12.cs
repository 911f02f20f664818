/*
 * Reacts to data events on the shift form: for each event a fresh IShift document is created by
 * the factory and filled from the form. Before an add or update, the boolean returned by the
 * document decides whether the event goes on, and any exception is shown on the status bar and
 * stops it. After a load, the document writes its values back and the form is reset to OK mode.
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
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // A new document per event keeps nothing between events; LoadFromForm runs before the
            // try, so only errors from the add step reach the status bar.
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // The returned value decides whether the add proceeds. If an exception is thrown,
                // the add is cancelled in the catch block.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // The text joins the translated add-error message and the exception text as
                // "<translation>: <message>", shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Stops the add so the record is not written.
                SetBubbleEvent(false);
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // True lets the update go ahead, false stops it.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            (shift as UIUDOBean).LoadToForm(form);
            // Writing values into the form can take it out of OK mode, so resetting it shows the
            // loaded record as unchanged.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for forms whose FormTypeEx is exactly "DORBEFEN_Shift".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
