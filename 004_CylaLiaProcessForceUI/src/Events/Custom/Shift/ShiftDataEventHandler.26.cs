/*
 * Handles data events for forms of type "DORBEFEN_Shift". Before an add or update, it builds a
 * shift document from the form through the factory and runs the bean's matching before-add or
 * before-update step, whose bool result decides whether the save goes ahead. After a load, it
 * rebuilds the document from the form, writes it back and puts the form in OK mode. The class
 * keeps no fields, so each callback works on its own new document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.BusinessObjectTypes;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using ConnectionHolder = CylaLia.Core.Connection.ConnectionHolder;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Creation and LoadFromForm sit outside the try, so an exception from either is not
            // caught here.
            IShift udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bool returned by validation becomes the bubble flag, so false cancels the
                // add. If validation throws, the add is cancelled and the status bar message
                // results.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // Cancelling first ensures a failed validation never lets the add through,
                // whatever the status bar call does.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {
                // Same contract as the add path: a false result or an exception cancels the
                // update.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);
            (udo as UIUDOBean).LoadToForm(form);
            // Writing values back can mark the form as changed, so forcing OK mode shows the
            // loaded record as unmodified.
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match against the same form type named in the attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Shift");
        }
    }
}
