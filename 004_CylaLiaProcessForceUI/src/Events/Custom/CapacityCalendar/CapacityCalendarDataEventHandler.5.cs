/*
 * Handles SAP Business One data events for forms of type DORBEFEN_CapCalendar by moving data
 * between the form and a capacity calendar document made by the UDO factory. Before an add or
 * update, the form is read into a fresh document, and the boolean from its before-add or
 * before-update check decides whether the event bubbles on. Any exception shows a translated error
 * on the status bar and cancels the event. The update-before handler keeps the form and document
 * in fields so that the update-after handler can write that same document back to the form. This
 * means update-after depends on update-before having run first for the same update.
 */
using System;
using SAPbouiCOM;
using SAPinterface.Data.AP;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Documents;
using System.Windows.Forms;
using Form = SAPbouiCOM.Form;
using CylaLia.Core;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Forms.CapacityCalendarControl;
using Newtonsoft.Json;
using CylaLia.Core.Logger;
using CylaLia.ProcessForce.FunctionalUtilities.Extensions;
using CylaLia.ProcessForce.FunctionalUtilities.Translator;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {

        //----------------------------------------------------------------------------------------------------

        public CapacityCalendarDataEventHandler() { }

        //----------------------------------------------------------------------------------------------------

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Create a fresh document for each add and fill it from the form, so nothing is
                // carried over from earlier events.
                Form addedForm = businessObjectInfo.CurrentForm;
                ICapacityCalendar addedCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (addedCapCalUdo as UIUDOBean).LoadFromForm(addedForm);

                try
                {
                    // A false result from the check cancels the add, the same way an exception
                    // does.
                    this.SetBubbleEvent((addedCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(addedForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
        }

        //----------------------------------------------------------------------------------------------------

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Stored in fields, not locals, because OnFormDataUpdateAfter reuses this form and
                // document once the update is done.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (this.tempCapCalUdo as UIUDOBean).LoadFromForm(this.tempForm);

                try
                {
                    // A false result cancels the update, and the stored fields keep this attempt's
                    // values.
                    this.SetBubbleEvent((this.tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
        }

        //----------------------------------------------------------------------------------------------------

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // The empty catch lets the update go on when adding "Load" fails, such as when an
                // earlier update already added it.
                try { this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch (Exception) { }

                (this.tempCapCalUdo as UIUDOBean).LoadToForm(this.tempForm);

                // Set after LoadToForm, so the value is in place once the form has been refilled.
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
        }

        //----------------------------------------------------------------------------------------------------

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form editedCapacityCalendarForm = businessObjectInfo.CurrentForm;

                // The document is filled from the loaded form and then written straight back, so
                // LoadToForm can fill whatever it derives from the stored data.
                ICapacityCalendar capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (capacityCalendar as UIUDOBean).LoadFromForm(editedCapacityCalendarForm);
                (capacityCalendar as UIUDOBean).LoadToForm(editedCapacityCalendarForm);

                // Returning to OK mode afterwards keeps the writes from LoadToForm from leaving
                // the form marked as changed.
                editedCapacityCalendarForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        //----------------------------------------------------------------------------------------------------

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Only events from this form type are handled; the comparison is exact and
                // case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
        }

        //----------------------------------------------------------------------------------------------------
    }
}
