/*
 * Handles data events for the capacity calendar form. Before an add or update, it builds a
 * capacity calendar document from the form, and that document's LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate result decides whether the event goes ahead. Any exception shows a
 * translated error on the status bar and cancels the event. The update-before step stores the form
 * and document in the fields tempForm and tempCapCalUdo, and the update-after step writes that
 * same document back to the form. After a record loads, the form data is passed through a new
 * document and back into the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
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
        public CapacityCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// The document is filled from the form's current, unsaved values, so the check sees
        /// exactly what the user is about to add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sourceForm = businessObjectInfo.CurrentForm;
            var tmpCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ccCapacityCalendar) as ICapacityCalendar;
            {
                (tmpCapCalUdo as UIUDOBean).LoadFromForm(sourceForm);
                try
                {
                    // Passing false to SetBubbleEvent stops the add, and passing true lets it go
                    // ahead.
                    SetBubbleEvent((tmpCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(sourceForm));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Unlike the add path, this keeps the form and document in fields, so
        /// OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.tempForm = businessObjectInfo.CurrentForm;
            this.tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ccCapacityCalendar) as ICapacityCalendar;
            {
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having stored tempForm and tempCapCalUdo for this
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The add throws when the form already has a "Load" source, for example after an
                // earlier update. The empty catch ignores that, so the source is created only once
                // per form.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            (this.tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            // This is set only after LoadToForm has written the document back.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        /// <summary>
        /// OK mode is set last, so the form does not stay in whatever mode the write-back left it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sourceForm = businessObjectInfo.CurrentForm;
            var tmpCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ccCapacityCalendar) as ICapacityCalendar;
            {
                (tmpCapCalUdo as UIUDOBean).LoadFromForm(sourceForm);
                (tmpCapCalUdo as UIUDOBean).LoadToForm(sourceForm);

                sourceForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on the same form type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
