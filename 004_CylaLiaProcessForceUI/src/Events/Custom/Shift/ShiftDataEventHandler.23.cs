/*
 * Handles data events for forms of type DORBEFEN_Shift, which HandleEvent filters on. Before an
 * add or update, it creates a shift document from the factory, fills it from the form and lets its
 * before-add or before-update routine return whether the event may continue. If that routine
 * throws, the event is cancelled and a translated error appears in the status bar. After a load,
 * the document is read from the form and written back, and the form is then set to OK mode.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Shift;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            IShift data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ShiftDocument) as IShift;
            (data as UIUDOBean).LoadFromForm(CurrentForm);
            // Only the before-add routine is guarded here, so an exception thrown while reading
            // the form reaches the caller instead.
            try
            {
                // The routine's boolean result is passed to SetBubbleEvent, so false stops the
                // add.
                SetBubbleEvent((data as UIUDOBean).LoadToFormBeforeAdd(CurrentForm));
            }
            catch (Exception ex)
            {
                // Setting false cancels the add whenever the routine throws, so no partly checked
                // record is saved.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            IShift data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ShiftDocument) as IShift;
            (data as UIUDOBean).LoadFromForm(CurrentForm);
            try
            {
                // The before-update routine's boolean result decides through SetBubbleEvent
                // whether the update proceeds.
                SetBubbleEvent((data as UIUDOBean).LoadToFormBeforeUpdate(CurrentForm));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            IShift data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ShiftDocument) as IShift;
            (data as UIUDOBean).LoadFromForm(CurrentForm);
            (data as UIUDOBean).LoadToForm(CurrentForm);
            // OK mode is set last, after the document's values have been written back to the form.
            CurrentForm.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Shift are handled; others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
