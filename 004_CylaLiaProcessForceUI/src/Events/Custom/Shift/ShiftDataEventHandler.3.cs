/*
 * Handles data events for forms whose type is "DORBEFEN_Shift". Before an add, before an update
 * and after a load, each handler builds a new shift document from the factory, fills it from the
 * current form and then lets the document act on that form. Before add and update, the document's
 * return value decides whether the event goes on. An exception there cancels the event and shows a
 * translated error on the status bar. After a load, the document writes back into the form, and
 * the form is then put in OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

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
            Form form = businessObjectInfo.CurrentForm;
            // The document is loaded from the form before the try block, so an exception thrown
            // while loading skips the status bar message in this method.
            CylaLia.ProcessForce.API.Documents.Shift.IShift shift = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ShiftDoc) as CylaLia.ProcessForce.API.Documents.Shift.IShift);
            ((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
            try
            {
                // The bubble flag comes from the shift's own check, so a false result cancels the
                // add. If the check throws, the add is cancelled and the status bar message is
                // shown.
                SetBubbleEvent(((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.Shift.IShift shift = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ShiftDoc) as CylaLia.ProcessForce.API.Documents.Shift.IShift;
            ((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
            try
            {
                // This works like the add path: a false result from the document's update check
                // cancels the update.
                SetBubbleEvent(((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.Shift.IShift shift = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ShiftDoc) as CylaLia.ProcessForce.API.Documents.Shift.IShift;
            ((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
            ((shift as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
            // Writing values into the form can take it out of OK mode. Setting the mode here shows
            // the loaded record as unchanged.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// This returns true only when the form type matches the same string named in the attribute
        /// on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
