/*
 * Ties the capacity calendar form's data events to a calendar document object, which a factory
 * builds fresh for each event and fills from the form's current values. Before an add or update,
 * the document's check decides through SetBubbleEvent whether the action goes ahead. If the check
 * throws, a translated error goes to the status bar and the action is stopped. After a load or
 * update, the document writes its data back to the form. HandleEvent limits which forms reach
 * these overrides.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// The attribute uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // A new document with an empty argument is made per event, so nothing carries over
                // between events; it is filled from the form before its result is asked for.
                CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar cc = UdoFactoryClass.CreateDocument<ICapacityCalendar>(string.Empty);
                cc.LoadFromForm(form);
                try
                {
                    // The bool returned by the document's pre-add check is passed on as the bubble
                    // flag, so false cancels the add.
                    SetBubbleEvent(cc.LoadToFormBeforeAdd(form));
                }
                catch (System.Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // An exception from the check is not rethrown; it is shown with the translated
                    // prefix and its message, and the add is blocked.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                // Failures while creating or filling the document are outside the inner handler
                // and propagate to the caller unchanged.
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar cc = UdoFactoryClass.CreateDocument<ICapacityCalendar>(string.Empty);
                cc.LoadFromForm(form);
                try
                {
                    SetBubbleEvent(cc.LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // As with add, a throwing check blocks the update instead of propagating.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Errors from Add are ignored, so a later update on a form that already has
                    // "Load" carries on with the existing data source.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {

                }

                CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar cc = UdoFactoryClass.CreateDocument<ICapacityCalendar>(string.Empty);
                cc.LoadFromForm(form);
                cc.LoadToForm(form);

                // "Load" is set only after LoadToForm returns, so an exception there leaves its
                // previous value.
                form.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar cc = UdoFactoryClass.CreateDocument<ICapacityCalendar>(string.Empty);
                cc.LoadFromForm(form);
                cc.LoadToForm(form);
                // The mode is set after LoadToForm's writes, so the freshly loaded record is left
                // in OK mode.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_CapCalendar" reach the overrides above; every other
                // form is ignored.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";

                return result;
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
