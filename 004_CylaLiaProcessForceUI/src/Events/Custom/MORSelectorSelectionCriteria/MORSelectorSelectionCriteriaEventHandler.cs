/*
 * Drives the manufacturing order selection criteria form in the SAP Business One UI API.
 * Choose-from-list picks fill the from/to fields, and each range is checked before the OK press
 * goes on. After OK, the handler builds MORSelectorArguments from the form's user data sources,
 * stores them in FormDataHolder and opens the "MORSel" form with a back-reference to this form.
 * Link buttons look up database keys and open the matching manufacturing order or resource form.
 * Two fields are shared across events: validationErrorMessage is written by the validators and
 * shown by ShowErrorReason, and gridSortType carries the sort direction from one double-click to
 * the next.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Fillers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Custom.SchedulingSettings;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Managers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelectorSelectionCriteria
{
    [EnableEvent("DORBEFEN_MORSSC")]
    public partial class MORSelectorSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each validation tuple holds the from UID, the to UID and the translated message shown
        /// when that range is reversed. The same UIDs serve as user data source keys.
        /// </summary>
        public MORSelectorSelectionCriteriaEventHandler()
        {
            // Sorting starts ascending, but OnDoubleClickAfter flips the direction before it
            // sorts. The first double-click on a column therefore sorts it descending.
            gridSortType = BoGridSortType.gst_Ascending;
            // Only a failing validator writes this message, and ShowErrorReason shows it only when
            // it is non-empty.
            validationErrorMessage = string.Empty;
            // The order of this list matters because ValidateForm stops at the first failing pair.
            // If both the order number range and the required date range are reversed, only the
            // order number message appears. Pairs whose from UID contains "Date" go to date
            // validation; all others go to ValidateValues.
            validatePairs = new List<Tuple<string, string, string>>
            {
                Tuple.Create("morNo_f", "morNo_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ManufacturingOrderNumber")),
                Tuple.Create("reqDate_f", "reqDate_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_RequiredDate")),
                Tuple.Create("plnSDate_f", "plnSDate_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedStartDate")),
                Tuple.Create("plnEDate_f", "plnEDate_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_PlannedEndDate")),
                Tuple.Create("distrRl_f", "distrRl_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_DistributionRule")),
                Tuple.Create("project_f", "project_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_Project")),
                Tuple.Create("salesOrd_f", "salesOrd_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_SalesOrder")),
                Tuple.Create("resource_f", "resource_t", Core.Translations.Translation.GetTranslatedCFLMessage("DORBEFEN_MORCSC_Resource")),
                Tuple.Create("customer_f", "customer_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_CustomerCode")),
                Tuple.Create("itemCode_f", "itemCode_t", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCSC_ItemNumber"))
            };
        }

        /// <summary>
        /// The CFL item UID selects a column of the chosen rows through ItemUidToDbFieldMapping.
        /// The value is written to the user data source with the same UID as the item, so each
        /// CFL-enabled item needs a user data source of the same name.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;

            // A null CFL event or a null selection leaves the field unchanged.
            if (cfl?.SelectedObjects != null)
            {
                // Only row 0 of the selection is used, so with a multi-row pick the other rows are
                // dropped.
                var value = cfl.SelectedObjects.GetValue(MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping[cfl.ItemUID], 0);
                value.GetType();
                var uds = GetUserDataSourceByItemUid(cfl.ItemUID, form);
                uds.ValueEx = value is string
                    ? value
                    : value.ToString();
            }
        }

        /// <summary>
        /// Validation runs in the Before phase so that a reversed range can stop the OK press
        /// before OnItemPressedAfter builds and dispatches the selection arguments.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                var form = itemEvent.CurrentForm;
                if (!ValidateForm(form))
                {
                    // Turning off bubbling stops the press from going on. The status bar message
                    // is then set from the validator that failed.
                    SetBubbleEvent(false);
                    ShowErrorReason();
                }
            }
        }

        private void ShowErrorReason()
        {
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                ConnectionHolder.Application.StatusBar.SetText(validationErrorMessage, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// The form argument is not passed on. The validators read
        /// ConnectionHolder.Application.Forms.ActiveForm instead.
        /// </summary>
        private bool ValidateForm(Form form)
        {
            // Returns false at the first failing pair, so validationErrorMessage holds that pair's
            // message only.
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
        /// The ordinal, case-sensitive "Date" test on the from UID sends reqDate_f, plnSDate_f and
        /// plnEDate_f to ValidateDates.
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
        /// Order numbers and sales orders are compared as integers, the other ranges as
        /// culture-aware strings; an empty end skips the check. Pairs that match none of the
        /// listed UIDs pass.
        /// </summary>
        private bool ValidateValues(Tuple<string, string, string> validationPair)
        {
            // Each block below tests one from UID. A pair that passes its own block falls through
            // the remaining non-matching blocks to the final true.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            if (validationPair.Item1.Equals("morNo_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                // A range with only one end filled is open-ended, so it can't be reversed and
                // passes.
                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }

                // Numbers are compared as integers so that a from of "120" and a to of "45" fails:
                // 120 > 45, although "120" sorts before "45" as text. int.Parse throws
                // FormatException on non-numeric text and OverflowException beyond the int range.
                if (int.Parse(valueFrom) > int.Parse(valueTo))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("distrRl_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                string.CompareOrdinal(valueFrom, valueTo);

                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }

                // string.Compare uses the current culture. Item-like codes compare by characters,
                // so from "A10" and to "A9" passes because "A10" sorts before "A9".
                if (string.Compare(valueFrom, valueTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("project_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }
                if (string.Compare(valueFrom, valueTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("salesOrd_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }

                // Sales order numbers are compared numerically here, yet GetSelectionArgs passes
                // them on as strings with string defaults.
                if (int.Parse(valueFrom) > int.Parse(valueTo))
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("resource_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;

                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }

                if (string.Compare(valueFrom, valueTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("customer_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }
                if (string.Compare(valueFrom, valueTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }

            if (validationPair.Item1.Equals("itemCode_f"))
            {
                var valueFrom = activeForm.DataSources.UserDataSources.Item(validationPair.Item1).ValueEx;
                var valueTo = activeForm.DataSources.UserDataSources.Item(validationPair.Item2).ValueEx;
                if (string.IsNullOrEmpty(valueFrom) || string.IsNullOrEmpty(valueTo))
                {
                    return true;
                }
                if (string.Compare(valueFrom, valueTo) > 0)
                {
                    validationErrorMessage = validationPair.Item3;
                    return false;
                }
            }
            // Pairs that match none of the blocks above pass.
            return true;
        }

        /// <summary>
        /// Both ends are parsed from the yyyyMMdd text in the user data sources. DateTime.MinValue
        /// stands for an empty field.
        /// </summary>
        private bool ValidateDates(Tuple<string, string, string> validationPair)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            var dateFrom = GetDate(validationPair.Item1, activeForm);
            var dateTo = GetDate(validationPair.Item2, activeForm);

            // If either end is empty the range is open and valid.
            if (dateFrom.CompareTo(DateTime.MinValue) == 0 || dateTo.CompareTo(DateTime.MinValue) == 0)
            {
                return true;
            }

            // Only an end strictly earlier than the start fails. Equal dates pass, so a single-day
            // range works.
            if (dateTo.CompareTo(dateFrom) < 0)
            {
                validationErrorMessage = validationPair.Item3;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The UID checks are independent ifs, and each block handles one button or link of the
        /// criteria form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // The item properties form is bound to this form's UID so that
            // ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true) can return the chosen
            // property filter when OK is pressed.
            if (itemEvent.ItemUID.Equals("itemProps_"))
            {
                var itemPropertiesForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var resultsFormID = itemPropertiesForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, resultsFormID);
                ItemPropertiesFormData.LoadData(itemPropertiesForm, form.TypeEx);
            }
            // This point is reached only if OnItemPressedBefore let the OK press through. The
            // arguments are stored before MORSel loads, and parentUid is written right after
            // loading so the result form can refer back to this form.
            if (itemEvent.ItemUID.Equals("ok"))
            {
                var sqlQueryItemProps = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                var morSelectorArgs = GetSelectionArgs(form, sqlQueryItemProps);
                FormDataHolder.SetResource("morSelector", "morSelector", morSelectorArgs);
                var dbSelectorSCForm = FormDispatcher.Dispatch("MORSel").LoadForm();
                dbSelectorSCForm.DataSources.UserDataSources.Item("parentUid").ValueEx = FormUID;
            }

            if (itemEvent.ItemUID.Equals("cancel"))
            {
                form.Close();
            }

            // The DocNum typed in the from field is turned into the DocEntry of @DORBEFEN_OMOR,
            // which the document form opener takes.
            if (itemEvent.ItemUID.Equals("lbMONum_f"))
            {
                string valueFrom;
                CTRecordset res = null;
                try
                {
                    valueFrom = form.DataSources.UserDataSources.Item("morNo_f").ValueEx;
                    var qf = new QueryManager();
                    qf.SimpleTableName = "@DORBEFEN_OMOR";
                    qf.SetSimpleResultFields(new[] { "DocEntry" });
                    qf.SetSimpleWhereFields(new[] { "DocNum" });
                    res = qf.ExecuteSimpleParameters(string.Empty, valueFrom);
                    var docEntry = res.Fields.Item("DocEntry").Value;
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.ManufacturingOrder);
                }
                finally
                {
                    // The finally block releases the recordset even when the lookup or the form
                    // opening throws.
                    if (res != null) res.CleanMemory();
                }
            }

            // Same lookup as the from link, but driven by the to field morNo_t.
            if (itemEvent.ItemUID.Equals("lbMONum_t"))
            {
                string valueTo;
                CTRecordset res = null;
                try
                {
                    valueTo = form.DataSources.UserDataSources.Item("morNo_t").ValueEx;
                    var qt = new QueryManager();
                    qt.SimpleTableName = "@DORBEFEN_OMOR";
                    qt.SetSimpleResultFields(new[] { "DocEntry" });
                    qt.SetSimpleWhereFields(new[] { "DocNum" });
                    res = qt.ExecuteSimpleParameters("", valueTo);
                    var docEntry = res.Fields.Item("DocEntry").Value;
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.ManufacturingOrder);
                }
                finally
                {
                    if (res != null) res.CleanMemory();
                }
            }

            // A resource is looked up by U_RscCode in @DORBEFEN_ORSC, and its Code key opens the
            // master data form.
            if (itemEvent.ItemUID.Equals("lbRscCod_f"))
            {
                string valueFrom;
                CTRecordset res = null;
                try
                {
                    valueFrom = form.DataSources.UserDataSources.Item("resource_f").ValueEx;
                    var q = new QueryManager();
                    q.SimpleTableName = "@DORBEFEN_ORSC";
                    q.SetSimpleResultFields(new[] { "Code" });
                    q.SetSimpleWhereFields(new[] { "U_RscCode" });
                    res = q.ExecuteSimpleParameters(string.Empty, valueFrom);
                    var code = res.Fields.Item("Code").Value;
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", code.ToString(), true);
                }
                finally
                {
                    if (res != null) res.CleanMemory();
                }
            }

            // Same lookup as the from link, using resource_t.
            if (itemEvent.ItemUID.Equals("lbRscCod_t"))
            {
                string valueTo;
                CTRecordset res = null;
                try
                {
                    valueTo = form.DataSources.UserDataSources.Item("resource_t").ValueEx;
                    var q = new QueryManager();
                    q.SimpleTableName = "@DORBEFEN_ORSC";
                    q.SetSimpleResultFields(new[] { "Code" });
                    q.SetSimpleWhereFields(new[] { "U_RscCode" });
                    res = q.ExecuteSimpleParameters(string.Empty, valueTo);
                    var code = res.Fields.Item("Code").Value;
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", code.ToString(), true);
                }
                finally
                {
                    if (res != null) res.CleanMemory();
                }
            }

            if (itemEvent.ItemUID.Equals("series"))
            {
                // The parent form UID is stored before the series form is loaded, so it is already
                // in FormDataHolder while that form loads.
                FormDataHolder.SetResource("MORSelectorSC", "parentID", form.UniqueID);
                FormDispatcher.Dispatch("DORBEFEN_MORSchedSeries").LoadForm();
            }
        }

        /// <summary>
        /// Date user data sources hold yyyyMMdd text. Empty text maps to DateTime.MinValue, which
        /// ValidateDates treats as an open end.
        /// </summary>
        private DateTime GetDate(string itemUid, Form form)
        {
            var dateDbValue = form.DataSources.UserDataSources.Item(itemUid).ValueEx;
            if (string.IsNullOrEmpty(dateDbValue))
            {
                return DateTime.MinValue;
            }

            return ConvertToDateTime(dateDbValue);
        }

        private static DateTime ConvertToDateTime(string udsValue)
        {
            // ParseExact with the invariant culture accepts only the exact yyyyMMdd pattern and
            // throws FormatException otherwise.
            return DateTime.ParseExact(udsValue, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A double-click on the Select column toggles every row. A double-click on any other
        /// column re-sorts the grid with the opposite of the last direction used.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("wrhouses"))
            {
                var grid = itemEvent.CurrentForm.Items.Item("wrhouses").Specific as Grid;
                if (itemEvent.ColUID.Equals("Select"))
                {
                    var item = itemEvent.CurrentForm.Items.Item("wrhouses");
                    Grid specific = item.Specific;
                    // Row 0 decides the new state for all rows. If row 0 is "Y", every row becomes
                    // "N"; for any other value every row becomes "Y".
                    bool value = specific.DataTable.GetValue("Select", 0) == "Y" ? false : true;
                    for (int i = 0; i < specific.Rows.Count; i++)
                    {
                        specific.DataTable.SetValue("Select", i, value ? "Y" : "N");
                    }

                    return;
                }

                var column = grid.Columns.Item(itemEvent.ColUID);
                // One field is shared by all columns, so double-clicking column A and then column
                // B sorts A descending and then B ascending.
                gridSortType = gridSortType == BoGridSortType.gst_Ascending
                    ? BoGridSortType.gst_Descending
                    : BoGridSortType.gst_Ascending;
                column.TitleObject.Sort(gridSortType);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_MORSSC are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORSSC");
        }

        /// <summary>
        /// A range with both ends empty leaves its properties at whatever MORSelectorArguments
        /// holds by default. A range with one end filled gets the wide default for the missing end.
        /// Dates are passed on as yyyyMMdd text, not as DateTime.
        /// </summary>
        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps)
        {
            // Open-end defaults: document numbers run from 1 to Int32.MaxValue, and string codes
            // from "0" to fifty 'z' characters. Dates run from the OLE Automation epoch
            // (FromOADate(0)) to 109500 days after it, both written as yyyyMMdd.
            var defRBegin = 1;
            var defREnd = Int32.MaxValue;
            var defRBeginStr = "0";
            const string defREndStr = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
            var defTDatesBegin = DateTime.FromOADate(0).ToString("yyyyMMdd");
            var defTDatesEnd = DateTime.FromOADate(109500).ToString("yyyyMMdd");

            var morSelectorArgs = new MORSelectorArguments();
            var rangedMatchCriteria = GetItemsValue(form, "morNo");
            if (HasValue(rangedMatchCriteria))
            {
                if (string.IsNullOrEmpty(rangedMatchCriteria.Item1))
                {
                    morSelectorArgs.FromDocNum = defRBegin;
                }
                else
                {
                    // With both ends filled, ValidateValues has already parsed this text. With
                    // only the from end filled nothing has checked it, so non-numeric text throws
                    // here.
                    morSelectorArgs.FromDocNum = int.Parse(rangedMatchCriteria.Item1);
                }

                if (string.IsNullOrEmpty(rangedMatchCriteria.Item2))
                {
                    morSelectorArgs.ToDocNum = defREnd;
                }
                else
                {
                    morSelectorArgs.ToDocNum = int.Parse(rangedMatchCriteria.Item2);
                }
            }

            // The stored yyyyMMdd strings are copied unchanged, and the default ends use the same
            // format.
            var tDateCriteriaRequiredDate = GetItemsValue(form, "reqDate");
            if (HasValue(tDateCriteriaRequiredDate))
            {
                if (string.IsNullOrEmpty(tDateCriteriaRequiredDate.Item1))
                {
                    morSelectorArgs.FromRequiredDate = defTDatesBegin;
                }
                else
                {
                    morSelectorArgs.FromRequiredDate = tDateCriteriaRequiredDate.Item1;
                }

                if (string.IsNullOrEmpty(tDateCriteriaRequiredDate.Item2))
                {
                    morSelectorArgs.ToRequiredDate = defTDatesEnd;
                }
                else
                {
                    morSelectorArgs.ToRequiredDate = tDateCriteriaRequiredDate.Item2;
                }
            }

            var tDateCriteriaPlannedStartDate = GetItemsValue(form, "plnSDate");
            if (HasValue(tDateCriteriaPlannedStartDate))
            {
                if (string.IsNullOrEmpty(tDateCriteriaPlannedStartDate.Item1))
                {
                    morSelectorArgs.FromPlannedStartDate = defTDatesBegin;
                }
                else
                {
                    morSelectorArgs.FromPlannedStartDate = tDateCriteriaPlannedStartDate.Item1;
                }

                if (string.IsNullOrEmpty(tDateCriteriaPlannedStartDate.Item2))
                {
                    morSelectorArgs.ToPlannedStartDate = defTDatesEnd;
                }
                else
                {
                    morSelectorArgs.ToPlannedStartDate = tDateCriteriaPlannedStartDate.Item2;
                }
            }

            var tDateCriteriaPlannedEndDate = GetItemsValue(form, "plnEDate");
            if (HasValue(tDateCriteriaPlannedEndDate))
            {
                if (string.IsNullOrEmpty(tDateCriteriaPlannedEndDate.Item1))
                {
                    morSelectorArgs.FromPlannedEndDate = defTDatesBegin;
                }
                else
                {
                    morSelectorArgs.FromPlannedEndDate = tDateCriteriaPlannedEndDate.Item1;
                }

                if (string.IsNullOrEmpty(tDateCriteriaPlannedEndDate.Item2))
                {
                    morSelectorArgs.ToPlannedEndDate = defTDatesEnd;
                }
                else
                {
                    morSelectorArgs.ToPlannedEndDate = tDateCriteriaPlannedEndDate.Item2;
                }
            }

            var stringMatchCriteriaDistributionRules = GetItemsValue(form, "distrRl");
            if (HasValue(stringMatchCriteriaDistributionRules))
            {
                if (string.IsNullOrEmpty(stringMatchCriteriaDistributionRules.Item1))
                {
                    morSelectorArgs.DistributionRules1From = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.DistributionRules1From = stringMatchCriteriaDistributionRules.Item1;
                }

                if (string.IsNullOrEmpty(stringMatchCriteriaDistributionRules.Item2))
                {
                    morSelectorArgs.DistributionRules1To = defREndStr;
                }
                else
                {
                    morSelectorArgs.DistributionRules1To = stringMatchCriteriaDistributionRules.Item2;
                }
            }

            var stringMatchCriteriaProject = GetItemsValue(form, "project");
            if (HasValue(stringMatchCriteriaProject))
            {
                if (string.IsNullOrEmpty(stringMatchCriteriaProject.Item1))
                {
                    morSelectorArgs.ProjectFrom = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.ProjectFrom = stringMatchCriteriaProject.Item1;
                }

                if (string.IsNullOrEmpty(stringMatchCriteriaProject.Item2))
                {
                    morSelectorArgs.ProjectTo = defREndStr;
                }
                else
                {
                    morSelectorArgs.ProjectTo = stringMatchCriteriaProject.Item2;
                }
            }

            // Unlike the order number range, sales order ends stay strings, and the string
            // defaults "0" and the 'z' run are used for missing ends.
            var rangedMatchCriteriaSalesOrder = GetItemsValue(form, "salesOrd");
            if (HasValue(rangedMatchCriteriaSalesOrder))
            {
                if (string.IsNullOrEmpty(rangedMatchCriteriaSalesOrder.Item1))
                {
                    morSelectorArgs.SalesOrderNumberFrom = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.SalesOrderNumberFrom = rangedMatchCriteriaSalesOrder.Item1;
                }

                if (string.IsNullOrEmpty(rangedMatchCriteriaSalesOrder.Item2))
                {
                    morSelectorArgs.SalesOrderNumberTo = defREndStr;
                }
                else
                {
                    morSelectorArgs.SalesOrderNumberTo = rangedMatchCriteriaSalesOrder.Item2;
                }
            }

            var rangedMatchCriteriaCustomerCode = GetItemsValue(form, "customer");
            if (HasValue(rangedMatchCriteriaCustomerCode))
            {
                if (string.IsNullOrEmpty(rangedMatchCriteriaCustomerCode.Item1))
                {
                    morSelectorArgs.CardCodeFrom = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.CardCodeFrom = rangedMatchCriteriaCustomerCode.Item1;
                }

                if (string.IsNullOrEmpty(rangedMatchCriteriaCustomerCode.Item2))
                {
                    morSelectorArgs.CardCodeTo = defREndStr;
                }
                else
                {
                    morSelectorArgs.CardCodeTo = rangedMatchCriteriaCustomerCode.Item2;
                }
            }

            // Status codes are joined with '\r' by AddValue. Checking only released gives "RL",
            // and leaving all three unchecked gives "SC\rRL\rST".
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

            // No status checked means no status filter, expressed as all three statuses.
            if (statuses.Length == 0)
            {
                AddValue(statuses, "SC");
                AddValue(statuses, "RL");
                AddValue(statuses, "ST");
            }

            morSelectorArgs.Statuses = statuses.ToString();

            var rangedMatchCriteriaResource = GetItemsValue(form, "resource");
            if (HasValue(rangedMatchCriteriaResource))
            {
                if (string.IsNullOrEmpty(rangedMatchCriteriaResource.Item1))
                {
                    morSelectorArgs.ResourceCodeFrom = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.ResourceCodeFrom = rangedMatchCriteriaResource.Item1;
                }

                if (string.IsNullOrEmpty(rangedMatchCriteriaResource.Item2))
                {
                    morSelectorArgs.ResourceCodeTo = defREndStr;
                }
                else
                {
                    morSelectorArgs.ResourceCodeTo = rangedMatchCriteriaResource.Item2;
                }
            }

            // A single resource group code. Leaving it empty leaves the property unset.
            var rscGrpSelected = GetItemValue(form, "rscGrp");
            if (!string.IsNullOrEmpty(rscGrpSelected))
            {
                morSelectorArgs.ResourceGroup = rscGrpSelected;
            }

            var stringMatchCriteriaItemCode = GetItemsValue(form, "itemCode");
            if (HasValue(stringMatchCriteriaItemCode))
            {
                if (string.IsNullOrEmpty(stringMatchCriteriaItemCode.Item1))
                {
                    morSelectorArgs.ItemCodePart1From = defRBeginStr;
                }
                else
                {
                    morSelectorArgs.ItemCodePart1From = stringMatchCriteriaItemCode.Item1;
                }

                if (string.IsNullOrEmpty(stringMatchCriteriaItemCode.Item2))
                {
                    morSelectorArgs.ItemCodePart1To = defREndStr;
                }
                else
                {
                    morSelectorArgs.ItemCodePart1To = stringMatchCriteriaItemCode.Item2;
                }
            }

            // The codes of the ticked warehouse rows are joined with '\r'. With no row ticked,
            // Warehouses is left unset.
            var whsCollection = GetWarehouseCollection(form);
            if (whsCollection.Count > 0)
            {
                var whs = new StringBuilder();
                whsCollection.ForEach(s => AddValue(whs, s));
                morSelectorArgs.Warehouses = whs.ToString();
            }

            var itemGrpSelected = GetItemValue(form, "itemGrp");
            if (!string.IsNullOrEmpty(itemGrpSelected))
            {
                morSelectorArgs.ItemGroupCodesPart1 = itemGrpSelected;
            }

            // Each row's "code" value is cast to int and joined with '\r'. An empty table sets
            // Series to an explicit empty string, while the other empty filters are left unset.
            var seriesCollection = form.DataSources.DataTables.Item("series");
            var rowsCount = seriesCollection.Rows.Count;
            if (rowsCount > 0)
            {
                var series = new StringBuilder();
                for (int i = 0; i < rowsCount; i++)
                {
                    AddValue(series, ((int)seriesCollection.GetValue("code", i)).ToString());
                }

                morSelectorArgs.Series = series.ToString();
            }
            else
            {
                morSelectorArgs.Series = string.Empty;
            }

            // The property filter's QryGroup columns get the T5 alias and the whole filter is
            // wrapped as "AND (...)". Example: QryGroup3 = 'Y' becomes AND (T5.QryGroup3 = 'Y').
            if (!string.IsNullOrEmpty(itemProps))
            {
                var itemPropsParam = $"AND ({itemProps.Replace("QryGroup", "T5.QryGroup")})";
                if (ConnectionHolder.DbType == DatabaseType.HANA)
                {
                    // On HANA the identifiers are quoted, and the plain replace would give
                    // "T5.QryGroup3" inside the quotes. The replace therefore targets the quote
                    // too, and "QryGroup3" becomes T5."QryGroup3". The result is built again from
                    // itemProps, so it overwrites the first value.
                    itemPropsParam = $"AND ({itemProps.Replace("\"QryGroup", "T5.\"QryGroup")})"; ;
                }
                morSelectorArgs.ItemsProps = itemPropsParam;
            }

            return morSelectorArgs;
        }

        /// <summary>
        /// The separator goes only between values, never leading or trailing: adding "A" then "B"
        /// gives "A\rB".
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
        /// yyyyMMdd strings are turned into DateTime.ToString() text in the current culture. An
        /// empty input stays an empty string.
        /// </summary>
        private Tuple<string, string> ParseToDateTimeFormat(Tuple<string, string> requiredDates)
        {
            var formattedDateFrom = string.Empty;
            var formattedDateTo = string.Empty;

            if (!string.IsNullOrEmpty(requiredDates.Item1))
            {
                var dateFrom = DateTime.ParseExact(requiredDates.Item1, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                formattedDateFrom = dateFrom.ToString();
            }

            if (!string.IsNullOrEmpty(requiredDates.Item2))
            {
                var dateTo = DateTime.ParseExact(requiredDates.Item2, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture); ;
                formattedDateTo = dateTo.ToString();
            }

            return new Tuple<string, string>(formattedDateFrom, formattedDateTo);
        }

        /// <summary>
        /// Creates query with a comma-separated collection parameter
        /// </summary>
        /// <param name="subQuery">Raw query containing {0} replacement token</param>
        /// <param name="parameters">Parameters string collection</param>
        private string GetSubQueryCollectionParam(string subQuery, List<string> parameters)
        {
            // Example: ["1","2"] builds "1,2," and stripping one character gives "1,2" for the {0}
            // token. An empty list gives "", and StripFromEnd then throws
            // InvalidOperationException from Aggregate on an empty sequence.
            var stringBuilder = new StringBuilder();

            foreach (var parameter in parameters)
            {
                stringBuilder.Append(parameter);
                stringBuilder.Append(',');
            }

            var parameterCollection = StripFromEnd(stringBuilder.ToString(), 1);
            return string.Format(subQuery, parameterCollection);
        }

        private string StripFromEnd(string value, int numOfCharsToSkip)
        {
            // The string is reversed character by character, the first n characters are skipped,
            // the result is reversed back and the characters are concatenated. "a,b," with n = 1
            // gives "a,b". If nothing remains, Aggregate throws.
            return value.Reverse().Skip(numOfCharsToSkip).Reverse().Select(x => x.ToString()).Aggregate((x, y) => x + y);
        }

        /// <summary>
        /// A range counts as set if at least one end is non-empty. GetSelectionArgs skips a range
        /// only when both ends are empty.
        /// </summary>
        private bool HasValue(Tuple<string, string> valuePair)
        {
            if (!string.IsNullOrEmpty(valuePair.Item1) || !string.IsNullOrEmpty(valuePair.Item2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the single {0} placeholder of subQuery with value.
        /// </summary>
        private string GetSubQuerySingleParam(string subQuery, string value)
        {
            return string.Format(subQuery, value);
        }

        /// <summary>
        /// A half-filled range becomes a single-value range. ("", "B") fills {0} and {1} with "B",
        /// and ("A", "") fills both with "A". With both ends empty, both placeholders get the empty
        /// Item2.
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

        private string GetItemValue(Form form, string itemUid)
        {
            return form.DataSources.UserDataSources.Item(itemUid).ValueEx;
        }

        /// <summary>
        /// The from and to UIDs are the template plus the form's FromSuffix and ToSuffix, read from
        /// the user data sources of the same names.
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, string itemUidTemplate)
        {
            var fromItemUid = $"{itemUidTemplate}{MORSelectorSelectionCriteriaForm.FromSuffix}";
            var toItemUid = $"{itemUidTemplate}{MORSelectorSelectionCriteriaForm.ToSuffix}";
            var dataFrom = form.DataSources.UserDataSources.Item(fromItemUid).ValueEx;
            var dataTo = form.DataSources.UserDataSources.Item(toItemUid).ValueEx;
            return new Tuple<string, string>(dataFrom, dataTo);
        }

        /// <summary>
        /// A warehouse is collected when the Select cell of whsDataTable is exactly "Y". Its
        /// WhsCode is added in row order.
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
            var warehouseList = new List<string>();
            var dataTable = form.DataSources.DataTables.Item("whsDataTable");
            var selectColumnValues = dataTable.Columns.Item("Select").Cells;
            var codeColumnValues = dataTable.Columns.Item("WhsCode").Cells;

            var amountOfRows = selectColumnValues.Count;
            for (int i = 0; i < amountOfRows; i++)
            {
                // The cell values are read as dynamic, so Equals and the Add of the code resolve
                // at run time on whatever type the cell holds.
                dynamic selected = selectColumnValues.Item(i).Value;
                if (selected.Equals("Y"))
                {
                    dynamic code = codeColumnValues.Item(i).Value;
                    warehouseList.Add(code);
                }
            }

            return warehouseList;
        }

        /// <summary>
        /// The item UID is used directly as the user data source UID, which is why CFL items and
        /// their data sources share names.
        /// </summary>
        private UserDataSource GetUserDataSourceByItemUid(string userDataSourceUid, Form form)
        {
            return form.DataSources.UserDataSources.Item(userDataSourceUid);
        }
    }
}
