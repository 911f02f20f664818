/*
 * Applies choose-from-list selections to the meter reading form after the user picks a value. The
 * handler reads the first selected row, builds a meter reading document from the form's current
 * values and sets the chosen field on it. It then writes the document back to the form. Depending
 * on the list, it also reloads meter data or sets the meter and status fields. After any applied
 * selection, a form in OK mode moves to update mode. COM objects taken from the event are released
 * in nested finally blocks on every path.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{

    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
            DataTable dataTable = oCFLEvent.SelectedObjects;

            try
            {
                // Find mode returns before any document is built; the outer finally still releases
                // the table, event and form.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                if (dataTable == null)
                    return;

                DataRows rows = dataTable.Rows;
                try
                {
                    // An empty selection returns here, and the inner finally still releases the
                    // rows.
                    if (rows.Count == 0)
                        return;

                    try
                    {
                        // Redraw is frozen while several fields are rewritten. The finally
                        // unfreezes the form even if loading or writing throws.
                        form.Freeze(true);

                        // The document starts blank and is then filled from the form. Values
                        // already on screen survive, and only the chosen field differs when it is
                        // written back.
                        IMeterReading meterReading = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
                        (meterReading as UIUDOBean).LoadFromForm(form);

                        switch (oCFLEvent.ChooseFromListUID)
                        {
                            case "CFLMICodes":
                                // Only row 0 is read, so if several rows are selected, only the
                                // first is used.
                                dynamic miCode = dataTable.GetValue("Code", 0).ToString();

                                if (!string.IsNullOrEmpty(miCode))
                                {
                                    // The code is assigned before LoadMeterReadingData is called,
                                    // so that call works from the newly chosen value rather than
                                    // the one loaded from the form.
                                    meterReading.U_MICode = miCode;
                                    (meterReading as global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                                    (meterReading as UIUDOBean).LoadToForm(form);

                                    // Only OK mode is switched, which marks a saved record as
                                    // changed. Add and update modes are left as they are.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                                break;
                            case "CFLMainOrders":
                                // Maintenance orders are taken by DocEntry, while the other lists
                                // here take Code.
                                dynamic mainOrder = dataTable.GetValue("DocEntry", 0).ToString();

                                if (!string.IsNullOrEmpty(mainOrder))
                                {
                                    // This branch only sets the order field and does not call
                                    // LoadMeterReadingData.
                                    meterReading.U_MaintenanceOrder = mainOrder;
                                    (meterReading as UIUDOBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                                break;
                            case "CFLPhsMICodes":
                                dynamic physicalMiCode = dataTable.GetValue("Code", 0).ToString();

                                if (!string.IsNullOrEmpty(physicalMiCode))
                                {
                                    // Choosing a physical item also forces the meter flag to YES
                                    // and the status to Opened.
                                    meterReading.U_PhysicalMICode = physicalMiCode;
                                    meterReading.U_Meter = Meter.YES;
                                    meterReading.U_Status = MeterReadingStatus.Opened;
                                    (meterReading as UIUDOBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                                break;

                            case "CFLMeterTypes":
                                dynamic meterType = dataTable.GetValue("Code", 0).ToString();

                                if (!string.IsNullOrEmpty(meterType))
                                {
                                    meterReading.U_MeterType = meterType;
                                    // The unit is read from the U_MeterUnit column of the same
                                    // selected row, so that column must be in the list's result
                                    // table.
                                    meterReading.U_MeterUnit = dataTable.GetValue("U_MeterUnit", 0).ToString();
                                    (meterReading as global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                                    (meterReading as UIUDOBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                                break;
                            case "CFLTempMainOrders":
                                dynamic templateMainOrder = dataTable.GetValue("Code", 0).ToString();

                                if (!string.IsNullOrEmpty(templateMainOrder))
                                {
                                    meterReading.U_TemplateMainOrder = templateMainOrder;
                                    (meterReading as UIUDOBean).LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                                break;
                        }

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // Rows are released before the table they came from.
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                // These releases run after the form is unfrozen, on every path including the early
                // returns.
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(oCFLEvent);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
