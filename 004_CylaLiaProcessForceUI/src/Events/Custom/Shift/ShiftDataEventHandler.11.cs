/*
 * Handles data events for forms of type "DORBEFEN_Shift". Before an add or update, it builds a
 * shift object from the form's current values and lets that object's check decide whether the
 * operation goes ahead. After a load, it writes the object's values back into the form. Each
 * handler makes a fresh object through the factory, so no state is shared between events, and
 * HandleEvent selects which forms reach these handlers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Tables;
using CylaLia.ProcessForce.API.Documents.Shift;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ptShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);

            try
            {
                // The flag returned by LoadToFormBeforeAdd is passed to SetBubbleEvent, so false
                // from the check cancels the add.
                this.SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // If the check throws, the add is blocked and the exception is
                // only reported on the status bar, not rethrown.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Nothing further is done once an add has succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ptShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);

            try
            {
                // Same flow as the add case, but with the update check deciding whether the update
                // proceeds.
                this.SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // A throwing check blocks the update and is reported with the update error text
                // instead of being rethrown.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ptShift) as IShift;
            (udo as UIUDOBean).LoadFromForm(form);
            (udo as UIUDOBean).LoadToForm(form);
            // Resets the form to OK mode after LoadToForm writes values, so the freshly loaded
            // record is not shown as edited.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this exact form type is handled, and the string comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
