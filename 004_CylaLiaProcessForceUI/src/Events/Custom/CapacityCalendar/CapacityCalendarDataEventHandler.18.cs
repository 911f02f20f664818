/*
 * Handles data events of the capacity calendar form by round-tripping the form through a capacity
 * calendar document object. Before an add or update, a new document is filled from the form, and
 * its check result decides whether the action continues; errors are reported on the status bar and
 * cancel the action. The update path stores the form and document in shared fields so the
 * after-update handler can write the document back. After a load, the form is refreshed the same
 * way and put back into OK mode.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() { }
        #region AddEvent
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // A new capacity calendar document is built for each add and then filled from the
                // form's current values, so the check works on what the user entered.
                var capCal = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CapacityCalendarType) as ICapacityCalendar;
                (capCal as UIUDOBean).LoadFromForm(oForm);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd becomes the bubble event, so a
                    // false result stops the add.
                    this.SetBubbleEvent((capCal as UIUDOBean).LoadToFormBeforeAdd(oForm));
                }
                catch (Exception ex)
                {
                    // Any exception during the check is shown as a translated add error followed
                    // by the exception text, and the add is then cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region UpdateEvent
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
                // These fields carry the form and document over to OnFormDataUpdateAfter, so that
                // handler relies on this one having run first.
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CapacityCalendarType) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // As with the add, a false result from LoadToFormBeforeUpdate cancels the
                    // update.
                    this.SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                try
                {
                    // Any failure from adding the Load data source is ignored, so the reload below
                    // runs either way.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // The Load data source is set only after the stored document has been written back
                // to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
                throw;
            }
           
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // The form is read into a fresh document and written straight back, which
                // refreshes the form from the document's view of the loaded data.
                var capCal = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CapacityCalendarType) as ICapacityCalendar;
                (capCal as UIUDOBean).LoadFromForm(oForm);
                (capCal as UIUDOBean).LoadToForm(oForm);
                // The form is set to OK mode after LoadToForm has written into it, so the freshly
                // loaded record is shown as unchanged.
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (Exception)
            {
                throw;
            }
            

        }
        #endregion
        /// <summary>
        /// Only data events from forms of type DORBEFEN_CapCalendar reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive; any other form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception)
            {
                throw;
            }
            
        }
    }
}
