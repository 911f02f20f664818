/*
 * Runs a screen that filters maintenance orders, then either lists them in a matrix or only counts
 * them, and changes the status of the orders the user ticks. InitializeForm fills the filter combo
 * boxes from MaintenanceOrderTools lookups. It then applies any values handed over through the
 * static External fields, and if a maintainable item code was passed, it loads the orders at once.
 * LoadMaintenanceOrders copies the date boxes into user data sources and turns every non-blank
 * filter data source into a WHERE suffix with GetWhereCondition. It runs the data or count query,
 * fills the MOrdersDt table and the matrix, and then rebuilds the change-status combos from the
 * loaded rows. ChangeMOStatuses reads the ticked rows from that same table and passes their
 * DocEntry values, with the chosen from and to statuses, to MaintenanceOrderTools.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using SAPFORMS=CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ReleaseMaintenanceOrders;
using CylaLia.Core.UI.Tools.Converters; 
using CylaLia.ProcessForce.API.Tools.Converters;
// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders
{
    /// <summary>
    /// The static methods act on whichever form is passed in and keep no state of their own, apart
    /// from the External fields that carry filters into the next initialization.
    /// </summary>
    [LoadForm("DORBEFEN_RelMainOrders", "UI/Forms/Custom/PlantMaintenance/ReleaseMaintenanceOrders/ReleaseMaintenanceOrdersForm.xml", new[] { "DORBEFEN_RelMainOrders" })]
    class ReleaseMaintenanceOrdersForm : SAPFORMS.AbstractFormInitializer
    {
        public ReleaseMaintenanceOrdersForm(Application application) : base(application)
        {

        }
        // Runs the setup steps in a fixed order while the form is frozen, filling the combo boxes,
        // including the matrix column combos, before SetExternalData may load rows. An exception
        // in any step is reported and skips the steps after it. The finally block still shows and
        // unfreezes the form, so the user may get a form with partly filled filters.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                SetComboBoxes(form);
                SetDates(form);
                SetExternalData(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Set in finally, so the form becomes visible even after a failed setup;
                // Freeze(false) pairs with the Freeze(true) above.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Filter combos get each lookup list with an extra "" → "All" entry first, so a blank
        // selection adds no condition in GetWhereCondition. Column combos get the plain lists
        // because they show the values stored in each row. There is no catch here, so a failure
        // propagates to InitializeForm.
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;

            try
            {
                var statuses = MaintenanceOrderTools.GetMOStatuses();
                var statusesWithAll = new Dictionary<string, string>();
                // Dictionary.Add throws ArgumentException if the lookup returns a key that is
                // already present, including an empty key that clashes with the "All" entry; the
                // same holds for the type and employee lists below.
                statusesWithAll.Add("", "All");
                foreach (var status in statuses) statusesWithAll.Add(status.Key, status.Value);
                MaintenanceOrderTools.LoadValidValues(items, "MOStFrCbx", statusesWithAll);
                MaintenanceOrderTools.LoadValidValues(items, "MOStToCbx", statusesWithAll);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "MoStatus", statuses);

                var types = MaintenanceOrderTools.GetMOTypes();
                var typesWithAll = new Dictionary<string, string>();
                typesWithAll.Add("", "All");
                foreach (var type in types) typesWithAll.Add(type.Key, type.Value);
                MaintenanceOrderTools.LoadValidValues(items, "MOTpFrCbx", typesWithAll);
                MaintenanceOrderTools.LoadValidValues(items, "MOTpToCbx", typesWithAll);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "MoType", types);

                var employees = MaintenanceOrderTools.GetEmployees(true);
                var employeesWithAll = new Dictionary<string, string>();
                employeesWithAll.Add("", "All");
                foreach (var employee in employees) employeesWithAll.Add(employee.Key, employee.Value);
                MaintenanceOrderTools.LoadValidValues(items, "CrByFrCbx", employeesWithAll);
                MaintenanceOrderTools.LoadValidValues(items, "CrByToCbx", employeesWithAll);
                MaintenanceOrderTools.LoadValidValues(items, "AsgToFrCbx", employeesWithAll);
                MaintenanceOrderTools.LoadValidValues(items, "AsgToToCbx", employeesWithAll);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "CreatedBy", employees);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "AssignedBy", employees);

                // GetClasses already puts the "All" entry first, so its result goes straight into
                // the filter combo.
                var moClasses = GetClasses("MO");
                MaintenanceOrderTools.LoadValidValues(items, "MoClassCbx", moClasses);
                // Reads the current MOClass user data source, so at startup the categories offered
                // depend on whatever value that data source already holds.
                SetMOCategoriesComboBox(form);

                var miClasses = GetClasses("MI");
                MaintenanceOrderTools.LoadValidValues(items, "MiClassCbx", miClasses);

                var pmClasses = GetClasses("PS");
                MaintenanceOrderTools.LoadValidValues(items, "PMClassCbx", pmClasses);

                // Unit of measure keys are converted with ToString so the column combo receives
                // string keys like the other lists.
                var schUoMs = MaintainableItemForm.GetUnitsOfMeasure().ToDictionary(x => x.Key.ToString(), x => x.Value);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "SchUoM", schUoMs);

                var trBy = MaintenanceOrderTools.GetTriggeredBy();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MainOrdMtx", "SchTrBy", trBy); 
                // Both calls read MiClass, and for the codes also MiCategory, from the user data
                // sources, so the category and code lists reflect those values at this moment.
                SetMICategoriesComboBox(form);
                SetMIComboBoxes(form);
            }
            finally
            {
                // Releases the Items wrapper even when one of the lookups throws.
                Memory.ReleaseComObject(items);
            }
        }
        // Rebuilds the change-status combos from the rows now in MOrdersDt. The from-list holds
        // only statuses that appear both in the loaded rows and in MOStFrCbx, while the to-list
        // holds every non-blank status in MOStFrCbx. Example: rows with statuses A, A and B and
        // combo values "", A, B and C give a from-list of {A, B} and a to-list of {A, B, C}, and
        // the button is enabled.
        internal static void SetChangestatusComboboxes(Form form)
        {
            var moStatuses = new List<string>();

            var items = form.Items;
            var datasource = form.DataSources;
            var dataTables = datasource.DataTables;
            var moOrdersTable = dataTables.Item("MOrdersDt");
            var moOrdersRows = moOrdersTable.Rows;

            var chgStatusBtn = items.Item("ChgStBtn");
            var moStFrom = items.Item("MOStFrCbx");
            var moStFromSpecific = moStFrom.Specific as ComboBox;
            var moStFromValidValues = moStFromSpecific.ValidValues;
            try
            {
                var rowsCount = moOrdersRows.Count;
                // Collects distinct statuses. A row with an empty status adds "", which then
                // matches the "All" entry of the combo and puts that entry in the from-list.
                for (var row = 0; row < rowsCount; row++)
                {
                    string moStatus = moOrdersTable.GetValue("MoStatus", row);
                    if (!moStatuses.Contains(moStatus))
                    {
                        moStatuses.Add(moStatus);
                    }
                }
                var changedFromStatuses = new Dictionary<string, string>();
                var changedToStatuses = new Dictionary<string, string>();

                foreach (ValidValue validValue in moStFromValidValues)
                {
                    var validValueValue = validValue.Value;
                    // Skips the blank-key "All" entry so it never appears as a target status.
                    if (!string.IsNullOrWhiteSpace(validValueValue))
                        changedToStatuses.Add(validValueValue, validValue.Description);
                    if (moStatuses.Contains(validValueValue))
                        changedFromStatuses.Add(validValueValue, validValue.Description);
                }

                // When no loaded status is known to the combo, for instance when no rows are
                // loaded, the to-list is emptied too, and this disables ChgStBtn below.
                if (changedFromStatuses.Count == 0) changedToStatuses.Clear();

                MaintenanceOrderTools.LoadValidValues(items, "ChgStFrCbx", changedFromStatuses);
                MaintenanceOrderTools.LoadValidValues(items, "ChgStToCbx", changedToStatuses);
                chgStatusBtn.Enabled = changedToStatuses.Count > 0;
            }
            finally
            {
                // Releases every COM wrapper taken above, children before their parents, whether
                // or not filling the combos failed.
                Memory.ReleaseComObject(moStFromValidValues, moStFromSpecific, moStFrom, chgStatusBtn,
                                        moOrdersRows, moOrdersTable, dataTables, datasource, items);
            }

        }
        // Refills MoCategCbx with the MO categories for the class held in the MOClass user data
        // source, with the "All" entry from GetCategories first.
        internal static void SetMOCategoriesComboBox(Form form)
        {
            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource moClassUds = userDataSources.Item("MOClass");

            try
            {
                var moClass = moClassUds.ValueEx;
                var validValues = GetCategories("MO", moClass);
                MaintenanceOrderTools.LoadValidValues(items, "MoCategCbx", validValues);

            }
            finally
            {
                Memory.ReleaseComObject(moClassUds, userDataSources, dataSource, items);
            }
        }
        // Does for maintainable items what SetMOCategoriesComboBox does for orders: the categories
        // of the class in MiClass go into MiCategCbx.
        internal static void SetMICategoriesComboBox(Form form)
        {
            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource miClassUds = userDataSources.Item("MiClass");
            try
            {
                var miClass = miClassUds.ValueEx;
                var validValues = GetCategories("MI", miClass);
                MaintenanceOrderTools.LoadValidValues(items, "MiCategCbx", validValues);

            }
            finally
            {
                Memory.ReleaseComObject(miClassUds, userDataSources, dataSource, items);
            }
        }
        // Loads one list of maintainable item codes, filtered by the current MiClass and
        // MiCategory values, into both the from and the to code combos, so both bounds offer the
        // same choices.
        internal static void SetMIComboBoxes(Form form)
        {
            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource miClassUds = userDataSources.Item("MiClass");
            UserDataSource miCategoryUds = userDataSources.Item("MiCategory");

            try
            {
                var miClass = miClassUds.ValueEx;
                var miCategory = miCategoryUds.ValueEx;
                var validValues = GetMICodes(miClass, miCategory);
                MaintenanceOrderTools.LoadValidValues(items, "MiCodFrCbx", validValues);
                MaintenanceOrderTools.LoadValidValues(items, "MiCodToCbx", validValues);


            }
            finally
            {
                Memory.ReleaseComObject(miCategoryUds, miClassUds, userDataSources, dataSource, items);
            }
        }
        // Returns the classes of the given entity, keyed and described by their own code, after a
        // leading "" → "All" entry. This file passes "MO", "MI" and "PS". A duplicate or empty
        // code from the lookup makes Dictionary.Add throw.
        internal static Dictionary<string, string> GetClasses(string entity)
        {
            var validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            var mOClasses = MaintenanceOrderTools.GetClasses("", entity);
            foreach(var item in mOClasses)
            {
                validValues.Add(item, item);
            }
            return validValues;
        }
        // Same shape as GetClasses, with "All" first and then each category code as both key and
        // description. This method takes entity then class, while the lookup receives class then
        // entity.
        internal static Dictionary<string, string> GetCategories(string entity ,string classCode)
        {
            var validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            var categories = MaintenanceOrderTools.GetCategories("",classCode,entity);
            foreach (var item in categories)
            {
                validValues.Add(item, item);
            }
            return validValues;
        }

        // Returns the maintainable item codes for the class and category as code → code, with
        // "All" first. Blank class or category values are passed to the lookup unchanged.
        internal static Dictionary<string, string> GetMICodes(string classCode, string categoryCode)
        {
            var validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            var maintainableItems = MaintenanceOrderTools.GetMaintainableItems("", false, classCode, categoryCode);
            foreach (var item in maintainableItems)
            {
                validValues.Add(item, item);
            }
            return validValues;
        }
        private void SetDates(Form form)
        {
            var ds = form.DataSources;
            var userDataSources = ds.UserDataSources;
            var crDateFrUds = userDataSources.Item("CrDateFrom");
            var crDateToUds = userDataSources.Item("CrDateTo");
            var schStFrUds = userDataSources.Item("SchStFrom");
            var schStToUds = userDataSources.Item("SchStTo");
            try
            {
                var dtNow = DateTime.Now;
                dtNow = dtNow.Date;
                dtNow.ToString("yyyyMMdd");
                 dtNow = DateTime.Now;
                dtNow = dtNow.Date;
                dtNow.ToString("yyyyMMdd");
            }
            catch (Exception)
            {

            }
            finally
            {
                // Releases the four date user data sources and their parent collections in reverse
                // order of acquisition.
                Memory.ReleaseComObject(schStToUds, schStFrUds, crDateToUds, crDateFrUds, userDataSources, ds);
            }
        }
        // Turns every non-blank filter user data source into an SQL condition and joins them into
        // one string. Each part starts with " and", so the string can be appended directly to the
        // query text. Each tuple holds the data source id, table alias, column, operator, Item5
        // (quote the value as a string) and Item6 (treat the value as a yyyyMMdd date). Blank
        // filters add nothing, so with every filter blank the result is "".
        static string GetWhereCondition(Form form)
        {
            var ds = form.DataSources;
            var userDataSources = ds.UserDataSources;

            var whereParts = new List<string>();

            try
            {
                // PMSchClass is the only condition on alias t3; every other condition reads from
                // t0.
                var toAddToWhere = new List<Tuple<string, string, string, string, bool,bool>> {
                    Tuple.Create("MOFromDent", "t0" , "DocEntry", ">=", false, false)  ,
                    Tuple.Create("MOToDent",   "t0" , "DocEntry", "<=",  false, false)   ,
                    Tuple.Create("MOClass",    "t0" , "U_MOClassCode", "=", true, false),
                    Tuple.Create("MOCategory", "t0" , "U_MOCategoryCode", "=", true, false),
                    Tuple.Create("MOTypeFrom", "t0" , "U_MOType", ">=", true, false),
                    Tuple.Create("MOTypeTo",   "t0" , "U_MOType", "<=", true, false),
                    Tuple.Create("MOStatFrom", "t0" , "U_MOStatus", ">=", true, false),
                    Tuple.Create("MOStatTo",   "t0" , "U_MOStatus", "<=", true, false),
                    Tuple.Create("SchStFrom",  "t0" , "U_SchStartDate", ">=", false, true),
                    Tuple.Create("SchStTo",    "t0" , "U_SchStartDate", "<=", false, true),
                    Tuple.Create("CrDateFrom", "t0" , "CreateDate", ">=", false, true),
                    Tuple.Create("CrDateTo",   "t0" , "CreateDate", "<=", false, true),
                    Tuple.Create("MiCodeFrom", "t0" , "U_MICode", ">=", true, false),
                    Tuple.Create("MiCodeTo",   "t0" , "U_MICode", "<=", true, false),
                    Tuple.Create("MiClass",    "t0" , "U_MIClassCode", "=", true, false),
                    Tuple.Create("MiCategory", "t0" , "U_MICategoryCode", "=", true, false),
                    Tuple.Create("AsgdToFrom", "t0" , "U_AssignedTo", ">=", true, false),
                    Tuple.Create("AsgdToTo",   "t0" , "U_AssignedTo", "<=", true, false),
                    Tuple.Create("CrtdByFrom", "t0" , "U_CreatedBy", ">=", true, false),
                    Tuple.Create("CrtdByTo",   "t0" , "U_CreatedBy", "<=", true, false),
                    Tuple.Create("PMSchFrom",  "t0" , "U_PMSchedule", ">=", true, false),
                    Tuple.Create("PMSchTo",    "t0" , "U_PMSchedule", "<=", true, false),
                    Tuple.Create("PMSchClass", "t3" , "U_PMClassCode", "=", true, false)
                };
                foreach (var addInfo in toAddToWhere)
                {
                    var ur = userDataSources.Item(addInfo.Item1);
                    try
                    {
                        var value = ur.ValueEx;
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            var colSeparator = addInfo.Item5;
                            // For date filters, the yyyyMMdd value is reformatted to dd-MM-yyyy
                            // and replaced by the text that QualityControlQueries returns. That
                            // text is appended unquoted because Item5 is false for every date.
                            // ParseExact throws FormatException on any other format.
                            if(addInfo.Item6)
                            {
                                var date = DateTime.ParseExact(value, "yyyyMMdd", null);
                                value = QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(date.ToString("dd-MM-yyyy"));
                            }
                            else if (!colSeparator)
                            {
                                // Unquoted numeric filters, the DocEntry bounds, are parsed as a
                                // long and written back in invariant form. For example, " 12 "
                                // becomes 12, while text or a value outside the long range throws,
                                // and that exception reaches the catch in LoadMaintenanceOrders.
                                value = long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                            // Doubles the single quotes inside string values, so O'Brien is
                            // written as N'O''Brien'.
                            if (colSeparator) value = value.Replace("'", "''");
                            // Example: MOClass = PREV gives  and t0."U_MOClassCode"=N'PREV', and
                            // MOFromDent = 12 gives  and t0."DocEntry">=12.
                            whereParts.Add($" and {addInfo.Item2}.\"{addInfo.Item3}\"{addInfo.Item4}{(colSeparator ? "N'" : "")}{value}{(colSeparator ? "'" : "")}");
                        }
                    }
                    finally
                    {
                        // Released inside the loop, so a parse failure still frees the wrapper for
                        // the current filter.
                        Memory.ReleaseComObject(ur);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources, ds);
            }

            return String.Join("", whereParts);
        }

        // Applies the current filters and refreshes MOrdersDt and the matrix. With ShowEnt = "Y"
        // it runs the data query and writes one table row per record; otherwise it runs the count
        // query, leaves the table empty and only sets NoOfEnt. Errors are shown to the user rather
        // than thrown, and the change-status combos are rebuilt afterwards in either case.
        public static void LoadMaintenanceOrders(Form form)
        {
            form.Freeze(true);
            var items = form.Items;
            var mainOrdMtxItem = items.Item("MainOrdMtx");
            var mainOrdMtx = mainOrdMtxItem.Specific as Matrix;

            var schStFrItem = items.Item("SStrtFrTbx");
            var schStFrTbx = schStFrItem.Specific as EditText;
            var schStToItem = items.Item("SStrtToTbx");
            var schStToTbx = schStToItem.Specific as EditText;

            var crDtFrItem = items.Item("CrDtFrTbx");
            var crDtFrTbx = crDtFrItem.Specific as EditText;
            var crDtToItem = items.Item("CrDtToTbx");
            var crDtToTbx = crDtToItem.Specific as EditText;

            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var schStFromUds = userDataSources.Item("SchStFrom");
            var schStToUds = userDataSources.Item("SchStTo");
            var crDateFromUds = userDataSources.Item("CrDateFrom");
            var crDateToUds = userDataSources.Item("CrDateTo");

            var entNoUds = userDataSources.Item("NoOfEnt");
            var showEntriesUds = userDataSources.Item("ShowEnt");

            var dataTables = dataSource.DataTables;
            var mOrdersDt = dataTables.Item("MOrdersDt");
            var mOrdersRows = mOrdersDt.Rows;
            try
            {
                // The date text boxes are copied into their user data sources because
                // GetWhereCondition reads only user data sources. A blank text box leaves the
                // stored value as it was.
                var stFr = schStFrTbx.Value;
                var stTo = schStToTbx.Value;
                var crDtFr = crDtFrTbx.Value;
                var crDtTo = crDtToTbx.Value;

                if (!string.IsNullOrWhiteSpace(stFr)) schStFromUds.ValueEx = stFr;
                if (!string.IsNullOrWhiteSpace(stTo)) schStToUds.ValueEx = stTo;
                if (!string.IsNullOrWhiteSpace(crDtFr)) crDateFromUds.ValueEx = crDtFr;
                if (!string.IsNullOrWhiteSpace(crDtTo)) crDateToUds.ValueEx = crDtTo;
                var showEntries = showEntriesUds.ValueEx == "Y";

                // Cleared before the query, so count mode or a failed query leaves the matrix
                // empty instead of keeping the rows from the last load.
                mOrdersRows.Clear();

                // Both resource queries get the same WHERE suffix, so the count uses the same
                // filters as the data query.
                var query = new QueryManager
                {
                    CommandText = (showEntries ?
                        ReleaseMaintenanceOrdersResources.GetMaintenanceOrdersData :
                        ReleaseMaintenanceOrdersResources.GetMaintenanceOrdersCount) + GetWhereCondition(form)
                };
                using (var rs = query.Execute())
                {
                    var recCount = rs.RecordCount;
                    if (showEntries)
                    {
                        var timeFrmt = DateTimeConverter.GetTimeFormat();
                        // NoOfEnt shows the record count in data mode as well.
                        entNoUds.ValueEx = recCount.ToString();
                        // Row i of the table mirrors record i of the recordset, and MoveNext at
                        // the end keeps the two aligned. RowNo is 1-based, so record 0 gets row
                        // number 1.
                        for (var i = 0; i < recCount; i++)
                        {
                            mOrdersRows.Add();
                            mOrdersDt.SetValue("RowNo", i, i + 1);
                            mOrdersDt.SetValue("MoDocNum", i, rs.Fields.Item("DocNum").Value);
                            mOrdersDt.SetValue("MoDocEntry", i, rs.Fields.Item("DocEntry").Value);
                            mOrdersDt.SetValue("JobScope", i, rs.Fields.Item("U_JobScope").Value);
                            mOrdersDt.SetValue("MoTemplate", i, rs.Fields.Item("U_TemplateMO").Value);
                            mOrdersDt.SetValue("MoClass", i, rs.Fields.Item("U_MOClassCode").Value);
                            mOrdersDt.SetValue("MoCategory", i, rs.Fields.Item("U_MOCategoryCode").Value);
                            mOrdersDt.SetValue("MoType", i, rs.Fields.Item("U_MOType").Value);
                            mOrdersDt.SetValue("MoStatus", i, rs.Fields.Item("U_MOStatus").Value);
                            mOrdersDt.SetValue("SchedStart", i, rs.Fields.Item("U_SchStartDate").Value);
                            mOrdersDt.SetValue("CreateDate", i, rs.Fields.Item("CreateDate").Value);
                            mOrdersDt.SetValue("CreatedBy", i, rs.Fields.Item("U_CreatedBy").Value);
                            mOrdersDt.SetValue("AssignedBy", i, rs.Fields.Item("U_AssignedBy").Value);
                            mOrdersDt.SetValue("MICode", i, rs.Fields.Item("U_MICode").Value);
                            mOrdersDt.SetValue("MIName", i, rs.Fields.Item("U_MIName").Value);
                            mOrdersDt.SetValue("MiClass", i, rs.Fields.Item("U_MIClassCode").Value);
                            mOrdersDt.SetValue("MiCategory", i, rs.Fields.Item("U_MICategoryCode").Value);
                            mOrdersDt.SetValue("SrcMoDocEn", i, rs.Fields.Item("U_SourceMO").Value);
                            // A source order number of 0 or less is shown as blank instead of 0.
                            int soruceMoDocNo = rs.Fields.Item("SourceMODocNum").Value;
                            mOrdersDt.SetValue("SrcMoDocNm", i, soruceMoDocNo > 0 ? soruceMoDocNo.ToString() : "");
                            // Orders without a schedule code get blank schedule columns, and the
                            // time and value conversions run only when a schedule exists.
                            bool isScheduleEmpty = string.IsNullOrEmpty(rs.Fields.Item("ScheduleCode").Value);
                            var schTrTime = "";
                            var schTrValue = "";
                            if (!isScheduleEmpty)
                            {
                                // The numeric trigger time is turned into a DateTime and printed
                                // with the UI time format, which is read once before the loop. The
                                // trigger value is formatted for display by DoubleConverter.
                                schTrTime = DateTimeConverter.ConvertTimeAsNumberToDateTimeObject(rs.Fields.Item("ScheduleTrTime").Value).ToString(timeFrmt);
                                schTrValue = DoubleConverter.Converter.ConvertToUI(rs.Fields.Item("ScheduleTrValue").Value);
                            }
                            mOrdersDt.SetValue("SchCode", i, isScheduleEmpty ? "": rs.Fields.Item("ScheduleCode").Value);
                            mOrdersDt.SetValue("SchClass", i, isScheduleEmpty ? "" : rs.Fields.Item("PMClassCode").Value);
                            mOrdersDt.SetValue("SchType", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleType").Value);
                            mOrdersDt.SetValue("SchLnCode", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleLnCode").Value);
                            mOrdersDt.SetValue("SchTrDat", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleTrDate").Value);
                            mOrdersDt.SetValue("SchTrTim", i, schTrTime);
                            mOrdersDt.SetValue("SchTrVal", i, schTrValue); 
                            mOrdersDt.SetValue("SchUoM", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleUoM").Value);
                            mOrdersDt.SetValue("SchEmTyp", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleEmType").Value);
                            mOrdersDt.SetValue("SchTrBy", i, isScheduleEmpty ? "" : rs.Fields.Item("ScheduleTriggeredBy").Value);
                            rs.MoveNext();
                        }
                    }
                    else
                    {
                        // Count mode reads the Count field of the first record.
                        var Count = rs.Fields.Item("Count").Value;
                        entNoUds.ValueEx = $"{Count}";
                    }
                    // The form is unfrozen after the recordset work and frozen again around
                    // LoadFromDataSourceEx, so the matrix refresh runs frozen. The finally block
                    // leaves the form unfrozen in every case, including after an error.
                    form.Freeze(false);
                }
                form.Freeze(true);
                // Pushes the filled table, or the empty one in count mode, into the matrix.
                mainOrdMtx.LoadFromDataSourceEx(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(mOrdersRows, mOrdersDt, dataTables, showEntriesUds, entNoUds, crDateToUds, crDateFromUds, schStToUds, schStFromUds, userDataSources, dataSource, crDtToTbx, crDtToItem, crDtFrTbx, crDtFrItem, schStToTbx, schStToItem, schStFrTbx, schStFrItem, mainOrdMtx, mainOrdMtxItem, items);
            }
            // Runs outside the try, so it also runs after a failed load and derives the
            // change-status choices from whatever rows MOrdersDt holds at that point.
            SetChangestatusComboboxes(form);
        }
        // Changes every order ticked in the Update column from the ChStatFrom status to the
        // ChStatTo status through MaintenanceOrderTools, and shows each returned error or warning
        // on the status bar. Exceptions are not caught here and go to the caller.
        internal static void ChangeMOStatuses(Form form)
        {
            var items = form.Items;
            var mainOrdMtxItem = items.Item("MainOrdMtx");
            var mainOrdMtx = mainOrdMtxItem.Specific as Matrix;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var moOrdersDt = dataTables.Item("MOrdersDt");
            var moOrdersRows = moOrdersDt.Rows;
            var userDataSources = dataSource.UserDataSources;

            var chStatFrUds = userDataSources.Item("ChStatFrom");
            var chStatToUds = userDataSources.Item("ChStatTo");
            var moDocEntries = new List<string>();
            try
            {
                // Copies the matrix edits, including the ticked Update boxes, into MOrdersDt;
                // without this the loop below would read the values from the last load.
                mainOrdMtx.FlushToDataSource();
                var rowsCount = moOrdersRows.Count;
                for (var row = 0; row < rowsCount; row++)
                {
                    // Only rows whose Update value is exactly "Y" are sent, and their MoDocEntry
                    // values are collected as strings. An empty list is passed on as it is.
                    if (moOrdersDt.GetValue("Update", row).ToString() == "Y")
                    {
                        var rVal = moOrdersDt.GetValue("MoDocEntry", row);
                        moDocEntries.Add(rVal);
                    }
                }
                var chStFr = chStatFrUds.ValueEx;
                var chStTo = chStatToUds.ValueEx;
                var result = MaintenanceOrderTools.UpdateMOStatuses("", moDocEntries, chStFr, chStTo);
                foreach (var err in result.Errors)
                {
                    // Each message is shown briefly, as a warning or as an error depending on
                    // IsWarning.
                    ConnectionHolder.Application.StatusBar.SetText(
                            err.Message, BoMessageTime.bmt_Short, 
                            err.IsWarning ? BoStatusBarMessageType.smt_Warning: BoStatusBarMessageType.smt_Error);
                }
            }
            finally
            {
                Memory.ReleaseComObject(chStatToUds, chStatFrUds, userDataSources, moOrdersRows, moOrdersDt, dataTables, dataSource, mainOrdMtx, mainOrdMtxItem, items);
            }
        }
        

        
        /// <summary>
        /// External Data
        /// Sometimes we want to pass Data into this Form from other Forms. For example: We want to open this form from Maintainable Item Form (plus some criterias). We just need to add custom properties and remember to clear those.
        /// </summary>
        public static string ExternalMiCode = "";
        public static string ExternalMiClass = "";
        public static string ExternalMiCategory = "";
        public static bool ExternalShowEntries = false;

        // Applies filters passed in through the static External fields and loads the orders they
        // select. The fields are copied and reset before any other step, so each value serves one
        // initialization only, even if that initialization fails.
        private void SetExternalData(Form form)
        {
            var myRandomCodeForExternalData = ExternalMiCode;
            var maintainableItemClass = ExternalMiClass;
            var maintainableItemCategory = ExternalMiCategory;
            var showEntries = ExternalShowEntries;
            ExternalMiCategory = ExternalMiClass = ExternalMiCode = ""; ExternalShowEntries = false;
            // Without a maintainable item code nothing is applied, and the class, category and
            // show-entries values read above are dropped too.
            if (string.IsNullOrWhiteSpace(myRandomCodeForExternalData)) return;
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var maniItemFrom = userDataSources.Item("MiCodeFrom");
            var maniItemTo = userDataSources.Item("MiCodeTo");
            var maniItemClass = userDataSources.Item("MiClass");
            var maniItemCategory = userDataSources.Item("MiCategory");
            var showEnt = userDataSources.Item("ShowEnt");
            try
            {
                // The same code goes into both bounds, so the >= and <= conditions in
                // GetWhereCondition select exactly that maintainable item.
                maniItemFrom.ValueEx = myRandomCodeForExternalData;
                maniItemTo.ValueEx = myRandomCodeForExternalData;
                maniItemClass.ValueEx = maintainableItemClass;
                maniItemCategory.ValueEx = maintainableItemCategory;
                // ShowEnt decides whether LoadMaintenanceOrders lists the orders or only counts
                // them.
                showEnt.ValueEx = showEntries ? "Y" : "N";
                LoadMaintenanceOrders(form);
                
            }
            catch (Exception)
            {

            }
            finally
            {
                // Frees the five data source wrappers and their parents whether or not loading
                // succeeded.
                Memory.ReleaseComObject(showEnt, maniItemCategory, maniItemClass, maniItemTo, maniItemFrom, userDataSources, dataSource);
            }
        }

        internal class Controls
        {
            internal class Header
            {
            }
            internal class MaintenanceOrdersMatrix
            {
                internal class Columns
                {
                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
            internal class DataTables
            {
                internal class MaintenanceOrders
                {
                    internal class Columns
                    {
                    }
                }
            }
        }
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }

    }
}
