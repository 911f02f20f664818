/*
 * Runs SAP Business One form data events for the "DORBEFEN_Shift" form, which HandleEvent selects
 * by exact FormTypeEx match. Before an add or an update, each handler asks the UDO factory for a
 * new shift document, fills it from the form, and lets the bean's before-add or before-update call
 * decide whether the event goes on. An exception in that call cancels the event and shows a
 * translated error on the status bar. After a load, the bean is read from the form, written back,
 * and the form is put into OK mode. Every handler builds its own bean, so no state carries over
 * between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var shift = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            {
                // Only the before-add call is inside the try; an exception from the factory or
                // LoadFromForm is not caught here.
                try
                {
                    // The bean's return value becomes the bubble flag, so returning false cancels
                    // the add; if an exception is thrown the add is cancelled as well.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }

        }

        /// <summary>
        /// Nothing happens after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var shift = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            {
                try
                {
                    // Works like the add path: a false result or a thrown exception cancels the
                    // update.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }


        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            {
                var shiftFactory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
                (shiftFactory as UIUDOBean).LoadFromForm(form);
                (shiftFactory as UIUDOBean).LoadToForm(form);
                // Writing values through LoadToForm can leave the form marked as changed, so OK
                // mode shows the loaded record as unmodified.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
