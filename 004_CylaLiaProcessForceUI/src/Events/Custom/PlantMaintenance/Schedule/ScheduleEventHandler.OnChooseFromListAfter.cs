/*
 * Fills the plant maintenance schedule form from whatever the user picked in one of its Choose
 * From List pop-ups. The handler reads only the first selected row and loads the current form into
 * a schedule document object. It then branches on the list's UID to write the chosen values into
 * header fields, or into the current line of the serviced items, tasks, materials or tools
 * collections. It blanks dependent fields that no longer match, writes the document back to the
 * form and moves an unchanged form into update mode. The form stays frozen while this runs, and
 * nested finally blocks release the COM objects innermost first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Native;
using CylaLia.Core.UI.Native.Forms.CFL;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;
using System;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a selection. It does nothing in find mode, when nothing is
        /// selected, or when the list UID matches none of the cases. In every other case the whole
        /// form is rebuilt from the document through LoadToForm, not by setting single items.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form, event arguments, selected data table and its rows are all COM objects.
            // Each is acquired here and released in the finally blocks at the end, in reverse
            // order.
            Form form = itemEvent.CurrentForm;
            IChooseFromListEvent cflArgs = itemEvent.CFL_Event;
            // SelectedObjects is null when the pop-up is closed without a choice, which the check
            // below relies on.
            var dataTable = cflArgs.SelectedObjects;
            try
            {
                // In find mode the form's fields are search criteria rather than a document, so no
                // values are copied in.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                if (dataTable == null) return;

                // The rows object is only used for the empty check, but it is a separate COM
                // object, so it gets its own try/finally and release.
                var dataRows = dataTable.Rows;
                try
                {
                    // A data table with zero rows means nothing was picked, so there is nothing to
                    // copy.
                    if (dataRows.Count == 0) return;
                    try
                    {
                        // Freezing stops the form repainting while LoadToForm rewrites many items.
                        // The finally below unfreezes it even if a case throws, so the form is
                        // never left frozen.
                        form.Freeze(true);
                        // A fresh schedule document is filled from the form's current state, so
                        // edits not yet saved are kept. Each case changes only some fields before
                        // writing everything back.
                        ISchedule doc = (ISchedule)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_PMSchedule); doc.LoadFromForm(form, true);
                        string Cfl = cflArgs.ChooseFromListUID;
                        // The CFL UID says which field or matrix column opened the pop-up. A UID
                        // with no case leaves the form as it was, apart from the freeze and
                        // unfreeze.
                        switch (Cfl)
                        {
                            //PM Class
                            case "CFL_HeaderPmClass":
                                {
                                    // Every case reads row 0 only, so if several rows were
                                    // selected the others are ignored. An empty key leaves the
                                    // document and form unchanged.
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        doc.U_PMClassCode = code;
                                        doc.LoadToForm(form);
                                        // A form in OK mode is switched to update mode so the
                                        // changed values can be saved. Add mode and update mode
                                        // are left as they are. Every case repeats this step after
                                        // LoadToForm.
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Maintainable Item
                            case "CFL_HeaderMiCode":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        // Description, class and category come from the chosen
                                        // maintainable item's own record, so the header stays
                                        // consistent with that item.
                                        string description = dataTable.GetValue("U_Description", 0).ToString();
                                        string miClass = dataTable.GetValue("U_MIClass", 0).ToString();
                                        string miCategory = dataTable.GetValue("U_MICategory", 0).ToString();
                                        doc.U_MICode = code;
                                        doc.U_MIName = description;
                                        doc.U_MIClassCode = miClass;
                                        doc.U_MICategoryCode = miCategory;
                                        // GetEMTypes returns the meter types allowed for the new
                                        // class, category and item. If the header's current meter
                                        // type is not among them, both the meter type and its unit
                                        // are blanked. This keeps a meter that does not fit the
                                        // new item from being kept.
                                        if (!MaintenanceOrderTools.GetEMTypes("", doc.U_MIClassCode, doc.U_MICategoryCode, doc.U_MICode).Contains(doc.U_MeterType))
                                        {
                                            doc.U_MeterUnit = "";
                                            doc.U_MeterType = "";
                                        }
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Maintainable Item Class
                            case "CFL_HeaderMiClass":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        // Picking a class blanks the item code, name and category,
                                        // because they may belong to the previous class.
                                        doc.U_MICode = "";
                                        doc.U_MIName = "";
                                        doc.U_MIClassCode = code;
                                        doc.U_MICategoryCode = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Maintainable Item Category
                            case "CFL_HeaderMiCategory":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        doc.U_MICode = "";
                                        doc.U_MIName = "";
                                        doc.U_MICategoryCode = code;
                                        // The category's own U_ClassCode overwrites the header
                                        // class, so a category can never sit under a class it does
                                        // not belong to.
                                        doc.U_MIClassCode = dataTable.GetValue("U_ClassCode", 0).ToString();
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Meter Types
                            case "CFL_MeterTypes":
                                {
                                    // Code and unit are read before the empty check. If Code is
                                    // empty, neither value is used.
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    string UnitCode = dataTable.GetValue("U_MeterUnit", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {
                                        doc.U_MeterType = Code;
                                        doc.U_MeterUnit = UnitCode;

                                        // An item already on the header is looked up against the
                                        // active maintainable items for the current class,
                                        // category and new meter type. If the item is no longer
                                        // among them, all four item fields are blanked rather than
                                        // left pointing at an item that does not fit.
                                        if (!String.IsNullOrEmpty(doc.U_MICode))
                                            if (!MaintenanceOrderTools.GetMaintainableItems(includeInactive: false, miClass: doc.U_MIClassCode, miCategory: doc.U_MICategoryCode, meterType: doc.U_MeterType).Contains(doc.U_MICode))
                                            {
                                                doc.U_MICategoryCode = "";
                                                doc.U_MIClassCode = "";
                                                doc.U_MICode = "";
                                                doc.U_MIName = "";
                                            }
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                        // Runs after LoadToForm, so which controls can be edited
                                        // is decided from the new meter type as it now appears on
                                        // the form.
                                        PMScheduleTools.SetControlsAccess(form, doc);
                                    }
                                }
                                break;
                            //MO Class
                            case "CFL_HeaderMoClass":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        // A new order class blanks category and template, since
                                        // both are picked within a class.
                                        doc.U_MOClassCode = code;
                                        doc.U_MOCategoryCode = "";
                                        doc.U_MOTemplate = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MO Category
                            case "CFL_HeaderMoCategory":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        // The category record supplies its class, and the template
                                        // is blanked because it was chosen under the old category.
                                        doc.U_MOCategoryCode = code;
                                        doc.U_MOClassCode = dataTable.GetValue("U_ClassCode", 0).ToString();
                                        doc.U_MOTemplate = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MO Template
                            case "CFL_HeaderMoTemplate":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        // A template carries its own class and category, so all
                                        // three are set together from the template's record.
                                        doc.U_MOClassCode = dataTable.GetValue("U_MOClassCode", 0).ToString();
                                        doc.U_MOTemplate = code;
                                        doc.U_MOCategoryCode = dataTable.GetValue("U_MOCategoryCode", 0).ToString();
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Maint Item
                            case "CFL_MIsMiCode":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        string mIClassText = dataTable.GetValue("U_MIClass", 0).ToString();
                                        string mICategoryText = dataTable.GetValue("U_MICategory", 0).ToString();
                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        doc.ServicedMIs.U_MICode = code;

                                        doc.ServicedMIs.U_Description = dataTable.GetValue("U_Description", 0).ToString();
                                        doc.ServicedMIs.U_MIClassCode = mIClassText;
                                        doc.ServicedMIs.U_MICategoryCode = mICategoryText;

                                        // Header defaults are copied into the line. Fields guarded
                                        // by IsNullOrEmpty are filled only when the line has no
                                        // value yet, so values entered per line survive. Unguarded
                                        // fields are always overwritten from the header.
                                        doc.ServicedMIs.U_PMType = doc.U_PMType;
                                        if (String.IsNullOrEmpty(doc.ServicedMIs.U_EMType))
                                            doc.ServicedMIs.U_EMType = doc.U_MeterType;
                                        if (String.IsNullOrEmpty(doc.ServicedMIs.U_MeterUnit))
                                            doc.ServicedMIs.U_MeterUnit = doc.U_MeterUnit;
                                        if (String.IsNullOrEmpty(doc.ServicedMIs.U_MOTemplate))
                                            doc.ServicedMIs.U_MOTemplate = doc.U_MOTemplate;
                                        if (String.IsNullOrEmpty(doc.ServicedMIs.U_MOClassCode))
                                            doc.ServicedMIs.U_MOClassCode = doc.U_MOClassCode;
                                        if (String.IsNullOrEmpty(doc.ServicedMIs.U_MOCategoryCode))
                                            doc.ServicedMIs.U_MOCategoryCode = doc.U_MOCategoryCode;
                                        doc.ServicedMIs.U_TimeBased = doc.U_TimeBased;
                                        // All four date and time fields are set to the company
                                        // date plus one day.
                                        doc.ServicedMIs.U_StartingDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate().AddDays(1);
                                        doc.ServicedMIs.U_StartingTime = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate().AddDays(1);
                                        doc.ServicedMIs.U_RequiredDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate().AddDays(1);
                                        doc.ServicedMIs.U_RequiredTime = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate().AddDays(1);
                                        doc.ServicedMIs.U_PerformEvery = doc.U_PerformEvery;
                                        doc.ServicedMIs.U_PerformEveryType = doc.U_PerformEveryType;
                                        doc.ServicedMIs.U_FreqWarning = doc.U_FreqWarning;
                                        doc.ServicedMIs.U_FreqWarningType = doc.U_FreqWarningType;


                                        doc.ServicedMIs.U_MeterBased = doc.U_MeterBased;
                                        doc.ServicedMIs.U_Extluding = doc.U_Extluding;
                                        doc.ServicedMIs.U_StartingValue = doc.U_StartingValue;
                                        // The required meter value for the line starts at the
                                        // header's starting value, not at a separate header field.
                                        doc.ServicedMIs.U_RequiredMeterValue = doc.U_StartingValue;
                                        doc.ServicedMIs.U_MeterInterval = doc.U_MeterInterval;
                                        doc.ServicedMIs.U_MeterWarning = doc.U_MeterWarning;

                                        doc.ServicedMIs.U_AssignedTo = doc.U_Supervisor;
                                        doc.ServicedMIs.U_DeactivatedDate = doc.U_DeactivatedDate;
                                        doc.ServicedMIs.U_OutOfService = doc.U_OutOfService;
                                        // A zero hours-per-day value on the line is replaced by 8
                                        // hours.
                                        if (doc.ServicedMIs.U_HoursPerDay.TotalSeconds == 0)
                                            doc.ServicedMIs.U_HoursPerDay = TimeSpan.FromHours(8);

                                        doc.LoadToForm(form);
                                        // Cell access for the edited row is set after LoadToForm,
                                        // so it works from the values just written. It takes the
                                        // 1-based matrix row, not the collection index.
                                        PMScheduleTools.SetAccessToCelservicedMiMatrix(form, doc, itemEvent.Row);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Maint Item Class
                            case "CFL_MIsClassCode":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {

                                        // Changing the line's item class blanks category, item
                                        // code and description, the same rule as the header class
                                        // case.
                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        doc.ServicedMIs.U_MIClassCode = Code;
                                        doc.ServicedMIs.U_MICategoryCode = "";
                                        doc.ServicedMIs.U_MICode = "";
                                        doc.ServicedMIs.U_Description = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Maint Item Category
                            case "CFL_MIsCategoryCode":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {

                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        doc.ServicedMIs.U_MICategoryCode = Code;
                                        // Category and class are set together from the category
                                        // record, and the item fields are blanked.
                                        doc.ServicedMIs.U_MIClassCode = dataTable.GetValue("U_ClassCode", 0).ToString();
                                        doc.ServicedMIs.U_MICode = "";
                                        doc.ServicedMIs.U_Description = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs EM Type
                            case "CFL_MIsEmType":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    string UnitCode = dataTable.GetValue("U_MeterUnit", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {
                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        // The meter unit comes from the chosen meter type's
                                        // record, so type and unit change together.
                                        doc.ServicedMIs.U_EMType = Code;
                                        doc.ServicedMIs.U_MeterUnit = UnitCode;
                                        // The && stops the maintainable item lookup when the line
                                        // has no item code. When the line's item does not fit the
                                        // new meter type, class, category, code and description
                                        // are all blanked.
                                        if (!String.IsNullOrEmpty(doc.ServicedMIs.U_MICode) && !MaintenanceOrderTools.GetMaintainableItems(includeInactive: false, miClass: doc.ServicedMIs.U_MIClassCode, miCategory: doc.ServicedMIs.U_MICategoryCode, meterType: doc.ServicedMIs.U_EMType).Contains(doc.ServicedMIs.U_MICode))
                                        {
                                            doc.ServicedMIs.U_MICategoryCode = "";
                                            doc.ServicedMIs.U_MIClassCode = "";
                                            doc.ServicedMIs.U_MICode = "";
                                            doc.ServicedMIs.U_Description = "";
                                        }
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                        // Cell access is reset after the form is rewritten and the
                                        // mode is updated, so it reflects the new meter type.
                                        PMScheduleTools.SetAccessToCelservicedMiMatrix(form, doc, itemEvent.Row);
                                    }
                                }
                                break;
                            //MOs Template
                            case "CFL_MIsTemplate":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {
                                        // The template stores hours per day and duration as whole
                                        // seconds. For example, 28800 becomes 8 hours through
                                        // TimeSpan.FromSeconds below.
                                        int hoursPerDay = dataTable.GetValue("U_HoursPerDay", 0);
                                        int moDuration = dataTable.GetValue("U_Duration", 0);

                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        doc.ServicedMIs.U_MOTemplate = Code;
                                        doc.ServicedMIs.U_MOClassCode = dataTable.GetValue("U_MOClassCode", 0).ToString();
                                        doc.ServicedMIs.U_MOCategoryCode = dataTable.GetValue("U_MOCategoryCode", 0).ToString();
                                        // Order type and priority arrive as text in the data
                                        // table, and the converters turn them into the values the
                                        // line fields expect.
                                        doc.ServicedMIs.U_MOType = MaintenanceOrderTypeConverter.Convert(dataTable.GetValue("U_MOType", 0).ToString());
                                        doc.ServicedMIs.U_MOPriority = MaintenanceOrderPriorityConverter.Convert(dataTable.GetValue("U_MOPriority", 0).ToString());
                                        doc.ServicedMIs.U_HoursPerDay = TimeSpan.FromSeconds(hoursPerDay);
                                        doc.ServicedMIs.U_MODuration = TimeSpan.FromSeconds(moDuration);

                                        // A template with no hours per day (0 seconds) falls back
                                        // to 8 hours, the same default used when a serviced item
                                        // is picked.
                                        if (doc.ServicedMIs.U_HoursPerDay.TotalSeconds == 0)
                                            doc.ServicedMIs.U_HoursPerDay = TimeSpan.FromHours(8);

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Class
                            case "CFL_MOsClassCode":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {

                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        // A new order class on the line blanks its category and
                                        // template, the same rule as the header order class case.
                                        doc.ServicedMIs.U_MOClassCode = Code;
                                        doc.ServicedMIs.U_MOCategoryCode = "";
                                        doc.ServicedMIs.U_MOTemplate = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Category
                            case "CFL_MOsCategoryCode":
                                {
                                    string Code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(Code))
                                    {

                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        doc.ServicedMIs.U_MOCategoryCode = Code;
                                        // The line's order class is taken from the chosen
                                        // category, and its template is blanked.
                                        doc.ServicedMIs.U_MOClassCode = dataTable.GetValue("U_ClassCode", 0).ToString();
                                        doc.ServicedMIs.U_MOTemplate = "";
                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Last MO
                            case "CFL_MIsLastMoNumber":
                                {
                                    // These lists return documents keyed by DocEntry, an integer,
                                    // so 0 rather than an empty string counts as no selection.
                                    int DocEntry = dataTable.GetValue("DocEntry", 0);
                                    if (DocEntry != 0)
                                    {

                                        int DocNum = dataTable.GetValue("DocNum", 0);
                                        string status = dataTable.GetValue("U_MOStatus", 0).ToString();
                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        // The DocEntry is stored as the reference. The DS_ fields
                                        // only hold the document number as text and its status for
                                        // display on the line.
                                        doc.ServicedMIs.U_LastMODocEntry = DocEntry;
                                        doc.ServicedMIs.DS_LastMODocNum = DocNum.ToString();
                                        doc.ServicedMIs.DS_LastMOStatus = status;

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //MOs Meter Reading
                            case "CFL_MIsMeterReading":
                                {
                                    int DocEntry = dataTable.GetValue("DocEntry", 0);
                                    if (DocEntry != 0)
                                    {

                                        int DocNum = dataTable.GetValue("DocNum", 0);
                                        doc.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        // The meter reading line stores the reading's DocEntry,
                                        // and its DocNum is kept as text for display.
                                        doc.ServicedMIs.U_MeterReading = DocEntry;
                                        doc.ServicedMIs.DS_MeterReadingDocNum = DocNum.ToString();

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Tasks Task
                            case "CFL_TasksTaskCode":
                                {

                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {

                                        string taskName = dataTable.GetValue("U_Description", 0).ToString();
                                        string trade = dataTable.GetValue("U_Trade", 0).ToString();
                                        // Duration is read as seconds and converted with
                                        // TimeSpan.FromSeconds. For example, 5400 becomes 1.5
                                        // hours.
                                        int duration = dataTable.GetValue("U_EstimatedDuration", 0);
                                        int peopleReq = dataTable.GetValue("U_PeopleRequired", 0);
                                        int lineNum = itemEvent.Row - 1;
                                        doc.Tasks.SetCurrentLine(lineNum);

                                        doc.Tasks.U_TaskCode = code;
                                        doc.Tasks.U_TaskName = taskName;
                                        doc.Tasks.U_Trade = trade;
                                        doc.Tasks.U_EstimatedDuration = TimeSpan.FromSeconds(duration);
                                        doc.Tasks.U_PeopleRequired = peopleReq;
                                        // After Add, the filled line is selected again so that
                                        // U_LineNum is read from that task. That line number ties
                                        // the checklist built from the task template to this task.
                                        doc.Tasks.Add();
                                        doc.Tasks.SetCurrentLine(lineNum);
                                        int lineNumber = doc.Tasks.U_LineNum;
                                        doc.CreateChecklistFromTaskTemplate(code, lineNumber);

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Mat list code
                            case "CFL_MatListCode":
                                {

                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {

                                        doc.U_MaterialListCode = code;
                                        doc.U_MaterialListName = dataTable.GetValue("U_Description", 0).ToString();
                                        doc.U_MaterialListClass = dataTable.GetValue("U_Class", 0).ToString();

                                        // Existing material lines are removed from the last to the
                                        // first, so deleting one never shifts the position of a
                                        // line still to be deleted.
                                        for (int i = doc.Materials.Count - 1; i >= 0; i--)
                                        {
                                            doc.Materials.DelRowAtPos(i);
                                        }

                                        // Each material row from GetMaterialData for the chosen
                                        // list is written into the line at Count - 1, and then Add
                                        // is called. The next row therefore targets whichever line
                                        // is last after that Add.
                                        foreach (var material in GetMaterialData(code))
                                        {
                                            doc.Materials.SetCurrentLine(doc.Materials.Count - 1);
                                            doc.Materials.U_ItemCode = material.ItemCode;
                                            doc.Materials.U_ItemName = material.ItemName;
                                            doc.Materials.U_RevisionCode = material.RevisionCode;
                                            doc.Materials.U_Quantity = material.Quantity;
                                            doc.Materials.U_UoM = material.UnitOfMeasure;
                                            doc.Materials.U_WhsCode = material.WarehouseCode;
                                            doc.Materials.U_IssueType = material.IssueType;
                                            doc.Materials.Add();
                                        }

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Item Code
                            case "CFL_ItemCode":
                                {
                                    // The item list is keyed by ItemCode and ItemName rather than
                                    // Code, unlike the other lists here.
                                    string code = dataTable.GetValue("ItemCode", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        doc.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        doc.Tools.U_ItemCode = code;
                                        doc.Tools.U_ItemName = dataTable.GetValue("ItemName", 0).ToString();
                                        // Serial number and description are blanked because a
                                        // serial picked earlier belonged to the previous item.
                                        doc.Tools.U_SerialNo = "";
                                        doc.Tools.U_Description = "";

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Tool Code
                            case "CFL_ToolMICode":
                                {
                                    string code = dataTable.GetValue("Code", 0).ToString();
                                    if (!String.IsNullOrEmpty(code))
                                    {
                                        doc.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        doc.Tools.U_MICode = code;
                                        // The tool's item name comes from the Name column rather
                                        // than U_Description.
                                        doc.Tools.U_MIName = dataTable.GetValue("Name", 0).ToString();

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;
                            //Serial No
                            case "CFL_ToolSerialNo":
                                {
                                    // The serial number's AbsEntry is stored in U_SerialNo, and
                                    // its DistNumber becomes the description shown on the line.
                                    string absEntry = dataTable.GetValue("AbsEntry", 0).ToString();
                                    if (!string.IsNullOrEmpty(absEntry))
                                    {
                                        doc.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        doc.Tools.U_SerialNo = absEntry;
                                        doc.Tools.U_Description = dataTable.GetValue("DistNumber", 0).ToString();

                                        doc.LoadToForm(form);
                                        if (form.Mode == BoFormMode.fm_OK_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                                    }
                                }
                                break;

                        }
                    }
                    finally
                    {
                        // Unfreezing here runs after any early exit or exception inside the
                        // switch, so the form repaints again.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // Releasing the rows object here frees it before the outer objects it came
                    // from.
                    Memory.ReleaseComObject(dataRows);
                }
            }
            finally
            {
                // These run on every path out of the method, including the find mode and null
                // selection returns, so the COM objects are released even when nothing was copied.
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflArgs);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
