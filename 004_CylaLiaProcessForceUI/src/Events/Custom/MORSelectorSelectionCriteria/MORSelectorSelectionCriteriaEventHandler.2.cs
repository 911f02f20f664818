/*
 * Drives a manufacturing-order selection-criteria form: it fills range fields from
 * choose-from-list picks, validates each From/To range, and turns the form's values into a
 * MORSelectorArguments object. The OK button is handled twice. The before-press handler checks
 * every pair in validatePairs and cancels the press with a status-bar error on the first reversed
 * range. The after-press handler builds the arguments, parks them in FormDataHolder under
 * "morSelector", and only then loads the MORSel form. Other buttons open linked documents or
 * master data, child forms for item properties and series, and a warehouse grid that can be sorted
 * or mass-toggled. The handler's fields gridSortType, validationErrorMessage and validatePairs
 * carry state between these events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelectorSelectionCriteria
{
    [EnableEvent("DORBEFEN_MORSSC")]
    public partial class MORSelectorSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts the warehouse grid's sort toggle at ascending and clears the error text. It then
        /// builds validatePairs in the order they are validated, so when several ranges are
        /// reversed the earliest pair's message is the one shown.
        /// </summary>
        public MORSelectorSelectionCriteriaEventHandler()
        {
            gridSortType = BoGridSortType.gst_Ascending;
            validationErrorMessage = string.Empty;
            // Each tuple holds the From data-source UID, the To data-source UID and the translated
            // status-bar text for a reversed range. ValidateData routes on whether Item1 contains
            // "Date", so reqDate, plnSDate and plnEDate go to ValidateDates and the rest go to
            // ValidateValues. The resource entry takes its text from GetTranslatedCFLMessage
            // rather than GetTranslatedMessage.
            validatePairs = new List<Tuple<string, string, string>>{ new Tuple<string, string, string>("morNo_f", "morNo_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ManufacturingOrderNumber")),
                                                                     new Tuple<string, string, string>("reqDate_f", "reqDate_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_RequiredDate")),
                                                                     new Tuple<string, string, string>("plnSDate_f", "plnSDate_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedStartDate")),
                                                                     new Tuple<string, string, string>("plnEDate_f", "plnEDate_t",Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedEndDate")),
                                                                     new Tuple<string, string, string>("distrRl_f", "distrRl_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_DistributionRule")),
                                                                     new Tuple<string, string, string>("project_f", "project_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_Project")),
                                                                     new Tuple<string, string, string>("salesOrd_f", "salesOrd_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_SalesOrder")),
                                                                     new Tuple<string, string, string>("resource_f", "resource_t", Core.Translations.Translation.GetTranslatedCFLMessage("DORBEFEN_MORCSC_Resource")),
                                                                     new Tuple<string, string, string>("customer_f", "customer_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_CustomerCode")),
                                                                     new Tuple<string, string, string>("itemCode_f", "itemCode_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ItemNumber"))};
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list pick into the user data source whose
        /// UID equals the CFL item's UID. ItemUidToDbFieldMapping supplies which column of
        /// SelectedObjects to read for that item, so each CFL item needs an entry there and a
        /// matching data source. If there is no CFL event or nothing was selected, the method
        /// returns without change.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event == null)
                return;

            DataTable data = itemEvent.CFL_Event.SelectedObjects;
            if (data == null)
                return;

            var cflitemUid = itemEvent.CFL_Event.ItemUID;
            // Only row 0 is read, so if several objects are selected the rest are ignored.
            dynamic value = data.GetValue(MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping[cflitemUid], 0);

            UserDataSource uds = GetUserDataSourceByItemUid(itemEvent.CFL_Event.ItemUID, form);
            // ValueEx is set as a string, so a non-string value from the selection, such as a
            // number, is converted with ToString first.
            uds.ValueEx = value is string ? value : value.ToString();
        }

        /// <summary>
        /// Only the "ok" button is checked here. The criteria must pass before the after-press
        /// handler builds the selection arguments and opens the MORSel form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                Form form = itemEvent.CurrentForm;
                if (!ValidateForm(form))
                {
                    // Cancels the press, then shows validationErrorMessage, which the failing
                    // validator set just before returning false.
                    SetBubbleEvent(false);
                    ShowErrorReason();
                }
            }
        }

        /// <summary>
        /// Shows the stored validation message as an error in the status bar for a medium time, and
        /// shows nothing when the message is empty.
        /// </summary>
        private void ShowErrorReason()
        {
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(validationErrorMessage, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Stops at the first pair that fails and returns false. The validators look up the
        /// application's active form themselves rather than using this parameter.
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

        private bool ValidateData(Tuple<string, string, string> validationPair)
        {
            // A substring match on the From UID chooses the check, so any pair whose From UID
            // contains "Date" is compared as dates.
            if (validationPair.Item1.Contains("Date"))
                return ValidateDates(validationPair);
            else
                return ValidateValues(validationPair);
        }

        /// <summary>
        /// Each block runs only for its own From UID. A range with either side empty counts as open
        /// and passes at once. MO numbers and sales orders are compared as integers, so non-numeric
        /// text there throws a FormatException. The other ranges use string.Compare, which follows
        /// culture ordering: for example, project "P10" sorts before "P2", so that range passes.
        /// </summary>
        private bool ValidateValues(Tuple<string, string, string> validationPair)
        {
            // The active form is assumed to be this criteria form when OK is pressed.
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            if (validationPair.Item1.Equals("morNo_f"))
            {
                var moNumFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var moNumTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(moNumFrom) || string.IsNullOrEmpty(moNumTo))
                    return true;

                // Example: From "120" and To "95" give 120 > 95, so the MO-number message is
                // stored and false is returned. Equal numbers pass.
                if (int.Parse(moNumFrom) > int.Parse(moNumTo))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("distrRl_f"))
            {
                var distrRuleFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var distrRuleTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (string.IsNullOrEmpty(distrRuleFrom) || string.IsNullOrEmpty(distrRuleTo))
                    return true;
                // Only a From value that sorts strictly after the To value fails, so equal codes
                // pass.
                if (string.Compare(distrRuleFrom, distrRuleTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("project_f"))
            {
                var projectFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var projectTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(projectFrom) || string.IsNullOrEmpty(projectTo))
                    return true;
                if (string.Compare(projectFrom, projectTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("salesOrd_f"))
            {
                var soFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var soTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(soFrom) || string.IsNullOrEmpty(soTo))
                    return true;

                // Sales order numbers get the same integer comparison as MO numbers.
                // GetSelectionArgs later passes them on as strings.
                if (int.Parse(soFrom) > int.Parse(soTo))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("resource_f"))
            {
                var resourceFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var resourceTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(resourceFrom) || string.IsNullOrEmpty(resourceTo))
                    return true;
                if (string.Compare(resourceFrom, resourceTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("customer_f"))
            {
                var customerFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var customerTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(customerFrom) || string.IsNullOrEmpty(customerTo))
                    return true;
                if (string.Compare(customerFrom, customerTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            if (validationPair.Item1.Equals("itemCode_f"))
            {
                var itemCodeFrom = form.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var itemCodeTo = form.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(itemCodeFrom) || string.IsNullOrEmpty(itemCodeTo))
                    return true;
                if (string.Compare(itemCodeFrom, itemCodeTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            // Reached when the pair has no branch above or when its range is in order.
            return true;
        }

        /// <summary>
        /// Compares two yyyyMMdd date fields. GetDate returns DateTime.MinValue for an empty field,
        /// and that value stands for "no bound". A To day earlier than the From day fails with the
        /// pair's message, while the same day on both sides passes.
        /// </summary>
        private bool ValidateDates(Tuple<string, string, string> validationPair)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var dateFrom = GetDate(validationPair.Item1, form);
            var dateTo = GetDate(validationPair.Item2, form);

            // If either side is empty, the range is open and passes.
            if (dateFrom.CompareTo(DateTime.MinValue) == 0 || dateTo.CompareTo(DateTime.MinValue) == 0)
                return true;
            if (dateTo.CompareTo(dateFrom) < 0)
            {
                validationErrorMessage = validationPair.Item3;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches on the pressed item's UID. Each branch is independent, and the OK branch runs
        /// only if the before-press validation did not cancel the press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID.Equals("itemProps_"))
            {
                // Opens the item-properties selector and binds it to this form's UID.
                // ItemPropertiesDataTransferer.GetSqlQuery(FormUID, …) in the OK branch then reads
                // the selection made there, and LoadData passes this form's type to the child.
                var childForm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var childFormUid = childForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, childFormUid);
                ItemPropertiesFormData.LoadData(childForm, form.TypeEx);
            }

            if (itemEvent.ItemUID.Equals("ok"))
            {
                string itemProps;
                // Gets the SQL condition built from the item properties chosen for this form.
                // GetSelectionArgs qualifies it with the T5 alias before storing it.
                itemProps = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);

                var morSelectorArgs = GetSelectionArgs(form, itemProps);
                // The arguments must be stored before MORSel is loaded so that the resource is in
                // place by the time that form is created.
                Core.UI.Tools.FormDataHolder.SetResource("morSelector", "morSelector", morSelectorArgs);

                var childForm = Core.UI.Forms.FormDispatcher.Dispatch("MORSel").LoadForm();

                // set info about parent form
                var parentUid = childForm.DataSources.UserDataSources.Item("parentUid");
                // The child form can reach this criteria form through the parentUid data source.
                parentUid.ValueEx = FormUID;
            }
            if (itemEvent.ItemUID.Equals("cancel"))
            {
                // Closes the criteria form without building any arguments.
                form.Close();
            }

            // Link button next to the From MO number. It looks up the DocEntry whose DocNum is in
            // morNo_f in @DORBEFEN_OMOR and opens document form DORBEFEN_6 for it. Only the first
            // row of the recordset is read.
            if (itemEvent.ItemUID.Equals("lbMONum_f"))
            {
                CTRecordset rs = null;
                try
                {
                    var docNum = form.DataSources.UserDataSources.Item("morNo_f").ValueEx;
                    var qm = new Core.DI.Database.QueryManager { SimpleTableName = "@DORBEFEN_OMOR" };
                    qm.SetSimpleResultFields("DocEntry");
                    qm.SetSimpleWhereFields("DocNum");

                    // The typed DocNum is passed as a parameter value, with String.Empty as the
                    // first argument.
                    rs = qm.ExecuteSimpleParameters(String.Empty, docNum);
                    var docEntry = rs.Fields.Item("DocEntry").Value;
                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), API.Core.ObjectTypes.Documents);
                }
                finally
                {
                    // Runs even if the query or form opening throws. The null check covers a
                    // failure that happens before the recordset is assigned.
                    rs?.CleanMemory();
                }
            }

            // Same lookup as the From link, but for the To MO number in morNo_t.
            if (itemEvent.ItemUID.Equals("lbMONum_t"))
            {
                CTRecordset rs = null;
                try
                {
                    var docNum = form.DataSources.UserDataSources.Item("morNo_t").ValueEx;
                    var qm = new Core.DI.Database.QueryManager { SimpleTableName = "@DORBEFEN_OMOR" };
                    qm.SetSimpleResultFields("DocEntry");
                    qm.SetSimpleWhereFields("DocNum");

                    rs = qm.ExecuteSimpleParameters(String.Empty, docNum);
                    var docEntry = rs.Fields.Item("DocEntry").Value;
                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), API.Core.ObjectTypes.Documents);
                }
                finally
                {
                    rs?.CleanMemory();
                }
            }

            // Link button next to the From resource. It maps the typed resource code (U_RscCode)
            // to the row's Code in @DORBEFEN_ORSC and opens master-data form DORBEFEN_12 for that
            // Code.
            if (itemEvent.ItemUID.Equals("lbRscCod_f"))
            {
                CTRecordset rs = null;
                try
                {
                    var rscCode = form.DataSources.UserDataSources.Item("resource_f").ValueEx;
                    var qm = new Core.DI.Database.QueryManager { SimpleTableName = "@DORBEFEN_ORSC" };
                    qm.SetSimpleResultFields("Code");
                    qm.SetSimpleWhereFields("U_RscCode");

                    rs = qm.ExecuteSimpleParameters(String.Empty, rscCode);
                    var code = rs.Fields.Item("Code").Value;
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", code.ToString(), true);
                }
                finally
                {
                    rs?.CleanMemory();
                }
            }

            // Same lookup as the From resource link, using resource_t.
            if (itemEvent.ItemUID.Equals("lbRscCod_t"))
            {
                CTRecordset rs = null;
                try
                {
                    var rscCode = form.DataSources.UserDataSources.Item("resource_t").ValueEx;
                    var qm = new Core.DI.Database.QueryManager { SimpleTableName = "@DORBEFEN_ORSC" };
                    qm.SetSimpleResultFields("Code");
                    qm.SetSimpleWhereFields("U_RscCode");

                    rs = qm.ExecuteSimpleParameters(String.Empty, rscCode);
                    var code = rs.Fields.Item("Code").Value;
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", code.ToString(), true);
                }
                finally
                {
                    rs?.CleanMemory();
                }
            }

            if (itemEvent.ItemUID.Equals("series"))
            {
                // Stores this form's UID under "MORSelectorSC"/"parentID" before the series form
                // loads, so that form can find its parent when it is created.
                Core.UI.Tools.FormDataHolder.SetResource("MORSelectorSC", "parentID", form.UniqueID);
                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSchedSeries").LoadForm();
            }
        }

        /// <summary>
        /// Reads a yyyyMMdd user data source and returns DateTime.MinValue for an empty field,
        /// which ValidateDates treats as an open bound.
        /// </summary>
        private DateTime GetDate(string itemUid, Form form)
        {
            var stringFormattedDate = form.DataSources.UserDataSources.Item(itemUid).ValueEx;
            if (string.IsNullOrEmpty(stringFormattedDate))
                return DateTime.MinValue;
            return ConvertToDateTime(stringFormattedDate);
        }

        private static DateTime ConvertToDateTime(string udsValue)
        {
            // The exact yyyyMMdd pattern with the invariant culture means any other layout throws
            // a FormatException.
            return DateTime.ParseExact(udsValue, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Handles double-clicks on the "wrhouses" grid. On the Select column it sets every row's
        /// Select to the opposite of row 0's value. On any other column it flips the shared
        /// gridSortType and sorts by that column.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("wrhouses"))
            {
                var dataColumn = itemEvent.CurrentForm.Items.Item("wrhouses").Specific as Grid;

                if (itemEvent.ColUID.Equals("Select"))
                {
                    var col = itemEvent.CurrentForm.Items.Item("wrhouses");
                    Grid grid = col.Specific;
                    // Example: if row 0 is "Y", every row becomes "N"; if row 0 is anything else,
                    // every row becomes "Y".
                    var select = grid.DataTable.GetValue("Select", 0) == "Y" ? false : true;

                    for (int i = 0; i < grid.Rows.Count; i++)
                    {
                        grid.DataTable.SetValue("Select", i, select ? "Y" : "N");
                    }
                }
                else
                {
                    var column = dataColumn.Columns.Item(itemEvent.ColUID);
                    // The sort direction is shared by all columns and starts ascending, so the
                    // first double-click sorts descending. Double-clicking a different column next
                    // sorts it ascending.
                    gridSortType = (gridSortType == BoGridSortType.gst_Ascending) ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending;
                    column.TitleObject.Sort(gridSortType);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler acts only on events from the DORBEFEN_MORSSC form type.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORSSC");
        }

        /// <summary>
        /// Builds the selector arguments from the form. A range is set only when at least one side
        /// is filled (HasValue), and an empty side gets the open default from the region below.
        /// Ranges with both sides empty leave the MORSelectorArguments properties as constructed.
        /// Single-value filters are set only when non-empty, and lists are joined with '\r' by
        /// AddValue.
        /// </summary>
        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps)
        {
            #region  Selection values convention
            var intDefault = 1;
            var intMax = int.MaxValue;
            var strZero = "0";
            // This string of 50 'z' characters is the upper bound used for text ranges whose To
            // side is empty.
            var strMax = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
            // Both date bounds are rendered as yyyyMMdd strings, the same format the form's date
            // data sources hold, so typed dates and defaults are passed on alike.
            var dateMin = DateTime.FromOADate(0.0).ToString("yyyyMMdd");
            var dateMax = DateTime.FromOADate(109500.0).ToString("yyyyMMdd");
            #endregion

            var selectionArgs = new MORSelectorArguments();
            var moNumbers = GetItemsValue(form, "morNo");
            if (HasValue(moNumbers))
            {
                if (string.IsNullOrEmpty(moNumbers.Item1))
                    selectionArgs.FromDocNum = intDefault;
                else
                    selectionArgs.FromDocNum = int.Parse(moNumbers.Item1);
                if (string.IsNullOrEmpty(moNumbers.Item2))
                    selectionArgs.ToDocNum = intMax;
                else
                    selectionArgs.ToDocNum = int.Parse(moNumbers.Item2);
            }
            var requiredDate = GetItemsValue(form, "reqDate");
            if (HasValue(requiredDate))
            {
                // Dates are passed on as the raw yyyyMMdd strings without being parsed.
                if (string.IsNullOrEmpty(requiredDate.Item1))
                    selectionArgs.FromRequiredDate = dateMin;
                else
                    selectionArgs.FromRequiredDate = requiredDate.Item1;
                if (string.IsNullOrEmpty(requiredDate.Item2))
                    selectionArgs.ToRequiredDate = dateMax;
                else
                    selectionArgs.ToRequiredDate = requiredDate.Item2;
            }
            var planStartDate = GetItemsValue(form, "plnSDate");
            if (HasValue(planStartDate))
            {
                if (string.IsNullOrEmpty(planStartDate.Item1))
                    selectionArgs.FromPlannedStartDate = dateMin;
                else
                    selectionArgs.FromPlannedStartDate = planStartDate.Item1;
                if (string.IsNullOrEmpty(planStartDate.Item2))
                    selectionArgs.ToPlannedStartDate = dateMax;
                else
                    selectionArgs.ToPlannedStartDate = planStartDate.Item2;
            }
            var planEndDate = GetItemsValue(form, "plnEDate");
            if (HasValue(planEndDate))
            {
                if (string.IsNullOrEmpty(planEndDate.Item1))
                    selectionArgs.FromPlannedEndDate = dateMin;
                else
                    selectionArgs.FromPlannedEndDate = planEndDate.Item1;
                if (string.IsNullOrEmpty(planEndDate.Item2))
                    selectionArgs.ToPlannedEndDate = dateMax;
                else
                    selectionArgs.ToPlannedEndDate = planEndDate.Item2;
            }
            var distributionRule = GetItemsValue(form, "distrRl");
            if (HasValue(distributionRule))
            {
                // Example: From "A" and To empty give DistributionRules1From "A" and
                // DistributionRules1To the 'z' string.
                if (string.IsNullOrEmpty(distributionRule.Item1))
                    selectionArgs.DistributionRules1From = strZero;
                else
                    selectionArgs.DistributionRules1From = distributionRule.Item1;
                if (string.IsNullOrEmpty(distributionRule.Item2))
                    selectionArgs.DistributionRules1To = strMax;
                else
                    selectionArgs.DistributionRules1To = distributionRule.Item2;
            }
            var project = GetItemsValue(form, "project");
            if (HasValue(project))
            {
                if (string.IsNullOrEmpty(project.Item1))
                    selectionArgs.ProjectFrom = strZero;
                else
                    selectionArgs.ProjectFrom = project.Item1;
                if (string.IsNullOrEmpty(project.Item2))
                    selectionArgs.ProjectTo = strMax;
                else
                    selectionArgs.ProjectTo = project.Item2;
            }
            var salesOrder = GetItemsValue(form, "salesOrd");
            if (HasValue(salesOrder))
            {
                if (string.IsNullOrEmpty(salesOrder.Item1))
                    selectionArgs.SalesOrderNumberFrom = strZero;
                else
                    selectionArgs.SalesOrderNumberFrom = salesOrder.Item1;
                if (string.IsNullOrEmpty(salesOrder.Item2))
                    selectionArgs.SalesOrderNumberTo = strMax;
                else
                    selectionArgs.SalesOrderNumberTo = salesOrder.Item2;
            }
            var customer = GetItemsValue(form, "customer");
            if (HasValue(customer))
            {
                if (string.IsNullOrEmpty(customer.Item1))
                    selectionArgs.CardCodeFrom = strZero;
                else
                    selectionArgs.CardCodeFrom = customer.Item1;
                if (string.IsNullOrEmpty(customer.Item2))
                    selectionArgs.CardCodeTo = strMax;
                else
                    selectionArgs.CardCodeTo = customer.Item2;
            }
            // Checked boxes add their status codes in a fixed order. For example, scheduled and
            // started checked give "SC\rST".
            var statuses = new StringBuilder();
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
            // If no box is checked, all three statuses are selected, "SC\rRL\rST", so statuses are
            // never left empty.
            if (statuses.Length == 0)
            {
                AddValue(statuses, "SC");
                AddValue(statuses, "RL");
                AddValue(statuses, "ST");
            }
            selectionArgs.Statuses = statuses.ToString();

            var resourceCode = GetItemsValue(form, "resource");
            if (HasValue(resourceCode))
            {
                if (string.IsNullOrEmpty(resourceCode.Item1))
                    selectionArgs.ResourceCodeFrom = strZero;
                else
                    selectionArgs.ResourceCodeFrom = resourceCode.Item1;
                if (string.IsNullOrEmpty(resourceCode.Item2))
                    selectionArgs.ResourceCodeTo = strMax;
                else
                    selectionArgs.ResourceCodeTo = resourceCode.Item2;
            }
            // Resource group is a single value, not a range, and is set only when non-empty.
            var resourceGroup = GetItemValue(form, "rscGrp");
            if (!string.IsNullOrEmpty(resourceGroup))
            {
                selectionArgs.ResourceGroup = resourceGroup;
            }
            var itemCode = GetItemsValue(form, "itemCode");
            if (HasValue(itemCode))
            {
                if (string.IsNullOrEmpty(itemCode.Item1))
                    selectionArgs.ItemCodePart1From = strZero;
                else
                    selectionArgs.ItemCodePart1From = itemCode.Item1;
                if (string.IsNullOrEmpty(itemCode.Item2))
                    selectionArgs.ItemCodePart1To = strMax;
                else
                    selectionArgs.ItemCodePart1To = itemCode.Item2;
            }

            // The selected warehouse codes are joined with '\r' in table row order. Warehouses
            // stays unset when none are selected.
            var warehouseList = GetWarehouseCollection(form);
            if (warehouseList.Count > 0)
            {
                var sb = new StringBuilder();

                warehouseList.ForEach(s => { AddValue(sb, s); });

                selectionArgs.Warehouses = sb.ToString();
            }

            var itemGroup = GetItemValue(form, "itemGrp");
            if (!string.IsNullOrEmpty(itemGroup))
            {
                selectionArgs.ItemGroupCodesPart1 = itemGroup;
            }
            var dataTable = form.DataSources.DataTables.Item("series");
            var rowCount = dataTable.Rows.Count;

            if (rowCount > 0)
            {
                var sb = new StringBuilder();

                for (int i = 0; i < rowCount; i++)
                {
                    // Each series code is cast to int before being formatted, so the "code" column
                    // must hold integers; any other value type throws an InvalidCastException
                    // here.
                    AddValue(sb, ((int)dataTable.GetValue("code", i)).ToString());
                }

                selectionArgs.Series = sb.ToString();
            }
            else
            {
                // With no series rows, Series is set explicitly to an empty string rather than
                // left as constructed.
                selectionArgs.Series = string.Empty;
            }

            if (!string.IsNullOrEmpty(itemProps))
            {
                // Wraps the item-property condition as an extra AND clause and qualifies the
                // column with T5. For example, QryGroup1 = 'Y' becomes AND (T5.QryGroup1 = 'Y').
                var fixedItemProps = $"AND ({itemProps.Replace("QryGroup", "T5.QryGroup")})";

                // On HANA the column names are quoted, so the replacement targets the quoted name
                // and is rebuilt from the original itemProps, replacing the line above. For
                // example, "QryGroup1" becomes T5."QryGroup1".
                if(Core.Connection.ConnectionHolder.DbType== Core.Connection.DatabaseType.dt_HANADB)
                    fixedItemProps = $"AND ({itemProps.Replace("\"QryGroup", "T5.\"QryGroup")})";
                selectionArgs.ItemsProps = fixedItemProps;
            }

            return selectionArgs;
        }

        /// <summary>
        /// Appends a value, putting a carriage return only between values. For example, adding "01"
        /// and then "02" gives "01\r02".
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
        /// Parses each non-empty yyyyMMdd side and re-renders it with DateTime.ToString(), which
        /// uses the current culture's general format. An empty side stays empty, and a malformed
        /// side throws a FormatException.
        /// </summary>
        private Tuple<string, string> ParseToDateTimeFormat(Tuple<string, string> requiredDates)
        {
            DateTime convertedStringToFrom, convertedStringToTo;

            var convertedStrToFrom = string.Empty;
            var convertedStrToTo = string.Empty;
            if (!string.IsNullOrEmpty(requiredDates.Item1))
            {
                convertedStringToFrom = DateTime.ParseExact(requiredDates.Item1, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                convertedStrToFrom = convertedStringToFrom.ToString();
            }
            if (!string.IsNullOrEmpty(requiredDates.Item2))
            {
                convertedStringToTo = DateTime.ParseExact(requiredDates.Item2, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                convertedStrToTo = convertedStringToTo.ToString();
            }
            return new Tuple<string, string>(convertedStrToFrom, convertedStrToTo);
        }

        /// <summary>
        /// Joins the parameters with commas and substitutes the result into placeholder {0}. For
        /// example, ["1","2"] gives "1,2". The list must be non-empty, because StripFromEnd
        /// receives an empty string otherwise.
        /// </summary>
        private string GetSubQueryCollectionParam(string subQuery, List<string> parameters)
        {
            var sb = new StringBuilder();

            foreach (string param in parameters)
            {
                sb.Append(param);
                sb.Append(',');
            }
            string interpolatedString = StripFromEnd(sb.ToString(), 1);
            return string.Format(subQuery, interpolatedString);
        }

        /// <summary>
        /// Reverses the characters, drops the first n, reverses back and concatenates them. For
        /// example, "a,b," with 1 gives "a,b". When n is at least the length, nothing remains, and
        /// Aggregate without a seed throws an InvalidOperationException.
        /// </summary>
        private string StripFromEnd(string value, int numOfCharsToSkip)
        {
            return value.Reverse()
                .Skip(numOfCharsToSkip)
                .Reverse()
                .Select(x => x.ToString())
                .Aggregate((x, y) => x + y);
        }

        /// <summary>
        /// A range counts as given when either side is non-empty, so a one-sided range is filled
        /// with defaults by GetSelectionArgs.
        /// </summary>
        private bool HasValue(Tuple<string, string> valuePair)
        {
            if (!string.IsNullOrEmpty(valuePair.Item1) || !string.IsNullOrEmpty(valuePair.Item2))
                return true;
            return false;
        }

        /// <summary>
        /// Fills placeholder {0} with the single value.
        /// </summary>
        private string GetSubQuerySingleParam(string subQuery, string value)
        {
            return string.Format(subQuery, value);
        }

        /// <summary>
        /// Fills placeholders {0} and {1} with From and To. When one side is empty, the other side
        /// fills both, so ("", "X") becomes the exact range X to X. When both sides are empty, both
        /// placeholders get an empty string.
        /// </summary>
        private string GetSubQuery(string subQuery, Tuple<string, string> valuePair)
        {
            if (string.IsNullOrEmpty(valuePair.Item1))
            {
                return string.Format(subQuery, valuePair.Item2, valuePair.Item2);
            }
            if (string.IsNullOrEmpty(valuePair.Item2))
            {
                return string.Format(subQuery, valuePair.Item1, valuePair.Item1);
            }
            return string.Format(subQuery, valuePair.Item1, valuePair.Item2);
        }

        /// <summary>
        /// The item UID doubles as the user data source UID.
        /// </summary>
        private string GetItemValue(Form form, string itemUid)
        {
            return GetUserDataSourceByItemUid(itemUid, form).ValueEx;
        }

        /// <summary>
        /// Builds the two data-source UIDs by appending the form's FromSuffix and ToSuffix to the
        /// template, so each template must name an existing pair of data sources.
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, string itemUidTemplate)
        {
            var From = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.FromSuffix).ValueEx;
            var To = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.ToSuffix).ValueEx;

            return new Tuple<string, string>(From, To);
        }

        /// <summary>
        /// Collects WhsCode from every row of "whsDataTable" whose Select cell is exactly "Y", in
        /// row order. An empty table gives an empty list.
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
            var warehouseList = new List<string>();

            var dataTable = form.DataSources.DataTables.Item("whsDataTable");
            var whsSelectCells = dataTable.Columns.Item("Select").Cells;
            var whsCodeCells = dataTable.Columns.Item("WhsCode").Cells;
            var cellCount = whsSelectCells.Count;

            for (int index = 0; index < cellCount; ++index)
            {
                var value = whsSelectCells.Item(index).Value;

                if (value.Equals("Y"))
                {
                    var whsCode = whsCodeCells.Item(index).Value;
                    warehouseList.Add(whsCode);
                }
            }

            return warehouseList;
        }

        /// <summary>
        /// Throws the UI API's error if no user data source has this UID, since the value is not
        /// checked for null.
        /// </summary>
        private UserDataSource GetUserDataSourceByItemUid(string userDataSourceUid, Form form)
        {
            return form.DataSources.UserDataSources.Item(userDataSourceUid);
        }
    }
}
