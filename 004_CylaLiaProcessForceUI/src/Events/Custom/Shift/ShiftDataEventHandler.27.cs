/*
 * Handles SAP Business One data events for the shift form. HandleEvent limits handling to forms of
 * type "DORBEFEN_Shift". The add, update and load handlers each create a new shift object from the
 * factory and fill it from the current form. Before an add or update, the object's check sets the
 * bubble flag that lets the save go ahead, and any exception cancels the save with a translated
 * status-bar error. After a load, the object writes its data back to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.Database.QueryManagers;
using CylaLia.ProcessForce.Information.Capacities;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.Database;
using System;
using Diag = System.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {

        }

        #region Document Add
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new shift object is built for every event, so no state carries over between
            // events.
            IShift shift = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bool from LoadToFormBeforeAdd becomes the bubble flag, so false cancels the
                // add just as an exception does.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false);
                // An exception cancels the add; the error appears in the status bar.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }


        }
        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion
        #region Document Update
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift shift = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            try
            {
                // Works the same way as the add path, but through the update check.
                SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // An exception cancels the update, and the status bar shows it under the update
                // error message key.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        #endregion




        #region Document Load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IShift shift = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Shift) as IShift;
            (shift as UIUDOBean).LoadFromForm(form);
            (shift as UIUDOBean).LoadToForm(form);
            // LoadToForm has just written values to the form, so the mode is reset and the freshly
            // loaded document does not show as edited.
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, so only this exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
