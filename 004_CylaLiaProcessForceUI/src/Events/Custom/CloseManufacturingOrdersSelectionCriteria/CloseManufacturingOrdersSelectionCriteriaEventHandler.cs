/*
 * Handles the form for choosing which manufacturing orders to close. It fills fields from
 * choose-from-list picks and checks each from/to range before OK is accepted. It then turns the
 * form's user data sources, status checkboxes and warehouse grid into a MORSelectorArguments
 * object and hands that to the next form. It also opens linked orders and the item-properties
 * form, and sorts or toggles the warehouse grid. Validation is split into two steps. ValidateForm
 * runs the checks in the order of validatePairs, and the first failing check stores its message in
 * validationErrorMessage. ShowErrorReason then reads that message and shows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSelectionCriteria;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria
{
    [EnableEvent("DORBEFEN_MORCSC")]
    public partial class CloseManufacturingOrdersSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseManufacturingOrdersSelectionCriteriaEventHandler" /> class.
        /// </summary>
        public CloseManufacturingOrdersSelectionCriteriaEventHandler()
        {
            // The sort direction starts as ascending, so the first double-click on a warehouse
            // grid column header sorts it descending.
            gridSortType               = BoGridSortType.gst_Ascending;
            fromSuffix                 = "_f";
            toSuffix                   = "_t";
            requireddateselectorValidstate      = true;
            plannedstartdateselectorValidstate  = true;
            plannedenddateselectorValidstate    = true;
            manufacturingOrderNumberValidState  = true;
            distributionRuleValidState          = true;
            projectValidState                   = true;
            salesOrderNumberValidState          = true;
            customerCodeValidState              = true;
            itemNumberValidState                = true;
            validationErrorMessage              = string.Empty;
            // Each tuple holds the From user data source UID, the To UID, and the translated
            // message shown when that range is invalid. The list order is the order in which
            // ValidateForm checks the ranges, so the first failing entry decides which message is
            // shown. Pairs whose From UID contains "Date" go to the date check, and all others go
            // to the value check.
            validatePairs = new List<Tuple<string, string, string>>
                           {
                               Tuple.Create("morNo_f", "morNo_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ManufacturingOrderNumber")),
                               Tuple.Create("reqDate_f", "reqDate_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_RequiredDate")),
                               Tuple.Create("plnSDate_f", "plnSDate_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedStartDate")),
                               Tuple.Create("plnEDate_f", "plnEDate_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedEndDate")),
                               Tuple.Create("distrRl_f", "distrRl_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_DistributionRule")),
                               Tuple.Create("project_f", "project_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_Project")),
                               Tuple.Create("salesOrd_f", "salesOrd_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_SalesOrder")),
                               Tuple.Create("resource_f", "resource_t",
                                            Core.Translations.Translation.GetTranslatedCFLMessage("DORBEFEN_MORCSC_Resource")),
                               Tuple.Create("customer_f", "customer_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_CustomerCode")),
                               Tuple.Create("itemCode_f", "itemCode_t",
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ItemNumber")),
                           };
        }

        /// <summary>
        /// Copies the value picked in a choose-from-list into the field that opened it. The item
        /// UID is mapped to the database column to read, and only row 0 of the selection is used,
        /// so picking several rows keeps just the first. The result is written back through the
        /// user data source of the same UID.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            var cflEvent = itemEvent.CFL_Event;

            var selectedObjects = cflEvent?.SelectedObjects;
            // A cancelled pick arrives with no selected objects, and the field is then left
            // unchanged.
            if (selectedObjects == null) return;

            dynamic selectedObject = selectedObjects
                                     .GetValue(CloseManufacturingOrdersSelectionCriteriaForm
                                              .ItemUidToDbFieldMapping[cflEvent.ItemUID], 0);

            var ret = GetUserDataSourceByItemUid(cflEvent.ItemUID, form);
            // The value is read as dynamic because the column may hold a number or a date.
            // Anything that is not already a string is turned into one with ToString before it is
            // stored.
            ret.ValueEx = (selectedObject is string ? selectedObject : selectedObject.ToString());
        }
        /// <summary>
        /// Runs before the OK press takes effect. If any range is invalid, the press is stopped and
        /// the stored reason is shown in the status bar.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                Form form = itemEvent.CurrentForm;
                if (!ValidateForm(form))
                {
                    // Setting the bubble flag to false cancels the event, so the selection is not
                    // built from invalid ranges.
                    SetBubbleEvent(false);
                    ShowErrorReason();
                }
            }
        }

        /// <summary>
        /// Shows the message stored by the last failed check as a medium-length error in the status
        /// bar. When no message is stored, nothing is shown.
        /// </summary>
        private void ShowErrorReason()
        {
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                ConnectionHolder.Application.StatusBar.SetText(validationErrorMessage, BoMessageTime.bmt_Medium,
                                                               BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Stops at the first failing pair, so at most one error message is produced per OK press.
        /// The form argument is not read here. The check methods take their values from the
        /// application's active form.
        /// </summary>
        private bool ValidateForm(Form form)
        {
            foreach (var validationPair in validatePairs)
            {
                if (!ValidateData(validationPair))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses the check by name alone. Only reqDate_f, plnSDate_f and plnEDate_f contain
        /// "Date", so these three are compared as dates.
        /// </summary>
        private bool ValidateData(Tuple<string, string, string> validationPair)
        {
            if (validationPair.Item1.Contains("Date"))
                return ValidateDates(validationPair);

            return ValidateValues(validationPair);
        }

        /// <summary>
        /// Only the block whose From UID matches the pair does any work, and falls through to true
        /// at the end. A pair with no matching block passes. Order and sales order numbers are
        /// parsed as integers. The other codes are compared as text, and for those an empty To
        /// means the range has no upper limit.
        /// </summary>
        private bool ValidateValues(Tuple<string, string, string> validationPair)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            if (validationPair.Item1.Equals("morNo_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // A range with an empty side is open, so there is nothing to compare.
                if (string.IsNullOrEmpty(fromValue) || string.IsNullOrEmpty(toValue))
                {
                    return true;
                }

                // The numbers are compared as numbers, not text. For example, From "120" and To
                // "45" fail because 120 > 45, even though "120" sorts before "45" as text.
                var nFrom = int.Parse(fromValue);
                var nTo   = int.Parse(toValue);

                if (nFrom > nTo)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("distrRl_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // This is a culture-aware text comparison. An empty From sorts below any To and
                // passes, and an empty To leaves the range open.
                if (!string.IsNullOrEmpty(toValue) && string.Compare(fromValue, toValue) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("project_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (!string.IsNullOrEmpty(toValue) && string.Compare(fromValue, toValue) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("salesOrd_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(fromValue) || string.IsNullOrEmpty(toValue))
                {
                    return true;
                }

                var nFrom = int.Parse(fromValue);
                var nTo   = int.Parse(toValue);

                if (nFrom > nTo)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("customer_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // This is a culture-aware text comparison, so codes are compared character by
                // character. For example, "C2" sorts after "C10".
                var comparison = string.Compare(fromValue, toValue);
                if (!string.IsNullOrEmpty(toValue) && comparison > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            // Item codes and resource codes share one rule, so a single block checks both pairs.
            if (validationPair.Item1.Equals("itemCode_f") || validationPair.Item1.Equals("resource_f"))
            {
                string fromValue = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                string toValue   = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                var comparison = string.Compare(fromValue, toValue);
                if (!string.IsNullOrEmpty(toValue) && comparison > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both dates are read with GetDate, which returns DateTime.MinValue for an empty field. If
        /// either side is MinValue, the range is treated as open and passes. Otherwise the range
        /// fails only when To is earlier than From, so equal dates pass.
        /// </summary>
        private bool ValidateDates(Tuple<string, string, string> validationPair)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            var fromDate = GetDate(validationPair.Item1, form);
            var toDate   = GetDate(validationPair.Item2, form);

            if(fromDate.CompareTo(DateTime.MinValue) == 0 || toDate.CompareTo(DateTime.MinValue) == 0) return true;

            if (toDate.CompareTo(fromDate) < 0)
            {
                validationErrorMessage = validationPair.Item3;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Handles clicks after they have been accepted. The item-properties button, OK, Cancel and
        /// the two order-number link buttons each have their own branch, selected by item UID.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            CTRecordset recordSet = null;

            if (itemEvent.ItemUID.Equals("PrpsBtn"))
            {
                // Opens the item-properties selector form. Binding the two forms by their UIDs
                // lets the selector's choices be read back later with this form's UID. The load
                // call receives this form's type.
                var formToBeLoaded = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var uid            = formToBeLoaded.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, uid);
                ItemPropertiesFormData.LoadData(formToBeLoaded, form.TypeEx);
            }

            if (itemEvent.ItemUID.Equals("ok"))
            {
                // The item-properties filter is read from the form bound to this one, and may be
                // empty when nothing was chosen.
                string itemProps = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                var    selectionArgs  = GetSelectionArgs(form, itemProps);
                // The arguments are stored under "morSelector" before the next form is loaded, so
                // that form can read them when it opens.
                FormDataHolder.SetResource("morSelector", "morSelector", selectionArgs);
                FormDispatcher.Dispatch("ok").LoadForm();
            }
            if (itemEvent.ItemUID.Equals("cancel"))
            {
                form.Close();
            }

            // The link buttons beside the order-number fields open the order that was typed in.
            // The document number in the field is looked up in @DORBEFEN_OMOR to get its DocEntry,
            // and the manufacturing order form is then opened on that entry.
            if (itemEvent.ItemUID.Equals("lbMONum_f"))
            {
                try
                {
                    string orderNumber = form.DataSources.UserDataSources.Item("morNo_f").ValueEx;

                    var queryManager = new QueryManager();

                    queryManager.SimpleTableName = "@DORBEFEN_OMOR";
                    queryManager.SetSimpleResultFields("DocEntry");
                    queryManager.SetSimpleWhereFields("DocNum");

                    recordSet = queryManager.ExecuteSimpleParameters(string.Empty, orderNumber);

                    var orderEntry = recordSet.Fields.Item("DocEntry").Value;
                    FormOpener.OpenDocumentForm("DORBEFEN_6", orderEntry.ToString(),
                                                ObjectTypes.ManufacturingOrders);
                }
                finally
                {
                    // The recordset is released in the finally block, so it is freed even when the
                    // lookup or the form opening throws.
                    recordSet?.CleanMemory();
                }
            }
            if (itemEvent.ItemUID.Equals("lbMONum_t"))
            {
                try
                {
                    string orderNumber = form.DataSources.UserDataSources.Item("morNo_t").ValueEx;

                    var queryManager = new QueryManager();

                    queryManager.SimpleTableName = "@DORBEFEN_OMOR";
                    queryManager.SetSimpleResultFields("DocEntry");
                    queryManager.SetSimpleWhereFields("DocNum");

                    recordSet = queryManager.ExecuteSimpleParameters("", orderNumber);

                    var orderEntry = recordSet.Fields.Item("DocEntry").Value;

                    FormOpener.OpenDocumentForm("DORBEFEN_6", orderEntry.ToString(),
                                                ObjectTypes.ManufacturingOrders);
                }
                finally
                {
                    recordSet?.CleanMemory();
                }
            }
        }

        /// <summary>
        /// Reads a date field stored in yyyyMMdd form. An empty field becomes DateTime.MinValue,
        /// which ValidateDates treats as "not set".
        /// </summary>
        private DateTime GetDate(string itemUid, Form form)
        {
            var dateVale = form.DataSources.UserDataSources.Item(itemUid).ValueEx;
            if (string.IsNullOrEmpty(dateVale)) return DateTime.MinValue;
            return ConvertToDateTime(dateVale);
        }

        private static DateTime ConvertToDateTime(string udsValue)
        {
            // The exact yyyyMMdd pattern and the invariant culture make parsing independent of the
            // user's regional settings.
            return DateTime.ParseExact(udsValue, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Double-clicks on the warehouse grid do two things. On the Select column, every row's
        /// check is flipped to match one state. On any other column, the grid is sorted by that
        /// column.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("wrhouses"))
            {
                var grid = itemEvent.CurrentForm.Items.Item(@"wrhouses").Specific as Grid;

                if (itemEvent.ColUID.Equals("Select"))
                {
                    var itm       = itemEvent.CurrentForm.Items.Item("wrhouses");
                    Grid whsGrid  = itm.Specific;
                    // The new state is the opposite of row 0's value. For example, if row 0 is
                    // "Y", every row becomes "N". If row 0 is "N", every row becomes "Y".
                    var  selected = !whsGrid.DataTable.GetValue("Select", 0).Equals("Y");
                    for (int i = 0; i < whsGrid.Rows.Count; i++)
                    {
                        whsGrid.DataTable.SetValue("Select", i, selected ? "Y" : "N");
                    }
                }
                else
                {
                    var col = grid.Columns.Item(itemEvent.ColUID);
                    // One sort direction is shared by all columns and flips on every double-click.
                    // So the next double-click reverses the order even if it is on a different
                    // column.
                    gridSortType = gridSortType == BoGridSortType.gst_Ascending
                                       ? BoGridSortType.gst_Descending
                                       : BoGridSortType.gst_Ascending;
                    col.TitleObject.Sort(gridSortType);
                }
            }
        }

        /// <summary>
        /// Limits this handler to events raised by the DORBEFEN_MORCSC form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var ret = false;
            // Only events from the DORBEFEN_MORCSC form type are handled here.
            ret = itemEvent.FormTypeEx.Equals("DORBEFEN_MORCSC");
            return ret;
        }

        /// <summary>
        /// Builds the selection from the form. A from/to pair is copied only when at least one side
        /// is filled. An empty side is then replaced by a wide default bound, and a pair with both
        /// sides empty leaves its argument unset. List-style values (statuses and warehouses) are
        /// joined with carriage returns.
        /// </summary>
        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps) 
        {
            var    fromDocumentString = "1";
            // Document numbers default to the range from 1 to int.MaxValue.
            var    toDocumentString   = int.MaxValue.ToString();
            var    distributionRules  = "0";
            StringBuilder sb;
	        // Fifty 'z' characters serve as a text upper bound for code ranges. The lower bound
	        // for those ranges is "0", held in distributionRules.
	        const string maxLexString = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
	        // FromOADate(0) is the OLE Automation base date, giving "18991230" as the lower date
	        // bound. The upper date bound is formatted the same way from a larger day count.
	        string minDate = DateTime.FromOADate(0).ToString("yyyyMMdd");
            string maxDate = DateTime.FromOADate(109500).ToString("yyyyMMdd");

            MORSelectorArguments selectionArgs = new MORSelectorArguments();

            var documentDataPair = GetItemsValue(form, "morNo");
            if (HasValue(documentDataPair))
            {
                if (string.IsNullOrEmpty(documentDataPair.Item1))
                    selectionArgs.FromDocNum = Int32.Parse(fromDocumentString);
                else
                    selectionArgs.FromDocNum   = Int32.Parse(documentDataPair.Item1);

                if (string.IsNullOrEmpty(documentDataPair.Item2))
                    selectionArgs.ToDocNum = Int32.Parse(toDocumentString);
                else
                    selectionArgs.ToDocNum = Int32.Parse(documentDataPair.Item2);
            }
            var requiredDatePair      = GetItemsValue(form, "reqDate");
            if (HasValue(requiredDatePair))
            {
                if (string.IsNullOrEmpty(requiredDatePair.Item1))
                {
                    selectionArgs.FromRequiredDate = minDate;
                }
                else
                {
                    selectionArgs.FromRequiredDate = requiredDatePair.Item1;
                }

                if (string.IsNullOrEmpty(requiredDatePair.Item2))
                {
                    selectionArgs.ToRequiredDate   = maxDate;
                }
                else
                {
                    selectionArgs.ToRequiredDate   = requiredDatePair.Item2;
                }
            }
            var plannedStartDatePair = GetItemsValue(form, "plnSDate");
            if (HasValue(plannedStartDatePair))
            {
                if (string.IsNullOrEmpty(plannedStartDatePair.Item1))
                {
                    selectionArgs.FromPlannedStartDate = minDate;
                }
                else
                {
                    selectionArgs.FromPlannedStartDate = plannedStartDatePair.Item1;
                }

                if (string.IsNullOrEmpty(plannedStartDatePair.Item2))
                {
                    selectionArgs.ToPlannedStartDate   = maxDate;
                }
                else
                {
                    selectionArgs.ToPlannedStartDate   = plannedStartDatePair.Item2;
                }
            }
            var plannedEndDatePair   = GetItemsValue(form, "plnEDate");
            if (HasValue(plannedEndDatePair))
            {
                if (string.IsNullOrEmpty(plannedEndDatePair.Item1))
                {
                    selectionArgs.FromPlannedEndDate = minDate;
                }
                else
                {
                    selectionArgs.FromPlannedEndDate = plannedEndDatePair.Item1;
                }

                if (string.IsNullOrEmpty(plannedEndDatePair.Item2))
                {
                    selectionArgs.ToPlannedEndDate   = maxDate;
                }
                else
                {
                    selectionArgs.ToPlannedEndDate   = plannedEndDatePair.Item2;
                }
            }
            // The "0" and maxLexString defaults fill in the open side of a text code range, the
            // same way the date and number defaults do above.
            var distributionRulesPair = GetItemsValue(form, "distrRl");
            if (HasValue(distributionRulesPair))
            {
                if (string.IsNullOrEmpty(distributionRulesPair.Item1))
                {
                    selectionArgs.DistributionRules1From = distributionRules;
                }
                else
                {
                    selectionArgs.DistributionRules1From = distributionRulesPair.Item1;
                }

                if (string.IsNullOrEmpty(distributionRulesPair.Item2))
                {
                    selectionArgs.DistributionRules1To   = maxLexString;
                }
                else
                {
                    selectionArgs.DistributionRules1To   = distributionRulesPair.Item2;
                }
            }
            var projectsPair = GetItemsValue(form, "project");
            if (HasValue(projectsPair))
            {
                if (string.IsNullOrEmpty(projectsPair.Item1))
                {
                    selectionArgs.ProjectFrom = distributionRules;
                }
                else
                {
                    selectionArgs.ProjectFrom = projectsPair.Item1;
                }

                if (string.IsNullOrEmpty(projectsPair.Item2))
                {
                    selectionArgs.ProjectTo   = maxLexString;
                }
                else
                {
                    selectionArgs.ProjectTo   = projectsPair.Item2;
                }
            }
            var salesOrderPair = GetItemsValue(form, "salesOrd");
            if (HasValue(salesOrderPair))
            {
                if (string.IsNullOrEmpty(salesOrderPair.Item1))
                {
                    selectionArgs.SalesOrderNumberFrom = distributionRules;
                }
                else
                {
                    selectionArgs.SalesOrderNumberFrom = salesOrderPair.Item1;
                }

                if (string.IsNullOrEmpty(salesOrderPair.Item2))
                {
                    selectionArgs.SalesOrderNumberTo   = maxLexString;
                }
                else
                {
                    selectionArgs.SalesOrderNumberTo   = salesOrderPair.Item2;
                }
            }
            var cardCodePair = GetItemsValue(form, "customer");
            if (HasValue(cardCodePair))
            {
                if (string.IsNullOrEmpty(cardCodePair.Item1))
                {
                    selectionArgs.CardCodeFrom = distributionRules;
                }
                else
                {
                    selectionArgs.CardCodeFrom = cardCodePair.Item1;
                }

                if (string.IsNullOrEmpty(cardCodePair.Item2))
                {
                    selectionArgs.CardCodeTo   = maxLexString;
                }
                else
                {
                    selectionArgs.CardCodeTo   = cardCodePair.Item2;
                }
            }

            // Each checked status adds its two-letter code. For example, checking Scheduled and
            // Started gives "SC\rST".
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
            // When no status box is checked, all five statuses are selected, so an empty choice
            // means no status filter.
            if (statuses.Length == 0)
            {
                AddValue(statuses, "NS");
                AddValue(statuses, "SC");
                AddValue(statuses, "RL");
                AddValue(statuses, "ST");
                AddValue(statuses, "FI");
            }
            selectionArgs.Statuses = statuses.ToString();
            var resourcePair = GetItemsValue(form, "resource");
            if (HasValue(resourcePair))
            {
                if (string.IsNullOrEmpty(resourcePair.Item1))
                {
                    selectionArgs.ResourceCodeFrom = distributionRules;
                }
                else
                {
                    selectionArgs.ResourceCodeFrom = resourcePair.Item1;
                }

                if (string.IsNullOrEmpty(resourcePair.Item2))
                {
                    selectionArgs.ResourceCodeTo   = maxLexString;
                }
                else
                {
                    selectionArgs.ResourceCodeTo   = resourcePair.Item2;
                }
            }

            // Resource group and item group are single values. They are set only when filled.
            var resGrp = GetItemValue(form, "rscGrp");
            if (!string.IsNullOrEmpty(resGrp))
                selectionArgs.ResourceGroup = resGrp;

            var itemCodePair = GetItemsValue(form, "itemCode");
            if (HasValue(itemCodePair))
            {
                if (string.IsNullOrEmpty(itemCodePair.Item1))
                {
                    selectionArgs.ItemCodePart1From = distributionRules;
                }
                else
                {
                    selectionArgs.ItemCodePart1From = itemCodePair.Item1;
                }

                if (string.IsNullOrEmpty(itemCodePair.Item2))
                {
                    selectionArgs.ItemCodePart1To   = maxLexString;
                }
                else
                {
                    selectionArgs.ItemCodePart1To   = itemCodePair.Item2;
                }
            }
            // Only warehouses ticked in the grid are passed on, joined with carriage returns. When
            // none are ticked, Warehouses stays unset.
            var selectedWarehouses = GetWarehouseCollection(form);
            if (selectedWarehouses.Count > 0)
            {
                sb = new StringBuilder();
                selectedWarehouses.ForEach(s => AddValue(sb, s));
                selectionArgs.Warehouses = sb.ToString();
                
            }

            var itemgroup = GetItemValue(form, "itemGrp");
            if (!string.IsNullOrEmpty(itemgroup))
                selectionArgs.ItemGroupCodesPart1 = itemgroup;
            // Series is always sent as an empty string.
            selectionArgs.Series = string.Empty;
            if (!string.IsNullOrEmpty(itemProps))
            {
                // Every QryGroup column in the item-properties SQL is given the T5 alias, and the
                // whole condition is wrapped as an extra AND clause. For example, QryGroup1 = 'Y'
                // becomes AND (T5.QryGroup1 = 'Y').
                var userPropsFilter = $"AND ({itemProps.Replace("QryGroup", "T5.QryGroup")})";
                if (ConnectionHolder.DbType == DatabaseType.dst_HANADB)
                    userPropsFilter = $"AND ({itemProps.Replace("\"QryGroup", "T5.\"QryGroup")})";
                selectionArgs.ItemsProps = userPropsFilter;
            }
            return selectionArgs;
        }

        /// <summary>
        /// Appends a value and puts a carriage return in front of every value except the first. The
        /// result is a list separated by carriage returns, with no leading or trailing separator.
        /// </summary>
        private void AddValue(StringBuilder valueList, string value)
        {
            if (valueList.Length > 0)
            {
                valueList.Append('\r');
            }
            valueList.Append(value);
        }
        /// <summary>
        /// Converts each yyyyMMdd side of a pair to DateTime.ToString, which follows the current
        /// culture. An empty side stays an empty string.
        /// </summary>
        private Tuple<string, string> ParseToDateTimeFormat(Tuple<string, string> requiredDates)
        {
	        var fromDate = string.Empty;
	        var toDate   = string.Empty;
		    
            if (!string.IsNullOrEmpty(requiredDates.Item1))
            {
                var parsedFromDate = DateTime.ParseExact(requiredDates.Item1, "yyyyMMdd", CultureInfo.InvariantCulture);
                fromDate = parsedFromDate.ToString();
            }
            if (!string.IsNullOrEmpty(requiredDates.Item2))
            {
                var parsedToData = DateTime.ParseExact(requiredDates.Item2, "yyyyMMdd", CultureInfo.InvariantCulture);
                toDate = parsedToData.ToString();
            }
            return new Tuple<string, string>(fromDate, toDate);
        }
        /// <summary>
        /// Joins the parameters with commas, drops the final comma, and puts the result into the
        /// {0} placeholder of subQuery. For example, ["A","B"] with "IN ({0})" gives "IN (A,B)".
        /// </summary>
        private string GetSubQueryCollectionParam(string subQuery, List<string> parameters)
        {
	        var wrQuery = new StringBuilder();
	        foreach (var parameter in parameters)
            {
                wrQuery.Append(parameter);
                wrQuery.Append(',');
            }
            string parsed = StripFromEnd(wrQuery.ToString(), 1);
            return string.Format(subQuery, parsed);
        }

        private string StripFromEnd(string value, int numOfCharsToSkip)
        {
            // Reverses the characters, skips the first numOfCharsToSkip of them, reverses back and
            // concatenates. The net effect is to cut that many characters from the end, so "A,B,"
            // with 1 gives "A,B".
            return value.Reverse()
                .Skip(numOfCharsToSkip)
                .Reverse()
                .Select(x => x.ToString())
                .Aggregate((x, y) => x + y);
        }

	    /// <summary>
	    /// True when at least one side of the pair is filled. Only a pair with both sides empty
	    /// counts as no filter.
	    /// </summary>
	    private bool HasValue(Tuple<string, string> valuePair)
        {
            if (!( string.IsNullOrEmpty(valuePair.Item1) && string.IsNullOrEmpty(valuePair.Item2) ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts one value into the {0} placeholder of the sub-query template.
        /// </summary>
        private string GetSubQuerySingleParam(string subQuery, string value)
        {
            return string.Format(subQuery, value);
        }

        /// <summary>
        /// Puts the From and To values into the {0} and {1} placeholders of the template.
        /// </summary>
        private string GetSubQuery(string subQuery, Tuple<string, string> valuePair)
        {
            return string.Format(subQuery, valuePair.Item1, valuePair.Item2);
        }

        private string GetItemValue(Form form, string itemUid)
        {
            return form.DataSources.UserDataSources.Item(itemUid).ValueEx;
        }

        /// <summary>
        /// Builds the two user data source UIDs from a base name and the form's From and To
        /// suffixes. The tuple it returns holds From as Item1 and To as Item2.
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, string itemUidTemplate)
        {
            var   fromValue = form.DataSources.UserDataSources.Item(itemUidTemplate + CloseManufacturingOrdersSelectionCriteriaForm.FromSuffix).ValueEx;
            var toValue = form.DataSources.UserDataSources.Item(itemUidTemplate + CloseManufacturingOrdersSelectionCriteriaForm.ToSuffix).ValueEx;
            return new Tuple<string, string>(fromValue, toValue);
        }

        /// <summary>
        /// Walks the Select and WhsCode columns of whsDataTable row by row. It collects, in grid
        /// order, the codes of the rows whose Select cell is "Y".
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
	        var ret      = new List<string>();
	        var whsTable = form.DataSources.DataTables.Item(@"whsDataTable");
            var selectedColumn = whsTable.Columns.Item("Select").Cells;
            var codeColumn     = whsTable.Columns.Item("WhsCode").Cells;
            int numCells       = selectedColumn.Count;
            for (int i = 0; i < numCells; i++)
            {
                var selectedCellValue = selectedColumn.Item(i).Value;
                if (selectedCellValue.Equals("Y"))
                {
                    var selectedCode = codeColumn.Item(i).Value;
                    ret.Add(selectedCode);
                }
            }
            return ret;
        }

        /// <summary>
        /// Relies on each choose-from-list field having a user data source whose UID is the same as
        /// the item's UID.
        /// </summary>
        private UserDataSource GetUserDataSourceByItemUid(string userDataSourceUid, Form form)
        {
            return form.DataSources.UserDataSources.Item(userDataSourceUid);
        }
    }
}
