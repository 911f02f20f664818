/*
 * Validates the from/to criteria on the close-manufacturing-orders selection form and turns the
 * form's user data sources into a MORSelectorArguments filter. OnItemPressedBefore runs
 * ValidateForm over validatePairs in list order. The first failing pair leaves its translated
 * label in validationErrorMessage, and ShowErrorReason puts that label on the status bar. After a
 * press that was let through, the OK branch builds the arguments, stores them as the "morSelector"
 * resource and loads the form dispatched for "ok". The properties button binds an item properties
 * form to this one, and GetSelectionArgs later folds that form's SQL fragment into the filter;
 * gridSortType carries the warehouse grid's sort direction from one double-click to the next.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSelectionCriteria;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria
{
    [EnableEvent("DORBEFEN_MORCSC")]
    public partial class CloseManufacturingOrdersSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the handler's starting state: the sort direction, the from/to suffixes, the
        /// valid-state flags, an empty error message and the ordered list of ranges to validate.
        /// </summary>
        public CloseManufacturingOrdersSelectionCriteriaEventHandler()
        {
            // The first sort flips this value, so the first header double-click after the handler
            // is created sorts descending.
            gridSortType = BoGridSortType.gst_Ascending;
            fromSuffix = "_f";
            toSuffix = "_t";
            // Every valid-state flag starts true, so each criterion counts as valid until a check
            // says otherwise.
            requireddateselectorValidstate = true;
            plannedstartdateselectorValidstate = true;
            plannedenddateselectorValidstate = true;
            manufacturingOrderNumberValidState = true;
            distributionRuleValidState = true;
            projectValidState = true;
            salesOrderNumberValidState = true;
            customerCodeValidState = true;
            itemNumberValidState = true;
            validationErrorMessage = string.Empty;
            // Each tuple is (from data source UID, to data source UID, translated label); the
            // label becomes the status bar error when that range is inverted. List order decides
            // which error is shown when several ranges are wrong. The resource pair has no branch
            // in ValidateValues, so it always passes.
            validatePairs = new List<Tuple<string, string, string>>
            {
                Tuple.Create("morNo_f", "morNo_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ManufacturingOrderNumber")),
                Tuple.Create("reqDate_f", "reqDate_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_RequiredDate")),
                Tuple.Create("plnSDate_f", "plnSDate_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedStartDate")),
                Tuple.Create("plnEDate_f", "plnEDate_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedEndDate")),
                Tuple.Create("distrRl_f", "distrRl_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_DistributionRule")),
                Tuple.Create("project_f", "project_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_Project")),
                Tuple.Create("salesOrd_f", "salesOrd_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_SalesOrder")),
                Tuple.Create("resource_f", "resource_t", Translation.GetTranslatedCFLMessage("DORBEFEN_MORCSC_Resource")),
                Tuple.Create("customer_f", "customer_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_CustomerCode")),
                Tuple.Create("itemCode_f", "itemCode_t", Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ItemNumber"))
            };
        }

        /// <summary>
        /// Copies the value picked in a choose-from-list into the user data source whose UID equals
        /// the item UID. ItemUidToDbFieldMapping supplies the database field to read, and only row
        /// 0 of the selection is used, so a multi-row pick keeps just its first row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;

            if (cflEvent == null)
            {
                return;
            }

            var dtValues = cflEvent.SelectedObjects;

            // With no selected objects the data source keeps its previous value.
            if (dtValues == null)
            {
                return;
            }

            var value = dtValues.GetValue(CloseManufacturingOrdersSelectionCriteriaForm.ItemUidToDbFieldMapping[cflEvent.ItemUID], 0);

            // The field value is written through ValueEx as its string form, so a numeric key is
            // stored as its digits.
            GetUserDataSourceByItemUid(cflEvent.ItemUID, form).ValueEx = value.ToString();
        }

        /// <summary>
        /// Runs before the press is processed; only the "ok" button is validated here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                var form = itemEvent.CurrentForm;

                if (!ValidateForm(form))
                {
                    // Setting the bubble event to false stops the press, so OnItemPressedAfter
                    // neither builds the filter nor opens the next form while a range is inverted.
                    SetBubbleEvent(false);
                    ShowErrorReason();
                }
            }
        }

        /// <summary>
        /// Shows the message left by the failing check; an empty message puts nothing on the status
        /// bar.
        /// </summary>
        private void ShowErrorReason()
        {
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                ConnectionHolder.Application.StatusBar.SetText(validationErrorMessage, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Stops at the first failing pair, so only that pair's label reaches
        /// validationErrorMessage.
        /// </summary>
        private bool ValidateForm(Form form)
        {
            foreach (var valPair in validatePairs)
            {
                if (!ValidateData(valPair))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Pairs whose from UID contains "Date" (reqDate_f, plnSDate_f, plnEDate_f) are compared as
        /// dates; every other pair goes to ValidateValues.
        /// </summary>
        private bool ValidateData(Tuple<string, string, string> validationPair)
        {
            if (validationPair.Item1.Contains("Date"))
            {
                return ValidateDates(validationPair);
            }

            return ValidateValues(validationPair);
        }

        /// <summary>
        /// Compares one from/to pair read from the active form; a pair with no branch below returns
        /// true. Order and sales order numbers are compared as integers, so from 9 and to 10 pass,
        /// where a string compare would put "9" after "10". The text ranges use culture-aware
        /// string.Compare and are checked only when the to side is filled.
        /// </summary>
        private bool ValidateValues(Tuple<string, string, string> validationPair)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            if (validationPair.Item1.Equals("morNo_f"))
            {
                var fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toValue = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // A range with an open end cannot be inverted, so the pair passes.
                if (string.IsNullOrEmpty(fromValue) || string.IsNullOrEmpty(toValue))
                {
                    return true;
                }
                // int.Parse throws a FormatException for text that is not a whole number.
                if (int.Parse(fromValue) > int.Parse(toValue))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("distrRl_f"))
            {
                var fromDistRule = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toDistRule = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                // An empty from value sorts before any filled to value, so only a to value that
                // sorts lower than the from value fails, e.g. from "B" and to "A".
                if (!string.IsNullOrEmpty(toDistRule) && string.Compare(fromDistRule, toDistRule) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("project_f"))
            {
                var fromProject = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toProject = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (!string.IsNullOrEmpty(toProject) && string.Compare(fromProject, toProject) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("salesOrd_f"))
            {
                var fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toValue = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // Same open-ended rule as the order number range.
                if (string.IsNullOrEmpty(fromValue) || string.IsNullOrEmpty(toValue))
                {
                    return true;
                }

                if (int.Parse(fromValue) > int.Parse(toValue))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("customer_f"))
            {
                var fromCustomer = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toCustomer = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (!string.IsNullOrEmpty(toCustomer) && string.Compare(fromCustomer, toCustomer) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("itemCode_f"))
            {
                var fromItemCode = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var toItemCode = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (!string.IsNullOrEmpty(toItemCode) && string.Compare(fromItemCode, toItemCode) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both sides come through GetDate, so an empty side is DateTime.MinValue and makes the
        /// pair pass. Equal dates pass; only a to date strictly earlier fails, e.g. from the 10th
        /// and to the 1st of the same month.
        /// </summary>
        private bool ValidateDates(Tuple<string, string, string> validationPair)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            var fromDate = GetDate(validationPair.Item1, form);
            var toDate = GetDate(validationPair.Item2, form);

            if (fromDate.CompareTo(DateTime.MinValue) == 0 || toDate.CompareTo(DateTime.MinValue) == 0)
            {
                return true;
            }

            if (toDate.CompareTo(fromDate) < 0)
            {
                validationErrorMessage = validationPair.Item3;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each branch tests its own item UID, so one press runs at most one branch. recordset is
        /// declared outside the try blocks so that the finally clauses can release it even when the
        /// lookup throws.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            CTRecordset recordset = null;
            if (itemEvent.ItemUID.Equals("PrpsBtn"))
            {
                // Opens the item properties selector and binds its UID to this form's UID, which
                // lets the GetSqlQuery call in the "ok" branch find the properties chosen there.
                var itemPropertyForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                             
                string docTypeKey = itemPropertyForm.UniqueID;

                ItemPropertiesDataTransferer.BindForms(FormUID, docTypeKey);
                ItemPropertiesFormData.LoadData(itemPropertyForm, form.TypeEx);
            }
            if (itemEvent.ItemUID.Equals("ok"))
            {
                // Runs only for a press that OnItemPressedBefore let through, so every checked
                // range is already in order. The arguments are stored in FormDataHolder before the
                // next form is loaded.
                var itemProps = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);

                var morFilterArgs = GetSelectionArgs(form, itemProps);
                FormDataHolder.SetResource("morSelector", "morSelector", morFilterArgs);
                FormDispatcher.Dispatch("ok").LoadForm();
            }
            if (itemEvent.ItemUID.Equals("cancel"))
            {
                form.Close();
            }

            // Link button beside the from order number: finds the DocEntry of the order whose
            // DocNum is in morNo_f and opens that manufacturing order. The DocEntry is read from
            // the recordset's current row, the first one returned.
            if (itemEvent.ItemUID.Equals("lbMONum_f"))
            {
                try
                {

                    var docNum = form.DataSources.UserDataSources.Item("morNo_f").ValueEx;
                    var query = new QueryManager { SimpleTableName = "@DORBEFEN_OMOR" };
                    query.SetSimpleResultFields("DocEntry");
                    query.SetSimpleWhereFields("DocNum");
                    recordset = query.ExecuteSimpleParameters(string.Empty, new object[] { docNum });
                    var id = recordset.Fields.Item("DocEntry").Value;
                    FormOpener.OpenDocumentForm("DORBEFEN_6", id.ToString(), ObjectTypes.BoManufacturingOrder);
                }
                finally
                {
                    // CleanMemory runs whether the lookup and the opening succeeded or threw.
                    recordset?.CleanMemory();
                }
            }

            // Same lookup and opening for the to order number in morNo_t.
            if (itemEvent.ItemUID.Equals("lbMONum_t"))
            {
                try
                {

                    var docNum = form.DataSources.UserDataSources.Item("morNo_t").ValueEx;
                    var query = new QueryManager { SimpleTableName = "@DORBEFEN_OMOR" };
                    query.SetSimpleResultFields("DocEntry");
                    query.SetSimpleWhereFields("DocNum");
                    recordset = query.ExecuteSimpleParameters("", new object[] { docNum });
                    var id = recordset.Fields.Item("DocEntry").Value;
                    FormOpener.OpenDocumentForm("DORBEFEN_6", id.ToString(), ObjectTypes.BoManufacturingOrder);
                }
                finally
                {
                    recordset?.CleanMemory();
                }
            }
        }

        /// <summary>
        /// An empty data source gives DateTime.MinValue, which ValidateDates treats as an open end.
        /// </summary>
        private DateTime GetDate(string itemUid, Form form)
        {
            var value = form.DataSources.UserDataSources.Item(itemUid).ValueEx;

            if (string.IsNullOrEmpty(value))
            {
                return DateTime.MinValue;
            }

            return ConvertToDateTime(value);
        }

        /// <summary>
        /// Expects the yyyyMMdd text that the date data sources return through ValueEx; ParseExact
        /// with the invariant culture throws a FormatException on any other text.
        /// </summary>
        private static DateTime ConvertToDateTime(string udsValue)
        {
            return DateTime.ParseExact(udsValue, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A double-click on the warehouse grid either toggles the whole Select column or sorts by
        /// the clicked column.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("wrhouses"))
            {
                Grid warehousesGrid = itemEvent.CurrentForm.Items.Item("wrhouses").Specific as Grid;

                if (itemEvent.ColUID.Equals("Select"))
                {
                    var grid = itemEvent.CurrentForm.Items.Item("wrhouses").Specific as Grid;

                    // Row 0 decides the new state for every row. If it is "Y", all rows become
                    // "N"; otherwise all become "Y". With rows Y, N, Y a double-click clears all
                    // three, and a second double-click selects them all.
                    var isAnyRowSelected = !(grid.DataTable.GetValue("Select", 0).Equals("Y"));

                    for (int i = 0; i < grid.Rows.Count; i++)
                    {
                        grid.DataTable.SetValue("Select", i, isAnyRowSelected ? "Y" : "N");
                    }
                }
                else
                {
                    GridColumn column = warehousesGrid.Columns.Item(itemEvent.ColUID);

                    // gridSortType is one field shared by all columns, so the direction alternates
                    // across double-clicks on any column: from ascending, the first sort is
                    // descending and the next one, even on another column, is ascending.
                    gridSortType = gridSortType == BoGridSortType.gst_Ascending
                               ? BoGridSortType.gst_Descending
                               : BoGridSortType.gst_Ascending;

                    column.TitleObject.Sort(gridSortType);
                }
            }
        }

        /// <summary>
        /// Lets this handler take events only from forms of type DORBEFEN_MORCSC.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORCSC");
        }

        /// <summary>
        /// Builds the filter range by range from the form's data sources. A range is set only when
        /// at least one side is filled; when both sides are empty, MORSelectorArguments keeps its
        /// own values for those properties. In a filled range an empty side gets a sentinel: from
        /// 100 with an empty to becomes 100 to int.MaxValue, and an empty from project with to "P9"
        /// becomes "0" to "P9".
        /// </summary>
        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps)
        {
            var fromDocNum = 1;
            var toDocNumber = int.MaxValue;
            // The lower and upper bounds for the text ranges are "0" and a long run of "z"
            // characters.
            var fromLetter = "0";
            var toLetterNumber = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
            // The date sentinels use the same yyyyMMdd text that the date data sources hold: the
            // OLE Automation base date and the day 109500 days after it.
            var fromDate = DateTime.FromOADate(0).ToString("yyyyMMdd");
            var toDate = DateTime.FromOADate(109500).ToString("yyyyMMdd");

            var morFilter = new MORSelectorArguments();

            var morNumRange = GetItemsValue(form, "morNo");

            if (HasValue(morNumRange))
            {
                if (string.IsNullOrEmpty(morNumRange.Item1))
                {
                    morFilter.FromDocNum = fromDocNum;
                }
                else
                {
                    morFilter.FromDocNum = Int32.Parse(morNumRange.Item1);
                }

                if (string.IsNullOrEmpty(morNumRange.Item2))
                {
                    morFilter.ToDocNum = toDocNumber;
                }
                else
                {
                    morFilter.ToDocNum = Int32.Parse(morNumRange.Item2);
                }
            }

            var requiredDates = GetItemsValue(form, "reqDate");

            if (HasValue(requiredDates))
            {
                if (string.IsNullOrEmpty(requiredDates.Item1))
                {
                    morFilter.FromRequiredDate = fromDate;
                }
                else
                {
                    // A filled date passes through as the yyyyMMdd text from the data source and
                    // is not converted to DateTime.
                    morFilter.FromRequiredDate = requiredDates.Item1;
                }

                if (string.IsNullOrEmpty(requiredDates.Item2))
                {
                    morFilter.ToRequiredDate = toDate;
                }
                else
                {
                    morFilter.ToRequiredDate = requiredDates.Item2;
                }
            }


            var plannedStartDates = GetItemsValue(form, "plnSDate");

            if (HasValue(plannedStartDates))
            {
                if (string.IsNullOrEmpty(plannedStartDates.Item1))
                {
                    morFilter.FromPlannedStartDate = fromDate;
                }
                else
                {
                    morFilter.FromPlannedStartDate = plannedStartDates.Item1;
                }

                if (string.IsNullOrEmpty(plannedStartDates.Item2))
                {
                    morFilter.ToPlannedStartDate = toDate;
                }
                else
                {
                    morFilter.ToPlannedStartDate = plannedStartDates.Item2;
                }
            }

            var plannedEndDates = GetItemsValue(form, "plnEDate");

            if (HasValue(plannedEndDates))
            {
                if (string.IsNullOrEmpty(plannedEndDates.Item1))
                {
                    morFilter.FromPlannedEndDate = fromDate;
                }
                else
                {
                    morFilter.FromPlannedEndDate = plannedEndDates.Item1;
                }

                if (string.IsNullOrEmpty(plannedEndDates.Item2))
                {
                    morFilter.ToPlannedEndDate = toDate;
                }
                else
                {
                    morFilter.ToPlannedEndDate = plannedEndDates.Item2;
                }
            }

            var distRules = GetItemsValue(form, "distrRl");

            if (HasValue(distRules))
            {
                if (string.IsNullOrEmpty(distRules.Item1))
                {
                    morFilter.DistributionRules1From = fromLetter;
                }
                else
                {
                    morFilter.DistributionRules1From = distRules.Item1;
                }

                if (string.IsNullOrEmpty(distRules.Item2))
                {
                    morFilter.DistributionRules1To = toLetterNumber;
                }
                else
                {
                    morFilter.DistributionRules1To = distRules.Item2;
                }
            }

            var project = GetItemsValue(form, "project");

            if (HasValue(project))
            {
                if (string.IsNullOrEmpty(project.Item1))
                {
                    morFilter.ProjectFrom = fromLetter;
                }
                else
                {
                    morFilter.ProjectFrom = project.Item1;
                }

                if (string.IsNullOrEmpty(project.Item2))
                {
                    morFilter.ProjectTo = toLetterNumber;
                }
                else
                {
                    morFilter.ProjectTo = project.Item2;
                }
            }

            var salesOrder = GetItemsValue(form, "salesOrd");
            if (HasValue(salesOrder))
            {
                if (string.IsNullOrEmpty(salesOrder.Item1))
                {
                    morFilter.SalesOrderNumberFrom = fromLetter;
                }
                else
                {
                    morFilter.SalesOrderNumberFrom = salesOrder.Item1;
                }

                if (string.IsNullOrEmpty(salesOrder.Item2))
                {
                    morFilter.SalesOrderNumberTo = toLetterNumber;
                }
                else
                {
                    morFilter.SalesOrderNumberTo = salesOrder.Item2;
                }
            }

            var customers = GetItemsValue(form, "customer");

            if (HasValue(customers))
            {
                if (string.IsNullOrEmpty(customers.Item1))
                {
                    morFilter.CardCodeFrom = fromLetter;
                }
                else
                {
                    morFilter.CardCodeFrom = customers.Item1;
                }

                if (string.IsNullOrEmpty(customers.Item2))
                {
                    morFilter.CardCodeTo = toLetterNumber;
                }
                else
                {
                    morFilter.CardCodeTo = customers.Item2;
                }
            }

            // Each ticked status box adds its two-letter code, and AddValue joins the codes with
            // carriage returns. Ticking Scheduled and Started gives SC, a carriage return, then
            // ST.
            var statuses = new StringBuilder();

            if (GetItemValue(form, "ntSchduled").Equals("Y"))
            {
                AddValue(statuses, "NS");
            }

            if (GetItemValue(form, "scheduled").Equals("Y"))
            {
                AddValue(statuses, "SC");
            }

            if (GetItemValue(form, "released").Equals("Y"))
            {
                AddValue(statuses, "RL");
            }

            if (GetItemValue(form, "started").Equals("Y"))
            {
                AddValue(statuses, "ST");
            }

            if (GetItemValue(form, "finished").Equals("Y"))
            {
                AddValue(statuses, "FI");
            }

            // Nothing selected means all statuses
            if (statuses.Length == 0)
            {
                AddValue(statuses, "NS");
                AddValue(statuses, "SC");
                AddValue(statuses, "RL");
                AddValue(statuses, "ST");
                AddValue(statuses, "FI");
            }
            morFilter.Statuses = statuses.ToString();

            var resource = GetItemsValue(form, "resource");
            if (HasValue(resource))
            {
                if (string.IsNullOrEmpty(resource.Item1))
                {
                    morFilter.ResourceCodeFrom = fromLetter;
                }
                else
                {
                    morFilter.ResourceCodeFrom = resource.Item1;
                }

                if (string.IsNullOrEmpty(resource.Item2))
                {
                    morFilter.ResourceCodeTo = toLetterNumber;
                }
                else
                {
                    morFilter.ResourceCodeTo = resource.Item2;
                }
            }

            // The resource group and the item group are single values, set only when filled.
            var resourceGroup = GetItemValue(form, "rscGrp");
            if (!string.IsNullOrEmpty(resourceGroup))
            {
                morFilter.ResourceGroup = resourceGroup;
            }

            var itemCodePart1Range = GetItemsValue(form, "itemCode");
            if (HasValue(itemCodePart1Range))
            {
                if (string.IsNullOrEmpty(itemCodePart1Range.Item1))
                {
                    morFilter.ItemCodePart1From = fromLetter;
                }
                else
                {
                    morFilter.ItemCodePart1From = itemCodePart1Range.Item1;
                }

                if (string.IsNullOrEmpty(itemCodePart1Range.Item2))
                {
                    morFilter.ItemCodePart1To = toLetterNumber;
                }
                else
                {
                    morFilter.ItemCodePart1To = itemCodePart1Range.Item2;
                }
            }

            // Holds the warehouse codes of the ticked grid rows, joined with carriage returns like
            // the statuses; with no row ticked, Warehouses is left unset.
            var warehousesCollection = GetWarehouseCollection(form);
            if (warehousesCollection.Count > 0)
            {
                StringBuilder warehousesList = new StringBuilder();
                warehousesCollection.ForEach(s => AddValue(warehousesList, s));
                morFilter.Warehouses = warehousesList.ToString();
            }

            var itemGroupCode = GetItemValue(form, "itemGrp");
            if (!string.IsNullOrEmpty(itemGroupCode))
            {
                morFilter.ItemGroupCodesPart1 = itemGroupCode;
            }

            // Series is set to an empty string on every call.
            morFilter.Series = string.Empty;

            // Qualifies the item properties SQL fragment with the T5 alias and adds it as an extra
            // AND condition, e.g. QryGroup3 = 'Y' becomes AND (T5.QryGroup3 = 'Y'). On HANA the
            // names are quoted, and the first Replace would put the alias inside the quotes, so
            // the fragment is rebuilt from itemProps with the quoted name replaced instead.
            if (!string.IsNullOrEmpty(itemProps))
            {
                var itemProperties = "AND (" + itemProps.Replace("QryGroup", "T5.QryGroup") + ")";
                if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
                {
                    itemProperties = "AND (" + itemProps.Replace("\"QryGroup", "T5.\"QryGroup") + ")";
                }
                morFilter.ItemsProps = itemProperties;
            }

            return morFilter;
        }

        /// <summary>
        /// Puts a carriage return before the value unless the builder is empty, so separators
        /// appear only between entries.
        /// </summary>
        void AddValue(StringBuilder valueList, string value)
        {
            if (valueList.Length > 0)
            {
                valueList.Append('\r');
            }
            valueList.Append(value);
        }

        /// <summary>
        /// Turns each yyyyMMdd side into DateTime.ToString() text, which follows the current
        /// culture. An empty side stays empty; a malformed side throws a FormatException.
        /// </summary>
        private Tuple<string, string> ParseToDateTimeFormat(Tuple<string, string> requiredDates)
        {
            string reqSDateStr = string.Empty, reqEDateStr = string.Empty;

            if (!string.IsNullOrEmpty(requiredDates.Item1))
            {
                var reqSDate = DateTime.ParseExact(requiredDates.Item1, "yyyyMMdd", CultureInfo.InvariantCulture);
                reqSDateStr = reqSDate.ToString();
            }


            if (!string.IsNullOrEmpty(requiredDates.Item2))
            {
                var reqEDate = DateTime.ParseExact(requiredDates.Item2, "yyyyMMdd", CultureInfo.InvariantCulture);
                reqEDateStr = reqEDate.ToString();
            }

            return new Tuple<string, string>(reqSDateStr, reqEDateStr);
        }

        /// <summary>
        /// Joins the parameters with commas, drops the trailing comma and puts the result into
        /// placeholder {0} of subQuery; A and B give "A,B". The list must not be empty, since
        /// StripFromEnd would then get an empty string and Aggregate throws
        /// InvalidOperationException on an empty sequence.
        /// </summary>
        private string GetSubQueryCollectionParam(string subQuery, List<string> parameters)
        {
            StringBuilder parameterBuilder = new StringBuilder();

            foreach (var param in parameters)
            {
                parameterBuilder.Append(param);
                parameterBuilder.Append(',');
            }

            var parametersValue = StripFromEnd(parameterBuilder.ToString(), 1);

            return string.Format(subQuery, parametersValue);
        }

        /// <summary>
        /// Reverses the characters, skips the first numOfCharsToSkip (the last ones of the
        /// original), reverses back and concatenates what is left. "A,B," with 1 gives "A,B".
        /// </summary>
        private string StripFromEnd(string value, int numOfCharsToSkip)
        {
            return value.Reverse().Skip(numOfCharsToSkip).Reverse().Select(x => x.ToString()).Aggregate((x, y) => x + y);
        }

        /// <summary>
        /// Returns true when either side of the range is filled; only two empty sides count as no
        /// range.
        /// </summary>
        private bool HasValue(Tuple<string, string> valuePair)
        {
            if (!string.IsNullOrEmpty(valuePair.Item1) || !string.IsNullOrEmpty(valuePair.Item2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills placeholder {0} of subQuery with the value.
        /// </summary>
        private string GetSubQuerySingleParam(string subQuery, string value)
        {
            return string.Format(subQuery, value);
        }

        /// <summary>
        /// Fills {0} with the from value and {1} with the to value.
        /// </summary>
        private String GetSubQuery(String subQuery, Tuple<string, string> valuePair)
        {
            return string.Format(subQuery, valuePair.Item1, valuePair.Item2);

        }

        /// <summary>
        /// Returns the raw ValueEx of one user data source, e.g. "Y" for a ticked checkbox.
        /// </summary>
        private string GetItemValue(Form form, string itemUid)
        {
            return form.DataSources.UserDataSources.Item(itemUid).ValueEx;
        }

        /// <summary>
        /// Builds both data source UIDs from one template and the form class's suffixes, so the
        /// template "morNo" reads the from and to order numbers as one pair.
        /// </summary>
        private Tuple<String, String> GetItemsValue(Form form, string itemUidTemplate)
        {
            var fromValue = form.DataSources.UserDataSources.Item(string.Concat(itemUidTemplate, CloseManufacturingOrdersSelectionCriteriaForm.FromSuffix)).ValueEx;
            var toValue = form.DataSources.UserDataSources.Item(string.Concat(itemUidTemplate, CloseManufacturingOrdersSelectionCriteriaForm.ToSuffix)).ValueEx;

            return new Tuple<string, string>(fromValue, toValue);
        }

        /// <summary>
        /// Collects the WhsCode of every row whose Select cell is "Y", in row order. The loop keeps
        /// the row count in i and steps n from 0 up to that count.
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
            var warehouses = new List<string>();
            var table = form.DataSources.DataTables.Item("whsDataTable");
            var selectColumn = table.Columns.Item("Select").Cells;
            var whsCodeColumn = table.Columns.Item("WhsCode").Cells;
            for (int i = selectColumn.Count, n = 0; n < i; n++)
            {
                if (selectColumn.Item(n).Value == "Y")
                {
                    warehouses.Add(whsCodeColumn.Item(n).Value);
                }
            }

            return warehouses;
        }

        /// <summary>
        /// OnChooseFromListAfter passes the item UID here, so the data source is looked up under
        /// the same UID as the choose-from-list item.
        /// </summary>
        private UserDataSource GetUserDataSourceByItemUid(string userDataSourceUid, Form form)
        {
            return form.DataSources.UserDataSources.Item(userDataSourceUid);
        }
    }
}
