/*
 * Handles data events of the capacity calendar form. Before an add or update, it builds a fresh
 * capacity calendar document from the form's current values and lets that document's check decide
 * whether the event goes ahead. Add and load use a local document. Update keeps the form and
 * document in the tempForm and tempCapCalUdo fields so that OnFormDataUpdateAfter can write the
 * same document back, which means that method relies on OnFormDataUpdateBefore having run first.
 * HandleEvent limits the handler to one form type.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler: ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
            : base()
        {

        }
        /// <summary>
        /// The result of LoadToFormBeforeAdd becomes the bubble flag, so a false return stops the
        /// add without any status bar message from this method.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm;
            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                // Each call creates a new document and fills it from the form, so values from an
                // earlier event do not carry over into this check.
                ICapacityCalendar tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(currentForm);
                try
                {
                    this.SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm));
                }
                catch (Exception ex)
                {
                    // Any exception from the check is shown on the status bar with the translated
                    // add-error prefix, and the add is then cancelled by setting the bubble flag
                    // to false.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception exc)
            {
                throw;
            }
            }
            /// <summary>
            /// Works like the add check but uses the update check and the update-error prefix, and
            /// stores its form and document for the after-update step.
            /// </summary>
            public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
            {

                try
                {
                    // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this
                    // exact form and document once the update has finished.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                    try
                    {
                        this.SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception exc)
                {
                    throw;
                }


            }

            /// <summary>
            /// Writes the document kept by OnFormDataUpdateBefore back into the form, using
            /// whatever values the shared fields hold at that moment.
            /// </summary>
            public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    try
                    {
                        // Any failure here is ignored, such as the data source already existing
                        // from an earlier update, so the refill below still runs.
                        tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception ee)
                    {
                        //nothing to worry about
                    }

                    (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                    // The Load value is set to 2 only after LoadToForm has refilled the form.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception exc)
                {
                    throw;
                }

            }

            public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                SAPbouiCOM.Form currentForm;
                try
                {
                    currentForm = businessObjectInfo.CurrentForm;
                    ICapacityCalendar tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    (tempCapCalUdo as UIUDOBean).LoadFromForm(currentForm);
                    (tempCapCalUdo as UIUDOBean).LoadToForm(currentForm);
                    // The mode is set to OK after the document is written back, so the loaded
                    // record is presented as unchanged.
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    throw;
                }

            }

            /// <summary>
            /// Returns true only when the form type matches DORBEFEN_CapCalendar exactly, using
            /// case-sensitive string equality.
            /// </summary>
            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
                }
                catch (Exception exc)
                {
                    throw;
                }

            }
        }
        }
