/*
 * Handles data events of the shift form in the SAP Business One client. Before an add or update,
 * it builds a new shift document through the factory, fills it from the form, and lets that
 * document's before-add or before-update result decide whether the event continues. A thrown
 * exception shows a translated error on the status bar and cancels the event. After a record
 * loads, the document is read from the form and written back, and the form returns to OK mode.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {

        public ShiftDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (item as UIUDOBean).LoadFromForm(form);
            // LoadFromForm runs before this try, so an exception from it is not shown on the
            // status bar and does not reach SetBubbleEvent(false).
            try
            {
                // The bool returned by LoadToFormBeforeAdd decides whether the add goes ahead; the
                // exception path cancels the add.
                SetBubbleEvent((item as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The text is the translated message for the key, then a colon and the exception
                // message, shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (item as UIUDOBean).LoadFromForm(form);
            // As with add, LoadFromForm sits outside the try.
            try
            {
                // The result of LoadToFormBeforeUpdate decides whether the update proceeds; the
                // catch below reports the error and cancels the update.
                SetBubbleEvent((item as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OShift) as IShift;
            (item as UIUDOBean).LoadFromForm(form);
            (item as UIUDOBean).LoadToForm(form);
            
            // Resetting to OK mode after LoadToForm keeps its writes from leaving the loaded
            // record marked as changed.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Shift reach the handlers above; this must match the
            // EnableEvent form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
