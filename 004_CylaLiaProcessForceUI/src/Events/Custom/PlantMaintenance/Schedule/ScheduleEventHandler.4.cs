/*
 * Handles the choose-from-list after-events on the DORBEFEN_PMSchedule form and copies the picked
 * record's values into the schedule. The handler reads the form into an ISchedule entity created
 * by the UDO factory. Depending on which lookup fired, it changes header fields or one line of the
 * ServicedMIs, Tasks, Materials or Tools child collections, then writes the entity back to the
 * form. Dependent codes are cleared or derived so that class, category, maintainable item, meter
 * type and order template stay consistent with the new pick. The form is frozen during the update,
 * and every COM object taken from the event is released in nested finally blocks.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a choose-from-list selection. Only the first selected row
        /// (index 0) is read, so extra rows of a multiple selection have no effect. A lookup UID
        /// not listed in the switch still loads the form into an entity but changes nothing on the
        /// form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form, the lookup event and its selection are COM objects. All three, plus the
            // rows collection, are released in the finally blocks below, so none of them may be
            // kept or used after this method returns.
            var form = itemEvent.CurrentForm;
            var effectedChooseFromList = itemEvent.CFL_Event;
            var selectedObjects = effectedChooseFromList.SelectedObjects;
            try
            {
                // Find mode is skipped because the form is then being used for searching rather
                // than editing. A null selection means nothing was chosen. Returning here still
                // runs the outer finally, which releases the event objects.
                if (form.Mode == BoFormMode.fm_FIND_MODE || selectedObjects == null)
                    return;
                var rows = selectedObjects.Rows;
                try
                {
                    // An empty row set means nothing was picked. The return still runs the inner
                    // finally that releases rows, then the outer one.
                    if (rows.Count == 0)
                        return;
                    try
                    {
                        // Freezing stops the form from redrawing while many fields are written.
                        // The finally at the end of this block unfreezes it even when a case
                        // throws, so the form is not left frozen.
                        form.Freeze(true);
                        // A fresh entity is created for each event and filled from the form next.
                        // Every change is therefore applied on top of the values currently on
                        // screen, including unsaved edits, and written back with LoadToForm. The
                        // form, not this object, carries the state from one event to the next.
                        ISchedule rUDOEntity = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_PMSchedule);
                        (rUDOEntity as UIUDOBean).LoadFromForm(form);
                        // Each case reads the picked record and updates the entity, then writes it
                        // back with LoadToForm. It then moves the form from OK to Update mode so
                        // the change counts as unsaved; Add mode is left as it is. Cases keyed by
                        // a code ignore an empty key, so a blank pick changes nothing.
                        switch (effectedChooseFromList.ChooseFromListUID)
                        {
                            case "CFL_HeaderPmClass":
                                // Only the PM class code is set; no dependent header fields are
                                // cleared.
                                var pmClassCode = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(pmClassCode))
                                {
                                    rUDOEntity.U_PMClassCode = pmClassCode;
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_HeaderMiCode":
                                // Picking a maintainable item also copies its name, class and
                                // category. The header hierarchy therefore follows the item
                                // instead of being cleared.
                                string miCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(miCode))
                                {
                                    var miName = selectedObjects.GetValue("U_Description", 0).ToString();
                                    var miClass = selectedObjects.GetValue("U_MIClass", 0).ToString();
                                    var miCategory = selectedObjects.GetValue("U_MICategory", 0).ToString();
                                    rUDOEntity.U_MICode = miCode;
                                    rUDOEntity.U_MIName = miName;
                                    rUDOEntity.U_MIClassCode = miClass;
                                    rUDOEntity.U_MICategoryCode = miCategory;
                                    // The current meter type is kept only if it is among the EM
                                    // types returned for the new class, category and item.
                                    // Otherwise type and unit are both blanked, so they never
                                    // disagree with the item. For example, if the item's list
                                    // lacks the header's meter type, both fields become empty.
                                    if (!MaintenanceOrderTools.GetEMTypes("", rUDOEntity.U_MIClassCode, rUDOEntity.U_MICategoryCode, rUDOEntity.U_MICode).Contains(rUDOEntity.U_MeterType))
                                    {
                                        rUDOEntity.U_MeterUnit = "";
                                        rUDOEntity.U_MeterType = "";
                                    }
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_HeaderMiClass":
                                // Choosing an item class invalidates everything below it, so
                                // category, item code and item name are cleared.
                                var miClassCode = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(miClassCode))
                                {
                                    rUDOEntity.U_MIClassCode = miClassCode;
                                    rUDOEntity.U_MICategoryCode = "";
                                    rUDOEntity.U_MICode = "";
                                    rUDOEntity.U_MIName = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_HeaderMiCategory":
                                var miCategoryCode = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(miCategoryCode))
                                {
                                    rUDOEntity.U_MICategoryCode = miCategoryCode;
                                    // The category's own U_ClassCode overwrites the header class,
                                    // which keeps class and category consistent. The item below
                                    // them is cleared.
                                    rUDOEntity.U_MIClassCode = selectedObjects.GetValue("U_ClassCode", 0).ToString();
                                    rUDOEntity.U_MICode = "";
                                    rUDOEntity.U_MIName = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MeterTypes":
                                string newCode7 = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(newCode7))
                                {
                                    // The meter unit comes from the chosen meter type record, so
                                    // type and unit are always set together.
                                    string newCode6 = selectedObjects.GetValue("U_MeterUnit", 0).ToString();
                                    rUDOEntity.U_MeterType = newCode7;
                                    rUDOEntity.U_MeterUnit = newCode6;
                                    // After a new meter type, an item already chosen is kept only
                                    // if it is still among the maintainable items for the current
                                    // class, category and meter type. If it is not, the whole item
                                    // hierarchy is cleared, class included. When no item is
                                    // chosen, the lookup is skipped.
                                    if (!string.IsNullOrEmpty(rUDOEntity.U_MICode) && !MaintenanceOrderTools.GetMaintainableItems("", false, rUDOEntity.U_MIClassCode, rUDOEntity.U_MICategoryCode, rUDOEntity.U_MeterType, "").Contains(rUDOEntity.U_MICode))
                                    {
                                        rUDOEntity.U_MICategoryCode = "";
                                        rUDOEntity.U_MIClassCode = "";
                                        rUDOEntity.U_MICode = "";
                                        rUDOEntity.U_MIName = "";
                                    }
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    // Control access is recomputed from the entity that already
                                    // holds the new meter type and any cleared item fields.
                                    PMScheduleTools.SetControlsAccess(form, rUDOEntity);
                                }
                                break;
                            case "CFL_HeaderMoClass":
                                var newCode12 = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(newCode12))
                                {
                                    // An MO class pick clears the category and template that
                                    // belonged under the old class.
                                    rUDOEntity.U_MOClassCode = newCode12;
                                    rUDOEntity.U_MOCategoryCode = "";
                                    rUDOEntity.U_MOTemplate = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_HeaderMoCategory":
                                var moCategoryCode = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(moCategoryCode))
                                {
                                    rUDOEntity.U_MOCategoryCode = moCategoryCode;
                                    // The category brings its own class along, and the template is
                                    // cleared.
                                    rUDOEntity.U_MOClassCode = selectedObjects.GetValue("U_ClassCode", 0).ToString();
                                    rUDOEntity.U_MOTemplate = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_HeaderMoTemplate":
                                var newCode10 = selectedObjects.GetValue("Code", 0).ToString();
                                if (!string.IsNullOrEmpty(newCode10))
                                {
                                    // A template fixes both its MO class and its category, so both
                                    // header fields are overwritten from the template record.
                                    string templateClassCode = selectedObjects.GetValue("U_MOClassCode", 0);
                                    string templateCategoryCode = selectedObjects.GetValue("U_MOCategoryCode", 0);
                                    rUDOEntity.U_MOTemplate = newCode10;
                                    rUDOEntity.U_MOClassCode = templateClassCode;
                                    rUDOEntity.U_MOCategoryCode = templateCategoryCode;
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsMiCode":
                                string newCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(newCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_MICode = newCode;
                                    rUDOEntity.ServicedMIs.U_Description = selectedObjects.GetValue("U_Description", 0).ToString();
                                    rUDOEntity.ServicedMIs.U_MIClassCode = selectedObjects.GetValue("U_MIClass", 0).ToString();
                                    rUDOEntity.ServicedMIs.U_MICategoryCode = selectedObjects.GetValue("U_MICategory", 0).ToString();
                                    // The line's PM type always follows the header's PM type.
                                    rUDOEntity.ServicedMIs.U_PMType = rUDOEntity.U_PMType;
                                    // Meter type, meter unit, template, MO class and MO category
                                    // are taken from the header only when the line has none, so
                                    // values already set on the line survive. The fields after
                                    // these are overwritten from the header unconditionally.
                                    if (string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_EMType))
                                        rUDOEntity.ServicedMIs.U_EMType = rUDOEntity.U_MeterType;
                                    if (string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_MeterUnit))
                                        rUDOEntity.ServicedMIs.U_MeterUnit = rUDOEntity.U_MeterUnit;
                                    if (string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_MOTemplate))
                                        rUDOEntity.ServicedMIs.U_MOTemplate = rUDOEntity.U_MOTemplate;
                                    if (string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_MOClassCode))
                                        rUDOEntity.ServicedMIs.U_MOClassCode = rUDOEntity.U_MOClassCode;
                                    if (string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_MOCategoryCode))
                                        rUDOEntity.ServicedMIs.U_MOCategoryCode = rUDOEntity.U_MOCategoryCode;
                                    rUDOEntity.ServicedMIs.U_TimeBased = rUDOEntity.U_TimeBased;
                                    // All four start and required date and time fields get the
                                    // same value: the company date plus one day. A new item line
                                    // is therefore first due on the following day, and the same
                                    // DateTime supplies both the date and the time parts.
                                    var startDate = ConnectionHolder.GetCompanyDate("").AddDays(1d);
                                    rUDOEntity.ServicedMIs.U_StartingDate = startDate;
                                    rUDOEntity.ServicedMIs.U_StartingTime = startDate;
                                    rUDOEntity.ServicedMIs.U_RequiredDate = startDate;
                                    rUDOEntity.ServicedMIs.U_RequiredTime = startDate;
                                    rUDOEntity.ServicedMIs.U_PerformEvery = rUDOEntity.U_PerformEvery;
                                    rUDOEntity.ServicedMIs.U_PerformEveryType = rUDOEntity.U_PerformEveryType;
                                    rUDOEntity.ServicedMIs.U_FreqWarning = rUDOEntity.U_FreqWarning;
                                    rUDOEntity.ServicedMIs.U_FreqWarningType = rUDOEntity.U_FreqWarningType;
                                    rUDOEntity.ServicedMIs.U_MeterBased = rUDOEntity.U_MeterBased;
                                    rUDOEntity.ServicedMIs.U_Extluding = rUDOEntity.U_Extluding;
                                    rUDOEntity.ServicedMIs.U_StartingValue = rUDOEntity.U_StartingValue;
                                    // The required meter value starts equal to the starting value
                                    // rather than being offset by the interval.
                                    rUDOEntity.ServicedMIs.U_RequiredMeterValue = rUDOEntity.U_StartingValue;
                                    rUDOEntity.ServicedMIs.U_MeterInterval = rUDOEntity.U_MeterInterval;
                                    rUDOEntity.ServicedMIs.U_MeterWarning = rUDOEntity.U_MeterWarning;
                                    // The header's supervisor becomes the line's assignee.
                                    rUDOEntity.ServicedMIs.U_AssignedTo = rUDOEntity.U_Supervisor;
                                    rUDOEntity.ServicedMIs.U_DeactivatedDate = rUDOEntity.U_DeactivatedDate;
                                    rUDOEntity.ServicedMIs.U_OutOfService = rUDOEntity.U_OutOfService;
                                    // A zero hours-per-day is replaced by eight hours, so a newly
                                    // picked item line never carries a zero working day.
                                    if (rUDOEntity.ServicedMIs.U_HoursPerDay.TotalSeconds == 0d)
                                        rUDOEntity.ServicedMIs.U_HoursPerDay = new TimeSpan(8, 0, 0);
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    // Cell access for this matrix row is set after the line is
                                    // written, using the event's 1-based row directly.
                                    PMScheduleTools.SetAccessToCelservicedMiMatrix(form, rUDOEntity, itemEvent.Row);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsClassCode":
                                string lineMiClassCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(lineMiClassCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    // A new item class on the line clears the line's category,
                                    // item code and description.
                                    rUDOEntity.ServicedMIs.U_MIClassCode = lineMiClassCode;
                                    rUDOEntity.ServicedMIs.U_MICategoryCode = "";
                                    rUDOEntity.ServicedMIs.U_MICode = "";
                                    rUDOEntity.ServicedMIs.U_Description = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsCategoryCode":
                                string lineMiCategoryCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(lineMiCategoryCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_MICategoryCode = lineMiCategoryCode;
                                    // The line's class is taken from the category record, and the
                                    // item below is cleared.
                                    rUDOEntity.ServicedMIs.U_MIClassCode = selectedObjects.GetValue("U_ClassCode", 0).ToString();
                                    rUDOEntity.ServicedMIs.U_MICode = "";
                                    rUDOEntity.ServicedMIs.U_Description = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsEmType":
                                string emType = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(emType))
                                {
                                    // The meter unit comes with the EM type record, so the two
                                    // change together on the line.
                                    string meterUnit = selectedObjects.GetValue("U_MeterUnit", 0).ToString();
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_EMType = emType;
                                    rUDOEntity.ServicedMIs.U_MeterUnit = meterUnit;
                                    // This applies the same rule as the header meter-type case,
                                    // but to the line. A chosen item is kept only if it is still
                                    // maintainable under the line's class, category and new EM
                                    // type; otherwise the line's item hierarchy is cleared.
                                    if (!string.IsNullOrEmpty(rUDOEntity.ServicedMIs.U_MICode) && !MaintenanceOrderTools.GetMaintainableItems("", false, rUDOEntity.ServicedMIs.U_MIClassCode, rUDOEntity.ServicedMIs.U_MICategoryCode, rUDOEntity.ServicedMIs.U_EMType, "").Contains(rUDOEntity.ServicedMIs.U_MICode))
                                    {
                                        rUDOEntity.ServicedMIs.U_MICategoryCode = "";
                                        rUDOEntity.ServicedMIs.U_MIClassCode = "";
                                        rUDOEntity.ServicedMIs.U_MICode = "";
                                        rUDOEntity.ServicedMIs.U_Description = "";
                                    }
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    // Cell access is refreshed because the EM type and possibly
                                    // the item fields changed on this row.
                                    PMScheduleTools.SetAccessToCelservicedMiMatrix(form, rUDOEntity, itemEvent.Row);
                                }
                                break;
                            case "CFL_MIsTemplate":
                                string template = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(template))
                                {
                                    string moClassCode = selectedObjects.GetValue("U_MOClassCode", 0);
                                    string moCategory = selectedObjects.GetValue("U_MOCategoryCode", 0);
                                    string moType = selectedObjects.GetValue("U_MOType", 0);
                                    string moPriority = selectedObjects.GetValue("U_MOPriority", 0);
                                    // Hours per day and duration arrive as integers counted in
                                    // seconds.
                                    int hoursPerDay = selectedObjects.GetValue("U_HoursPerDay", 0);
                                    int duration = selectedObjects.GetValue("U_Duration", 0);
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_MOTemplate = template;
                                    rUDOEntity.ServicedMIs.U_MOClassCode = moClassCode;
                                    rUDOEntity.ServicedMIs.U_MOCategoryCode = moCategory;
                                    // The template's MO type arrives as a string and is converted
                                    // to the line's MO type value.
                                    rUDOEntity.ServicedMIs.U_MOType = MaintenanceOrderTypeConverter.Convert(moType);
                                    rUDOEntity.ServicedMIs.U_MOPriority = moPriority;
                                    // As seconds, a value of 28800 becomes 8 hours and 5400
                                    // becomes 1 hour 30 minutes.
                                    rUDOEntity.ServicedMIs.U_HoursPerDay = new TimeSpan(0, 0, hoursPerDay);
                                    rUDOEntity.ServicedMIs.U_MODuration = new TimeSpan(0, 0, duration);
                                    // A template with zero hours per day falls back to 8 hours,
                                    // the same default used for a new item line. A zero duration
                                    // is kept as zero.
                                    if (rUDOEntity.ServicedMIs.U_HoursPerDay.TotalSeconds == 0d)
                                        rUDOEntity.ServicedMIs.U_HoursPerDay = new TimeSpan(8, 0, 0);
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MOsClassCode":
                                string lineMoClassCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(lineMoClassCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    // A new MO class on the line clears that line's category and
                                    // template.
                                    rUDOEntity.ServicedMIs.U_MOClassCode = lineMoClassCode;
                                    rUDOEntity.ServicedMIs.U_MOCategoryCode = "";
                                    rUDOEntity.ServicedMIs.U_MOTemplate = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MOsCategoryCode":
                                string newCode11 = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(newCode11))
                                {
                                    // The category's class is read before the cursor moves, so the
                                    // line's class always matches the chosen category.
                                    string categoryClassCode = selectedObjects.GetValue("U_ClassCode", 0).ToString();
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_MOCategoryCode = newCode11;
                                    rUDOEntity.ServicedMIs.U_MOClassCode = categoryClassCode;
                                    rUDOEntity.ServicedMIs.U_MOTemplate = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsLastMoNumber":
                                // This lookup is keyed by DocEntry, so 0, rather than an empty
                                // string, means nothing usable was picked.
                                int lastMoDocEntry = selectedObjects.GetValue("DocEntry", 0);
                                if (lastMoDocEntry != 0)
                                {
                                    int lastMoDocNum = selectedObjects.GetValue("DocNum", 0);
                                    string lastMoStatus = selectedObjects.GetValue("U_MOStatus", 0);
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_LastMODocEntry = lastMoDocEntry;
                                    // The document number and status are stored as strings in DS_
                                    // fields next to the DocEntry reference.
                                    rUDOEntity.ServicedMIs.DS_LastMODocNum = lastMoDocNum.ToString();
                                    rUDOEntity.ServicedMIs.DS_LastMOStatus = lastMoStatus;
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MIsMeterReading":
                                // As with the last order, DocEntry 0 means no usable meter reading
                                // was picked.
                                int meterReadingDocEntry = selectedObjects.GetValue("DocEntry", 0);
                                if (meterReadingDocEntry != 0)
                                {
                                    int meterReadingDocNum = selectedObjects.GetValue("DocNum", 0);
                                    ((IUDOChildBean)rUDOEntity.ServicedMIs).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.ServicedMIs.U_MeterReading = meterReadingDocEntry;
                                    // The reading's DocEntry is the stored reference, and its
                                    // DocNum is kept as text in a DS_ field.
                                    rUDOEntity.ServicedMIs.DS_MeterReadingDocNum = meterReadingDocNum.ToString();
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_TasksTaskCode":
                                string taskCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(taskCode))
                                {
                                    string taskName = selectedObjects.GetValue("U_Description", 0);
                                    string trade = selectedObjects.GetValue("U_Trade", 0);
                                    int estimatedDuration = selectedObjects.GetValue("U_EstimatedDuration", 0);
                                    int peopleRequired = selectedObjects.GetValue("U_PeopleRequired", 0);
                                    // taskLine is kept because the cursor must return to the same
                                    // line after Add.
                                    var taskLine = itemEvent.Row - 1;
                                    ((IUDOChildBean)rUDOEntity.Tasks).SetCurrentLine(taskLine);
                                    rUDOEntity.Tasks.U_TaskCode = taskCode;
                                    rUDOEntity.Tasks.U_TaskName = taskName;
                                    rUDOEntity.Tasks.U_Trade = trade;
                                    // Estimated duration is read as seconds: 5400 gives 1 hour 30
                                    // minutes.
                                    rUDOEntity.Tasks.U_EstimatedDuration = TimeSpan.FromSeconds(estimatedDuration);
                                    rUDOEntity.Tasks.U_PeopleRequired = peopleRequired;
                                    ((IUDOChildBean)rUDOEntity.Tasks).Add();
                                    ((IUDOChildBean)rUDOEntity.Tasks).SetCurrentLine(taskLine);
                                    // The cursor was reset to taskLine after Add, so U_LineNum is
                                    // read from the task just filled, whatever line Add leaves
                                    // current. That line number ties the checklist built from the
                                    // task template to this task.
                                    var taskLineNum = ((IUDOChildBean)rUDOEntity.Tasks).U_LineNum;
                                    rUDOEntity.CreateChecklistFromTaskTemplate(taskCode, taskLineNum);
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_MatListCode":
                                string newCode2 = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(newCode2))
                                {
                                    // The material list's name and class come from the list record
                                    // along with its code.
                                    rUDOEntity.U_MaterialListCode = newCode2;
                                    rUDOEntity.U_MaterialListName = selectedObjects.GetValue("U_Description", 0);
                                    rUDOEntity.U_MaterialListClass = selectedObjects.GetValue("U_Class", 0);
                                    // A new material list replaces all existing material lines.
                                    // Rows are deleted from the last index down to 0, so deleting
                                    // one row does not shift the positions still to be deleted.
                                    for (var i = ((IUDOChildBean)rUDOEntity.Materials).Count - 1; i >= 0; i--)
                                        ((IUDOChildBean)rUDOEntity.Materials).DelRowAtPos(i);
                                    // Each material is written to the line at Count - 1 and Add is
                                    // called afterwards, the same fill-then-Add order used for
                                    // task lines.
                                    foreach (MaterialData material in GetMaterialData(newCode2))
                                    {
                                        ((IUDOChildBean)rUDOEntity.Materials).SetCurrentLine(((IUDOChildBean)rUDOEntity.Materials).Count - 1);
                                        rUDOEntity.Materials.U_ItemCode = material.ItemCode;
                                        rUDOEntity.Materials.U_ItemName = material.ItemName;
                                        rUDOEntity.Materials.U_RevisionCode = material.RevisionCode;
                                        rUDOEntity.Materials.U_Quantity = material.Quantity;
                                        rUDOEntity.Materials.U_UoM = material.UnitOfMeasure;
                                        rUDOEntity.Materials.U_WhsCode = material.WarehouseCode;
                                        rUDOEntity.Materials.U_IssueType = material.IssueType;
                                        ((IUDOChildBean)rUDOEntity.Materials).Add();
                                    }
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_ItemCode":
                                string itemCode = selectedObjects.GetValue("ItemCode", 0);
                                if (!string.IsNullOrEmpty(itemCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.Tools).SetCurrentLine(itemEvent.Row - 1);
                                    // A new tool item clears the serial number and its
                                    // description, which were chosen for the previous item.
                                    rUDOEntity.Tools.U_ItemCode = itemCode;
                                    rUDOEntity.Tools.U_ItemName = selectedObjects.GetValue("ItemName", 0);
                                    rUDOEntity.Tools.U_SerialNo = "";
                                    rUDOEntity.Tools.U_Description = "";
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_ToolMICode":
                                string toolMiCode = selectedObjects.GetValue("Code", 0);
                                if (!string.IsNullOrEmpty(toolMiCode))
                                {
                                    ((IUDOChildBean)rUDOEntity.Tools).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.Tools.U_MICode = toolMiCode;
                                    // The tool's item name is read from the Name column, while the
                                    // header and line item lookups use U_Description.
                                    rUDOEntity.Tools.U_MIName = selectedObjects.GetValue("Name", 0);
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                            case "CFL_ToolSerialNo":
                                // The serial's AbsEntry is stored as text in U_SerialNo, and its
                                // DistNumber fills the description.
                                var serialEntry = selectedObjects.GetValue("AbsEntry", 0).ToString();
                                if (!string.IsNullOrEmpty(serialEntry))
                                {
                                    ((IUDOChildBean)rUDOEntity.Tools).SetCurrentLine(itemEvent.Row - 1);
                                    rUDOEntity.Tools.U_SerialNo = serialEntry;
                                    rUDOEntity.Tools.U_Description = selectedObjects.GetValue("DistNumber", 0);
                                    (rUDOEntity as UIUDOBean).LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                        }
                    }
                    finally
                    {
                        // Unfreezing happens before rows is released by the enclosing finally.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // rows has its own finally, so it is freed on every path that obtained it,
                    // including the early return for an empty selection.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                // These releases run on every path, including the early returns for find mode and
                // a null selection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(effectedChooseFromList);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
