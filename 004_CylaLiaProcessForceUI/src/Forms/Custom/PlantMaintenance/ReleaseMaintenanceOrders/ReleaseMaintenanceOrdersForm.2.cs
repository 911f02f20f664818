/*
 * Drives a filter form that lists maintenance orders and moves selected ones from one status to
 * another. InitializeForm fills the header filter combo boxes and the matrix column combo boxes,
 * then applies any item filter left in the static External fields, which loads the orders at once.
 * LoadMaintenanceOrders copies the date edit texts into user data sources, builds the query's
 * WHERE text from those sources, and fills the data table behind the matrix with either every
 * matching row or only a count. After each load SetChangestatusComboboxes rebuilds the
 * change-status combos from the statuses present in the table. ChangeMOStatuses then reads the
 * rows marked for update and passes their document entries to
 * MaintenanceOrderTools.UpdateMOStatuses. Every method releases the COM objects it fetches from
 * the form in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.Converters;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ReleaseMaintenanceOrders;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Tools.Converters;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders
{
    /// <summary>
    /// The form's layout is loaded from the XML path given in the attribute, and the licence types
    /// listed with it are passed along. Every control and data source UID used below has to exist
    /// in that layout.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/PlantMaintenance/ReleaseMaintenanceOrders/ReleaseMaintenanceOrdersForm.xml", new string[] { "DORBEFEN_RelMainOrders" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.MaintenanceOrderLite)]
    class ReleaseMaintenanceOrdersForm : global::CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // The four External fields carry a maintainable item filter into the next form that is
        // initialized. SetExternalData reads them and resets them before it uses them, so each
        // value applies to one form opening only.
        public static string ExternalMiCode = "";
        public static string ExternalMiClass = "";
        public static string ExternalMiCategory = "";
        // When this is true together with a non-blank ExternalMiCode, the order rows themselves
        // are loaded; otherwise only their count is shown.
        public static bool ExternalShowEntries = false;

        // UIDs of the form's items. They must match the XML layout exactly, so renaming a constant
        // without changing the layout breaks the lookup at run time.
        internal class Controls
        {
            /// <summary>
            /// The Cbx, Btn, Tbx and matrix constants name form items, and the second group from
            /// MOFromDent onward names user data sources. GetWhereCondition reads those user data
            /// sources by these UIDs.
            /// </summary>
            internal class Header
            {
                public const string MOStFrCbx = "MOStFrCbx";
                public const string MOStToCbx = "MOStToCbx";
                public const string MOTpFrCbx = "MOTpFrCbx";
                public const string MOTpToCbx = "MOTpToCbx";
                public const string CrByFrCbx = "CrByFrCbx";
                public const string CrByToCbx = "CrByToCbx";
                public const string AsgToFrCbx = "AsgToFrCbx";
                public const string AsgToToCbx = "AsgToToCbx";
                public const string MoClassCbx = "MoClassCbx";
                public const string MoCategCbx = "MoCategCbx";
                public const string MiClassCbx = "MiClassCbx";
                public const string MiCategCbx = "MiCategCbx";
                public const string PMClassCbx = "PMClassCbx";
                public const string MiCodFrCbx = "MiCodFrCbx";
                public const string MiCodToCbx = "MiCodToCbx";
                public const string ChgStBtn = "ChgStBtn";
                public const string ChgStFrCbx = "ChgStFrCbx";
                public const string ChgStToCbx = "ChgStToCbx";
                /// <summary>
                /// UID of the matrix that shows the rows of the MOrdersDt data table.
                /// </summary>
                public const string MaintnenaceOrdersMatrix = "MainOrdMtx";
                /// <summary>
                /// The four Tbx date edit texts are read directly in LoadMaintenanceOrders, which
                /// copies their text into the date user data sources before the filter is built.
                /// </summary>
                public const string SchStFrTbx = "SStrtFrTbx";
                public const string SchStToTbx = "SStrtToTbx";
                public const string CrDtFrTbx = "CrDtFrTbx";
                public const string CrDtToTbx = "CrDtToTbx";

                public const string MOFromDent = "MOFromDent";
                public const string MOToDent = "MOToDent";
                public const string MOClass = "MOClass";
                public const string MOCategory = "MOCategory";
                public const string MOTypeFrom = "MOTypeFrom";
                public const string MOTypeTo = "MOTypeTo";
                public const string MOStatFrom = "MOStatFrom";
                public const string MOStatTo = "MOStatTo";
                public const string SchStFrom = "SchStFrom";
                public const string SchStTo = "SchStTo";
                public const string CrDateFrom = "CrDateFrom";
                public const string CrDateTo = "CrDateTo";
                public const string MiCodeFrom = "MiCodeFrom";
                public const string MiCodeTo = "MiCodeTo";
                public const string MiClass = "MiClass";
                public const string MiCategory = "MiCategory";
                public const string AsgdToFrom = "AsgdToFrom";
                public const string AsgdToTo = "AsgdToTo";
                public const string CrtdByFrom = "CrtdByFrom";
                public const string CrtdByTo = "CrtdByTo";
                public const string PMSchFrom = "PMSchFrom";
                public const string PMSchTo = "PMSchTo";
                public const string PMSchClass = "PMSchClass";
                /// <summary>
                /// NoOfEnt receives the number of matching orders, and ShowEnt decides whether rows
                /// are loaded ("Y") or only counted.
                /// </summary>
                public const string NoOfEnt = "NoOfEnt";
                public const string ShowEnt = "ShowEnt";
                /// <summary>
                /// These two hold the chosen source and target status for ChangeMOStatuses.
                /// </summary>
                public const string ChStatFrom = "ChStatFrom";
                public const string ChStatTo = "ChStatTo";
            }
            /// <summary>
            /// Column UIDs of the orders matrix whose column combo boxes are filled in
            /// SetComboBoxes.
            /// </summary>
            internal class MaintenanceOrdersMatrix
            {
                internal class Columns
                {
                    public const string MoStatus = "MoStatus";
                    public const string MoType = "MoType";
                    public const string CreatedBy = "CreatedBy";
                    public const string AssignedBy = "AssignedBy";
                    public const string SchUoM = "SchUoM";
                    public const string SchTrBy = "SchTrBy";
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
                    /// <summary>
                    /// UID of the data table that backs the orders matrix. LoadMaintenanceOrders
                    /// fills it, SetChangestatusComboboxes reads its MoStatus column, and
                    /// ChangeMOStatuses reads its Update and MoDocEntry columns.
                    /// </summary>
                    public const string ThisTableUID = "MOrdersDt";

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
        // Hands the UI application to the base initializer. Setting up the form's contents happens
        // later, in InitializeForm.
        public ReleaseMaintenanceOrdersForm(global::SAPbouiCOM.Application application)
            : base(application)
        {
        }
        /// <summary>
        /// Method invoked by CoreDI during the opening of the window
        /// </summary>
        /// <param name="form">ref to object of SBO Core Form</param>
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            // The form stays frozen while the combos are filled and any external filter loads.
            // Because the finally block makes the form visible and unfreezes it, the form still
            // appears even if a step throws; the error is then only registered and displayed. The
            // return inside try still runs the finally block.
            try
            {
                form.Freeze(true);
                // The order of these calls matters: SetExternalData may call
                // LoadMaintenanceOrders, which needs the combo boxes already filled and ends by
                // rebuilding the change-status combos.
                SetComboBoxes(form);
                SetDates(form);
                SetExternalData(form);
                return;
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }

        }

        // Fills every filter combo in the header and the lookup combos of the matrix columns. Each
        // header filter list begins with an "All" entry whose key is empty, so choosing it leaves
        // the matching user data source blank and GetWhereCondition skips that condition. Matrix
        // columns get the raw lists without "All", because they only translate stored codes into
        // descriptions. If a source list ever held an empty key, Dictionary.Add would throw on the
        // clash with "All" and the initialization would be aborted.
        private void SetComboBoxes(global::SAPbouiCOM.Form form)
        {
            var uiItems = form.Items;
            try
            {
                #region MOStatus
                // The same status list feeds both range combos, From and To, so a range can start
                // and end on any status. The column combo gets the list without the "All" entry.
                var moStatuses = MaintenanceOrderTools.GetMOStatuses();
                Dictionary<string, string> moStatusValidValues = new Dictionary<string, string>();
                moStatusValidValues.Add("", "All");
                foreach (var item in moStatuses)
                {
                    moStatusValidValues.Add(item.Key, item.Value);
                }
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MOStFrCbx, moStatusValidValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MOStToCbx, moStatusValidValues);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.MoStatus, moStatuses);
                #endregion

                #region MOType
                var moTypes = MaintenanceOrderTools.GetMOTypes();
                Dictionary<string, string> moTypeValidValues = new Dictionary<string, string>();
                moTypeValidValues.Add("", "All");
                foreach (var item in moTypes)
                {
                    moTypeValidValues.Add(item.Key, item.Value);
                }
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MOTpFrCbx, moTypeValidValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MOTpToCbx, moTypeValidValues);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.MoType, moTypes);
                #endregion

                #region Employee
                // One employee list serves four header combos (created by from/to, assigned to
                // from/to) and two matrix columns.
                var employees = MaintenanceOrderTools.GetEmployees(true);
                Dictionary<string, string> employeesValidValues = new Dictionary<string, string>();
                employeesValidValues.Add("", "All");
                foreach (var item in employees)
                {
                    employeesValidValues.Add(item.Key, item.Value);
                }
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.CrByFrCbx, employeesValidValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.CrByToCbx, employeesValidValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.AsgToFrCbx, employeesValidValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.AsgToToCbx, employeesValidValues);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.CreatedBy, employees);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.AssignedBy, employees);
                #endregion

                #region MoClass
                // "MO", "MI" and "PS" pick which entity's classes are read; each result already
                // starts with "All".
                var moClasses = GetClasses("MO");
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MoClassCbx, moClasses);
                #endregion
                #region MOCategory
                // Categories are filtered by whatever the MO class data source currently holds,
                // which at this point is its value when the form opens.
                SetMOCategoriesComboBox(form);
                #endregion
                #region MiClass
                var miClasses = GetClasses("MI");
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MiClassCbx, miClasses);
                #endregion
                #region PMClass
                var pmClasses = GetClasses("PS");
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.PMClassCbx, pmClasses);
                #endregion

                #region Schedule Type

                // The unit-of-measure keys are turned into strings because the column combo loader
                // takes a string-keyed dictionary.
                var unitsOfMeasure = MaintainableItemForm.GetUnitsOfMeasure().ToDictionary(x => x.Key.ToString(), x => x.Value);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.SchUoM, unitsOfMeasure);
                var trTypes = MaintenanceOrderTools.GetTriggeredBy();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.Header.MaintnenaceOrdersMatrix, Controls.MaintenanceOrdersMatrix.Columns.SchTrBy, trTypes);
                #endregion
                #region MICategory
                // MI categories and MI codes come last in this method because they are narrowed by
                // the current MI class, and the codes also by the current MI category.
                SetMICategoriesComboBox(form);
                #endregion
                #region MICode

                SetMIComboBoxes(form);
                #endregion
            }
            finally
            {
                // Only the Items collection is fetched here; the helper methods release whatever
                // COM objects they acquire themselves.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uiItems);
            }
        }

        // Rebuilds the change-status combos from the rows currently loaded in the data table, so
        // it has to run after the table is filled. Descriptions are taken from the MO status
        // filter combo's valid values, not looked up again. The From list holds only statuses that
        // appear in at least one loaded row, and the To list holds every non-blank status. For
        // example, if the filter combo has All, A, B and C and the loaded rows have statuses A and
        // C, then From gets A and C while To gets A, B and C.
        internal static void SetChangestatusComboboxes(global::SAPbouiCOM.Form form)
        {
            List<string> usedMoStatuses = new List<string>();
            var uiItems = form.Items;
            var dataSouces = form.DataSources;
            var dataTables = dataSouces.DataTables;
            var dataTable = dataTables.Item(DataSources.DataTables.MaintenanceOrders.ThisTableUID);
            var dataRows = dataTable.Rows;
            var chStatusBtn = uiItems.Item(Controls.Header.ChgStBtn);
            var chgStFrom = uiItems.Item(Controls.Header.MOStFrCbx);
            var chgStFromCbx = chgStFrom.Specific as global::SAPbouiCOM.ComboBox;
            var chgStFromValidValues = chgStFromCbx.ValidValues;

            try
            {

                // Collects each distinct MoStatus value in the table; the list check keeps
                // duplicates out, so the later Contains test sees each status once.
                for (int i = 0; i < dataRows.Count; i++)
                {

                    string MoStatus = dataTable.GetValue("MoStatus", i);
                    if (!usedMoStatuses.Contains(MoStatus))
                    {
                        usedMoStatuses.Add(MoStatus);
                    }
                }

                Dictionary<string, string> chgStFromValues = new Dictionary<string, string>();
                Dictionary<string, string> chgStToValues = new Dictionary<string, string>();
                // The blank key of the "All" entry never reaches the To list. It reaches the From
                // list only if some loaded row has an empty status.
                foreach (global::SAPbouiCOM.ValidValue item in chgStFromValidValues)
                {
                    string key = item.Value;
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        chgStToValues.Add(key, item.Description);
                    }
                    if (usedMoStatuses.Contains(key))
                    {
                        chgStFromValues.Add(key, item.Description);
                    }

                }
                // When no loaded row matches any known status, for example after a load that found
                // nothing or a count-only load, both lists end up empty. The button below is then
                // disabled.
                if (chgStFromValues.Count == 0)
                {
                    chgStToValues.Clear();
                }

                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.ChgStFrCbx, chgStFromValues);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.ChgStToCbx, chgStToValues);
                chStatusBtn.Enabled = chgStToValues.Count > 0;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]{ chgStFromValidValues, chgStFromCbx, chgStFrom, chStatusBtn, dataRows, dataTable, dataTables, dataSouces, uiItems });
            }
        }
        // Refills the MO category combo with "All" plus the categories of the class now held in
        // the MOClass user data source. A blank class code is passed through unchanged to
        // MaintenanceOrderTools.GetCategories.
        internal static void SetMOCategoriesComboBox(global::SAPbouiCOM.Form form)
        {
            var uiItems = form.Items;
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var MOClass = userDataSources.Item(Controls.Header.MOClass);
            try
            {

                string classCode = MOClass.ValueEx;
                var categories = GetCategories("MO", classCode);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MoCategCbx, categories);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { MOClass, userDataSources, dataSouces, uiItems });
            }
        }
        // Does the same for MI categories, filtered by the MiClass user data source.
        internal static void SetMICategoriesComboBox(global::SAPbouiCOM.Form form)
        {
            var uiItems = form.Items;
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var MIClass = userDataSources.Item(Controls.Header.MiClass);
            try
            {

                string classCode = MIClass.ValueEx;
                var categories = GetCategories("MI", classCode);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MiCategCbx, categories);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { MIClass, userDataSources, dataSouces, uiItems });
            } 
        }
        // Fills both MI code range combos with the maintainable items that match the current MI
        // class and MI category. Blank values in either data source are passed through to the
        // lookup as they are.
        internal static void SetMIComboBoxes(global::SAPbouiCOM.Form form)
        {
            var uiItems = form.Items;
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var MIClass = userDataSources.Item(Controls.Header.MiClass);
            var MICategory = userDataSources.Item(Controls.Header.MiCategory);
            try
            {

                string classCode = MIClass.ValueEx;
                string categoryCode = MICategory.ValueEx;
                var codes = GetMICodes(classCode, categoryCode);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MiCodFrCbx, codes);
                MaintenanceOrderTools.LoadValidValues(uiItems, Controls.Header.MiCodToCbx, codes);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { MICategory, MIClass, userDataSources, dataSouces, uiItems }); 
            }
        }
        // Returns "All" under an empty key, followed by each class code of the given entity as
        // both key and description. A repeated code from the lookup would make Dictionary.Add
        // throw.
        internal static Dictionary<string, string> GetClasses(string entity)
        {
            Dictionary<string, string> validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            foreach (string classCode in MaintenanceOrderTools.GetClasses("", entity))
            {
                validValues.Add(classCode, classCode);
            }
            return validValues;
        }
        // Builds the category list for one class in the same way, with "All" first and code used
        // as both key and description.
        internal static Dictionary<string, string> GetCategories(string entity, string classCode)
        {
            Dictionary<string, string> validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            foreach (string category in MaintenanceOrderTools.GetCategories("", classCode, entity))
            {
                validValues.Add(category, category);
            }
            return validValues;
        }
        // Builds the MI code list in the same way: "All" first, then each maintainable item code
        // matching the class and category filters.
        internal static Dictionary<string, string> GetMICodes(string classCode, string categoryCode)
        {
            Dictionary<string, string> validValues = new Dictionary<string, string>();
            validValues.Add("", "All");
            foreach (string code in MaintenanceOrderTools.GetMaintainableItems("", false, classCode, categoryCode, "", ""))
            {
                validValues.Add(code, code);
            }
            return validValues;
        }
        // Fetches the four date user data sources and releases them straight away without reading
        // or writing any value.
        private void SetDates(global::SAPbouiCOM.Form form)
        {
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var SchStFrom = userDataSources.Item(Controls.Header.SchStFrom);
            var SchStTo = userDataSources.Item(Controls.Header.SchStTo);
            var crDateFrom = userDataSources.Item(Controls.Header.CrDateFrom);
            var crDateTo = userDataSources.Item(Controls.Header.CrDateTo);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { SchStFrom, SchStTo, crDateFrom, crDateTo, userDataSources, dataSouces });
        }
        // Turns every non-blank filter user data source into a text fragment of the form " and
        // alias."Column"<op><value>" and joins all the fragments into one string with no
        // separator. That string is appended to the end of the query text. Range pairs use >= and
        // <=, so both ends are inclusive; quoted values are compared as text. An empty result
        // means no filter is applied.
        private static string GetWhereCondition(global::SAPbouiCOM.Form form)
        {
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            List<string> whereConditions = new List<string>();
            try
            {
                // Tuple items in order: user data source UID, table alias, column, operator,
                // whether the value is a quoted N'' string literal, and whether it is a date.
                // Every entry uses alias t0 except the PM schedule class, which uses t3.
                var conditions = new List<Tuple<string, string, string, string, bool, bool>>()
                {
                    Tuple.Create(Controls.Header.MOFromDent,"t0","DocEntry"  ,">=",false,false),
                    Tuple.Create(Controls.Header.MOToDent,"t0","DocEntry"  ,"<=",false,false),
                    Tuple.Create(Controls.Header.MOClass,"t0","U_MOClassCode"  ,"=",true,false),
                    Tuple.Create(Controls.Header.MOCategory,"t0","U_MOCategoryCode"  ,"=",true,false),
                    Tuple.Create(Controls.Header.MOTypeFrom,"t0","U_MOType"  ,">=",true,false),
                    Tuple.Create(Controls.Header.MOTypeTo,"t0","U_MOType"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.MOStatFrom,"t0","U_MOStatus"  ,">=",true,false),
                    Tuple.Create(Controls.Header.MOStatTo,"t0","U_MOStatus"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.SchStFrom,"t0","U_SchStartDate"  ,">=",false,true),
                    Tuple.Create(Controls.Header.SchStTo,"t0","U_SchStartDate"  ,"<=",false,true),
                    Tuple.Create(Controls.Header.CrDateFrom,"t0","CreateDate"  ,">=",false,true),
                    Tuple.Create(Controls.Header.CrDateTo,"t0","CreateDate"  ,"<=",false,true),
                    Tuple.Create(Controls.Header.MiCodeFrom,"t0","U_MICode"  ,">=",true,false),
                    Tuple.Create(Controls.Header.MiCodeTo,"t0","U_MICode"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.MiClass,"t0","U_MIClassCode"  ,"=",true,false),
                    Tuple.Create(Controls.Header.MiCategory,"t0","U_MICategoryCode"  ,"=",true,false),
                    Tuple.Create(Controls.Header.AsgdToFrom,"t0","U_AssignedTo"  ,">=",true,false),
                    Tuple.Create(Controls.Header.AsgdToTo,"t0","U_AssignedTo"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.CrtdByFrom,"t0","U_CreatedBy"  ,">=",true,false),
                    Tuple.Create(Controls.Header.CrtdByTo,"t0","U_CreatedBy"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.PMSchFrom,"t0","U_PMSchedule"  ,">=",true,false),
                    Tuple.Create(Controls.Header.PMSchTo,"t0","U_PMSchedule"  ,"<=",true,false),
                    Tuple.Create(Controls.Header.PMSchClass,"t3","U_PMClassCode"  ,"=",true,false),
                };
                foreach (var conditionTuple in conditions)
                {
                    // Each user data source is released inside the loop, so only one is held at
                    // any time.
                    var value = userDataSources.Item(conditionTuple.Item1);
                    try
                    {
                        string valueEx = value.ValueEx;
                        // Blank or whitespace-only values skip the condition. This is how the
                        // "All" entries, whose key is empty, disable their filter.
                        if (!string.IsNullOrWhiteSpace(valueEx))
                        {
                            bool withQuotation = conditionTuple.Item5;
                            if (conditionTuple.Item6)
                            {

                                // A date value must be in yyyyMMdd form, otherwise ParseExact
                                // throws. It is rewritten as dd-MM-yyyy and replaced by the text
                                // that the query helper returns. No quotation is added, because
                                // the date entries have the quote flag set to false.
                                DateTime date = DateTime.ParseExact(valueEx, "yyyyMMdd", null);
                                valueEx = CylaLia.ProcessForce.API.Queries.Query.QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(date.ToString("dd-MM-yyyy"));
                            }
                            else if (!withQuotation)
                            {
                                // Unquoted, non-date values (the DocEntry bounds) must be
                                // integers, and anything else makes int.Parse throw. For example "
                                // 015 " becomes 15, which gives " and t0."DocEntry">=15".
                                valueEx = int.Parse(valueEx.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                            if (withQuotation)
                            {
                                // Doubling single quotes keeps a value such as O'Brien inside one
                                // string literal: it becomes N'O''Brien'.
                                valueEx = valueEx.Replace("'", "''");
                            }
                            // For example, a MOStatFrom value of ABC gives " and
                            // t0."U_MOStatus">=N'ABC'".
                            whereConditions.Add($" and {(conditionTuple.Item2)}.\"{(conditionTuple.Item3)}\"{(conditionTuple.Item4)}{(withQuotation ? "N'" : "")}{valueEx}{(withQuotation ? "'" : "")}");
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(value);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { userDataSources, dataSouces });
            }
            return string.Join("", whereConditions);
        }
        // Reloads the orders matrix from the current filters. The date edit texts are copied into
        // their user data sources first, the data table is emptied, and then one query is run that
        // combines a base text with GetWhereCondition. When ShowEnt is "Y" every row is copied
        // into the table and NoOfEnt gets the row count. Otherwise only the Count column of the
        // count query is shown, and the matrix loads the now empty table. The change-status combos
        // are rebuilt at the end from whatever rows are left in the table.
        public static void LoadMaintenanceOrders(global::SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            var uiItems = form.Items;
            var matrix = uiItems.Item(Controls.Header.MaintnenaceOrdersMatrix);
            var ordersMatrix = matrix.Specific as global::SAPbouiCOM.Matrix;
            var schStFromtbx = uiItems.Item(Controls.Header.SchStFrTbx);
            var schStFromEtx = schStFromtbx.Specific as global::SAPbouiCOM.EditText;

            var schStTotbx = uiItems.Item(Controls.Header.SchStToTbx);
            var schStToEtx = schStTotbx.Specific as global::SAPbouiCOM.EditText;

            var crDateFromtbx = uiItems.Item(Controls.Header.CrDtFrTbx);
            var crDateFromEtx = crDateFromtbx.Specific as global::SAPbouiCOM.EditText;

            var crDateTotbx = uiItems.Item(Controls.Header.CrDtToTbx);
            var crDateToEtx = crDateTotbx.Specific as global::SAPbouiCOM.EditText;

            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var SchStFrom = userDataSources.Item(Controls.Header.SchStFrom);
            var SchStTo = userDataSources.Item(Controls.Header.SchStTo);
            var CrDateFrom = userDataSources.Item(Controls.Header.CrDateFrom);
            var CrDateTo = userDataSources.Item(Controls.Header.CrDateTo);
            var NoOfEnt = userDataSources.Item(Controls.Header.NoOfEnt);
            var ShowEnt = userDataSources.Item(Controls.Header.ShowEnt);
            var dataTables = dataSouces.DataTables;
            var dataTable = dataTables.Item(DataSources.DataTables.MaintenanceOrders.ThisTableUID);
            var dataRows = dataTable.Rows;

            try
            {
                #region Dates validation

                // The edit texts are read directly, and blank or whitespace-only text is stored as
                // "". This keeps a cleared field from leaving a stale date in the user data
                // source, which GetWhereCondition would otherwise still apply.
                string schStFrom = schStFromEtx.Value;
                string schStTo = schStToEtx.Value;
                string crDateFrom = crDateFromEtx.Value;
                string crDateTo = crDateToEtx.Value;


                if (!string.IsNullOrWhiteSpace(schStFrom))
                {
                    SchStFrom.ValueEx = schStFrom;
                }
                else
                {
                    SchStFrom.ValueEx = "";
                }
                if (!string.IsNullOrWhiteSpace(schStTo))
                {
                    SchStTo.ValueEx = schStTo;
                }
                else
                {
                    SchStTo.ValueEx = "";
                }
                if (!string.IsNullOrWhiteSpace(crDateFrom))
                {
                    CrDateFrom.ValueEx = crDateFrom;
                }
                else
                {
                    CrDateFrom.ValueEx = "";
                }
                if (!string.IsNullOrWhiteSpace(crDateTo))
                {
                    CrDateTo.ValueEx = crDateTo;
                }
                else
                {
                    CrDateTo.ValueEx = "";
                }
                #endregion
                bool showEntries = ShowEnt.ValueEx == "Y";
                // The rows are cleared before the query runs, so a failing query or a count-only
                // load leaves the table empty rather than holding rows from an earlier search.
                dataRows.Clear();

                var query = new CylaLia.Core.DI.Database.QueryManager();
                // The WHERE fragments start with " and ", so they are appended straight after the
                // chosen base query text.
                query.CommandText = (showEntries ? ReleaseMaintenanceOrdersResources.GetMaintenanceOrdersData : ReleaseMaintenanceOrdersResources.GetMaintenanceOrdersCount) + GetWhereCondition(form);
                using (var records = query.Execute(""))
                {

                    int recordCount = records.RecordCount;

                    if (showEntries)
                    {

                        // The time format is read once here and used for every row's trigger time.
                        var timeFormat = CylaLia.ProcessForce.API.Tools.Converters.DateTimeConverter.GetTimeFormat("");
                        // For a full load the count shown is the number of records returned, not a
                        // separate COUNT query.
                        NoOfEnt.ValueEx = recordCount.ToString();
                        //add row to the table
                        for (int index = 0; index < recordCount; index++)
                        {
                            (dataTable.Rows).Add(1);
                            //set value to the row
                            dataTable.SetValue("RowNo", index, index + 1);
                            // Each row is added and then filled at position index, while the
                            // record cursor moves forward one record at the end of the loop body.
                            // Row 0 therefore takes the first record and gets RowNo 1.
                            dataTable.SetValue("MoDocNum", index, records.Fields.Item("DocNum").Value);
                            dataTable.SetValue("MoDocEntry", index, records.Fields.Item("DocEntry").Value);
                            dataTable.SetValue("JobScope", index, records.Fields.Item("U_JobScope").Value);
                            dataTable.SetValue("MoTemplate", index, records.Fields.Item("U_TemplateMO").Value);
                            dataTable.SetValue("MoClass", index, records.Fields.Item("U_MOClassCode").Value);
                            dataTable.SetValue("MoCategory", index, records.Fields.Item("U_MOCategoryCode").Value);
                            dataTable.SetValue("MoType", index, records.Fields.Item("U_MOType").Value);
                            dataTable.SetValue("MoStatus", index, records.Fields.Item("U_MOStatus").Value);
                            dataTable.SetValue("SchedStart", index, records.Fields.Item("U_SchStartDate").Value);
                            dataTable.SetValue("CreateDate", index, records.Fields.Item("CreateDate").Value);
                            dataTable.SetValue("CreatedBy", index, records.Fields.Item("U_CreatedBy").Value);
                            dataTable.SetValue("AssignedBy", index, records.Fields.Item("U_AssignedBy").Value);
                            dataTable.SetValue("MICode", index, records.Fields.Item("U_MICode").Value);
                            dataTable.SetValue("MIName", index, records.Fields.Item("U_MIName").Value);
                            dataTable.SetValue("MiClass", index, records.Fields.Item("U_MIClassCode").Value);
                            dataTable.SetValue("MiCategory", index, records.Fields.Item("U_MICategoryCode").Value);
                            dataTable.SetValue("SrcMoDocEn", index, records.Fields.Item("U_SourceMO").Value);
                            // A source MO document number of zero or less is shown as blank; for
                            // example 0 gives "" and 42 gives "42". The cast assumes the field
                            // value is an int.
                            dataTable.SetValue("SrcMoDocNm", index, (int)records.Fields.Item("SourceMODocNum").Value > 0 ? records.Fields.Item("SourceMODocNum").Value.ToString() : "");
                            // Orders with no schedule code get blank text in every schedule
                            // column. Only rows that have a schedule convert their trigger time (a
                            // time stored as a number) into the time format, and their trigger
                            // value into UI number text.
                            bool NoScheduleCode = string.IsNullOrEmpty(records.Fields.Item("ScheduleCode").Value);
                            string trigeredime = "";
                            string schTimeValue = "";
                            if (!NoScheduleCode)
                            {

                                trigeredime = CylaLia.ProcessForce.API.Tools.Converters.DateTimeConverter.ConvertTimeAsNumberToDateTimeObject(records.Fields.Item("ScheduleTrTime").Value).ToString(timeFormat);
                                schTimeValue = DoubleConverter.Converter.ConvertToUI(records.Fields.Item("ScheduleTrValue").Value);
                            }
                            dataTable.SetValue("SchCode", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleCode").Value);
                            dataTable.SetValue("SchClass", index, NoScheduleCode ? "" : records.Fields.Item("PMClassCode").Value);
                            dataTable.SetValue("SchType", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleType").Value);
                            dataTable.SetValue("SchLnCode", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleLnCode").Value);
                            dataTable.SetValue("SchTrDat", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleTrDate").Value);
                            dataTable.SetValue("SchTrTim", index, trigeredime);
                            dataTable.SetValue("SchTrVal", index, schTimeValue);
                            dataTable.SetValue("SchUoM", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleUoM").Value);
                            dataTable.SetValue("SchEmTyp", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleEmType").Value);
                            dataTable.SetValue("SchTrBy", index, NoScheduleCode ? "" : records.Fields.Item("ScheduleTriggeredBy").Value);
                            records.MoveNext();
                        }


                    }
                    else
                    {
                        // In count mode only the Count column of the single result row is read.
                        var count = records.Fields.Item("Count").Value;
                        NoOfEnt.ValueEx = string.Format("{0}", count);
                    }
                    // The form is unfrozen and frozen again around the end of the query scope, and
                    // the finally block unfreezes it once more after the matrix loads, so the form
                    // also ends up unfrozen when an exception is thrown.
                    form.Freeze(false);

                }
                form.Freeze(true);
                // Pushes the data table into the matrix. In count mode the table is empty, so the
                // matrix shows no rows.
                ordersMatrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { dataRows, dataTable, dataTables, ShowEnt, NoOfEnt, CrDateTo, CrDateFrom, SchStTo, SchStFrom, userDataSources, dataSouces, crDateToEtx, crDateTotbx, crDateFromEtx, crDateFromtbx, schStToEtx, schStTotbx, schStFromEtx, schStFromtbx, ordersMatrix, matrix, uiItems });
            }
            // This call comes after the finally block, so it runs only after a successful load and
            // sees the newly filled table.
            SetChangestatusComboboxes(form);
        }

        // Sends the document entries of every row whose Update column is "Y" to UpdateMOStatuses,
        // together with the chosen source and target status. Each error or warning returned is
        // written to the status bar, with warnings shown as warnings and the rest as errors. The
        // matrix is not reloaded here.
        internal static void ChangeMOStatuses(global::SAPbouiCOM.Form form)
        {
            var uiItems = form.Items;
            var matrix = uiItems.Item(Controls.Header.MaintnenaceOrdersMatrix);
            var ordersMatrix = matrix.Specific as global::SAPbouiCOM.Matrix;
            var dataSouces = form.DataSources;
            var dataTables = dataSouces.DataTables;
            var dataTable = dataTables.Item(DataSources.DataTables.MaintenanceOrders.ThisTableUID);
            var dataRows = dataTable.Rows;
            var userDataSources = dataSouces.UserDataSources;
            var chgStFrom = userDataSources.Item(Controls.Header.ChStatFrom);
            var chgStTo = userDataSources.Item(Controls.Header.ChStatTo);
            List<string> moDocEntries = new List<string>();
            try
            {
                // Copies the matrix edits, including the Update check marks, into the data table;
                // without this step the loop would read the values from before the user's changes.
                ordersMatrix.FlushToDataSource();
                for (int i = 0; i < dataRows.Count; i++)
                {
                    if ((dataTable.GetValue("Update", i).ToString()) == "Y")
                    {
                        // The entry is added as returned by GetValue. If no row is marked the list
                        // is empty, but it is still passed to UpdateMOStatuses.
                        var doc = dataTable.GetValue("MoDocEntry", i);
                        moDocEntries.Add(doc);
                    }
                }

                var cgSt_From = chgStFrom.ValueEx;
                var cgSt_To = chgStTo.ValueEx;
                foreach (var error in MaintenanceOrderTools.UpdateMOStatuses("", moDocEntries, cgSt_From, cgSt_To).Errors)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(error.Message, SAPbouiCOM.BoMessageTime.bmt_Short, error.IsWarning ? SAPbouiCOM.BoStatusBarMessageType.smt_Warning : SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]{chgStTo,chgStFrom,userDataSources,dataRows,dataTable,dataTables,dataSouces,ordersMatrix,matrix,uiItems});
            }
        }
        // Applies the item filter handed over through the static External fields. The fields are
        // copied and reset before anything else, so they are used once even when the code is blank
        // and the method returns early. With a code, both MI code bounds are set to it, which
        // restricts the search to that one item. Class, category and the show flag are set as
        // well, and the orders are loaded at once. Load errors are registered and displayed here
        // rather than passed on to InitializeForm.
        private void SetExternalData(global::SAPbouiCOM.Form form)
        {
            var miCode = ExternalMiCode;
            var miClass = ExternalMiClass;
            var miCategory = ExternalMiCategory;
            var showEntries = ExternalShowEntries;
            ExternalMiCategory = ExternalMiClass = ExternalMiCode = "";
            ExternalShowEntries = false;
            if (string.IsNullOrWhiteSpace(miCode))
            {
                return;
            }
            var dataSouces = form.DataSources;
            var userDataSources = dataSouces.UserDataSources;
            var miCodeFrom = userDataSources.Item(Controls.Header.MiCodeFrom);
            var miCodeTo = userDataSources.Item(Controls.Header.MiCodeTo);
            var miClassUDS = userDataSources.Item(Controls.Header.MiClass);
            var miCategoryUDS = userDataSources.Item(Controls.Header.MiCategory);
            var showEnt = userDataSources.Item(Controls.Header.ShowEnt);
            try
            {
                miCodeFrom.ValueEx = miCode;
                miCodeTo.ValueEx = miCode;
                miClassUDS.ValueEx = miClass;
                miCategoryUDS.ValueEx=miCategory;
                // ShowEnt takes "Y" or "N" from the flag, which decides between loading the rows
                // and showing only their count.
                showEnt.ValueEx = showEntries? "Y" : "N";
                LoadMaintenanceOrders(form);
            }
            catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]{ showEnt,miCategoryUDS,miClassUDS,miCodeTo,miCodeFrom,userDataSources,dataSouces});
            }
        }
    }
}
