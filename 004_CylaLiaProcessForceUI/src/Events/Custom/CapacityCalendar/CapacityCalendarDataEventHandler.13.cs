/*
 * Handles SAP Business One data events for the capacity calendar form. Before an add or an update,
 * it builds a capacity calendar document from the form, and that document's boolean result decides
 * whether the event goes ahead. Any exception is shown on the status bar and cancels the event.
 * For updates, the before handler stores the form and document in fields so the after handler can
 * reload the form from that same document. After a load, the form is refilled from a new document
 * and returned to OK mode.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents._BatchCard;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region FormSetup

            var currentForm = businessObjectInfo.CurrentForm;
            ICapacityCalendar capCalUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar_Object) as ICapacityCalendar;
            capCalUDO.LoadFromForm(currentForm);
            try
            {
                // The document's add check returns the flag that lets SAP continue the add or
                // cancels it.
                SetBubbleEvent(capCalUDO.LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception ex)
            {
                // The translated message goes first, then the exception text, and the add is
                // blocked.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            #endregion
        }
        /// <summary>
        /// These fields are shared between the update handlers, so OnFormDataUpdateBefore must run
        /// before OnFormDataUpdateAfter fills them into the form.
        /// </summary>
        ICapacityCalendar tempCapCalUdo;
        SAPbouiCOM.Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region FormSetup

            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar_Object) as ICapacityCalendar;
            tempCapCalUdo.LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent(tempCapCalUdo.LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            #endregion
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region FormSetup

            // Any failure from Add is ignored, such as the source already existing after an
            // earlier update, so the reload below still runs.
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
            catch (Exception) { }
            tempCapCalUdo.LoadToForm(tempForm);
            // "Load" is set only after LoadToForm has finished refilling the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            #endregion
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region FormSetup

            var currentForm = businessObjectInfo.CurrentForm;
            ICapacityCalendar capCalUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar_Object) as ICapacityCalendar;
            capCalUDO.LoadFromForm(currentForm);
            capCalUDO.LoadToForm(currentForm);
            // OK mode is set after the refill so the form is left in OK mode rather than whatever
            // mode the refill left it in.
            currentForm.Mode = BoFormMode.fm_OK_MODE;
            #endregion
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar");
        }

    }
}
