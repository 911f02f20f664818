/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_MeterRead" and moves their
 * data through a meter reading document object. Each flow creates an empty document from
 * UdoFactoryClass, fills it from the form or loads it by DocEntry, changes it, and then writes it
 * back to the form or to the database. The private helpers all finish the same way:
 * SetBubbleEvent(false), then on success reopen the saved document by DocEntry, show a translated
 * status message and close the current form, or on failure just unfreeze it.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the user changed the item's value and the item is listed in
                // ItemsToValidate; other validations do nothing.
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            // Starts from a blank document so that LoadFromForm alone decides its
                            // field values.
                            var meterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                            (meterReading as UIUDOBean).LoadFromForm(form);
                            // Only a change in ValueTbx reloads the reading data and updates the
                            // form's controls; any other listed item just makes a round trip from
                            // the form, through the document and back.
                            if (itemEvent.ItemUID == "ValueTbx")
                            {
                                (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                                API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meterReading);
                            }
                            (meterReading as UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            // Runs even when loading throws, so the form is never left frozen and
                            // its COM reference is always released.
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this form type, the same one named in the EnableEvent
                // attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_MeterRead";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void AddMeterReadingDocument(Form form)
        {
            // Does nothing outside Add mode; the form is not even frozen.
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                form.Freeze(true);
                var meterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                (meterReading as UIUDOBean).LoadFromForm(form, true);
                Boolean result = false;
                try
                {
                    // A return value of 0 from Add counts as success; any other code or an
                    // exception counts as failure.
                    result = meterReading.Add() == 0;
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    result = false;
                }
                finally
                {
                    // Stops the event from bubbling on both success and failure.
                    SetBubbleEvent(false);
                    if (result)
                    {
                        // Reopens the form using the DocEntry that the document holds after Add.
                        FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", meterReading.DocEntry.ToString(), ObjectTypes.MeterReading);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        // Switches the form to OK mode before closing it.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        form.Close();
                    }
                    else
                    {
                        // The form is unfrozen only on failure, when it stays open; on success it
                        // is closed instead.
                        form.Freeze(false);
                    }
                }
            }
        }

        private void PropagateReadingData(Form form)
        {
            var oldMeterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
            (oldMeterReading as UIUDOBean).LoadFromForm(form);
            // For an existing document, the key comes from the form; in Add mode it is replaced
            // after Add.
            int docEntry = oldMeterReading.DocEntry;
            Boolean result = false;
            Boolean formClosed = false;
            try
            {
                form.Freeze(true);
                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    result = oldMeterReading.Add() == 0;
                    docEntry = oldMeterReading.DocEntry;
                    (oldMeterReading as UIUDOBean).LoadToForm(form);
                    // Despite its name, this flag only stops form values from being laid over the
                    // newly added document, which was just written back to the form.
                    formClosed = true;
                }
                else
                {
                    // An existing document skips Add and goes straight to the update below.
                    result = true;
                }
                if (result)
                {
                    var meterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                    // Example: in OK mode with DocEntry 15 on the form, the document is loaded by
                    // key "15", the form's values are laid over it, SaveMeterData runs, and Update
                    // must return 0.
                    meterReading.GetByKey(docEntry.ToString());
                    if (!formClosed)
                    {
                        (meterReading as UIUDOBean).LoadFromForm(form);
                    }

                    (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).SaveMeterData();
                    result = meterReading.Update() == 0;
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                result = false;
            }
            finally
            {
                SetBubbleEvent(false);
                if (result)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), ObjectTypes.MeterReading);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                }
                else
                {
                    form.Freeze(false);
                }
            }
        }

        private void CloseDocument(Form form)
        {
            var oldMeterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
            (oldMeterReading as UIUDOBean).LoadFromForm(form);
            // A reading that is already Closed returns early, before the form is frozen, so there
            // is nothing to unfreeze.
            if (oldMeterReading.U_Status == API.Documents.PlantMaintenance.Common.MeterReadingStatus.Closed)
            {
                return;
            }

            form.Freeze(true);
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                // Item "1" is the form's standard Add/Update button. Clicking it when the form is
                // not in OK mode saves pending edits before the document is loaded by key.
                FormTools.ClickOnItem(form, "1");
            }
            // The DocEntry is taken from values read before the click above.
            int docEntry = oldMeterReading.DocEntry;
            Boolean result = false;
            try
            {
                var meterReading = (IMeterReading)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                meterReading.GetByKey(docEntry.ToString());
                (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).CloseCheckPoint();
                result = meterReading.Update() == 0;
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                result = false;
            }
            finally
            {
                SetBubbleEvent(false);
                if (result)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), ObjectTypes.MeterReading);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                }
                else
                {
                    // On failure the form stays open and is unfrozen so the user can keep working
                    // in it.
                    form.Freeze(false);
                }
            }
        }
    }
}
