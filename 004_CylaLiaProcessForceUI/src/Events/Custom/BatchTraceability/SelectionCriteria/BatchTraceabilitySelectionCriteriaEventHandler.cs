/*
 * Drives the batch traceability selection-criteria form (form type DORBEFEN_BTCr) through its item
 * events. The user picks an item code from a choose-from-list, then picks a batch from a custom
 * data selector that lists that item's batches from OBTN, then presses button "1" to open the PERT
 * chart form. Choosing a new item code clears the earlier batch and system number. The batch pick
 * is set up through static DataSelectorForm properties, and OnDataSelectionAfter writes the chosen
 * row back and releases that selector state. Each handler catches its own exceptions and reports
 * them through ExceptionHandler.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Pert;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.SelectionCriteria
{
    [EnableEvent("DORBEFEN_BTCr")]
    internal class BatchTraceabilitySelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Takes over only the CFL_Batch choose-from-list, replacing it with the custom data
        /// selector; every other list on the form bubbles as usual.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent t = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;

                if (t.ChooseFromListUID == "CFL_Batch")
                {
                    var itemCode = form.DataSources.UserDataSources.Item("ItemCode").ValueEx;

                    // Without an item code there is nothing to filter batches by, so only a
                    // status-bar message is shown, and the standard list is still suppressed
                    // below.
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_ItemCodeNotDefined");
                    }
                    else
                    {
                        // The data selector reports back through OnDataSelectionAfter, which acts
                        // only while a selector form UID is held and only for forms of type
                        // DORBEFEN_BTCr.
                        DataSelectorForm.FormUid = FormUID;

                        // The query text depends on the database type: the default DatabaseType
                        // gets bare column names, and any other type gets double-quoted
                        // identifiers with a lowercase n prefix. Quotes in the item code are
                        // doubled so the value stays inside the literal, e.g. A'1 becomes N'A''1'.
                        if (ConnectionHolder.DbType == default(DatabaseType))
                        {
                            DataSelectorForm.DataTable =
                                "SELECT ItemCode, SysNumber, DistNumber, CreateDate FROM OBTN WHERE ItemCode = N'" +
                                itemCode.Replace("'", "''") +
                                "'";
                        }
                        else
                        {
                            DataSelectorForm.DataTable =
                                "SELECT \"ItemCode\", \"SysNumber\", \"DistNumber\", \"CreateDate\" FROM OBTN WHERE \"ItemCode\" = n'" +
                                itemCode.Replace("'", "''") +
                                "'";
                        }

                        DataSelectorForm.Title =
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchTitle");

                        // Captions follow the same order as the four columns in the query.
                        DataSelectorForm.GridCaptions = new[]
                        {
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchItemCode"),
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchSystemNumber"),
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchDistNumber"),
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchCreateDate")
                        };

                        // The selector form is loaded only after its query, title and captions
                        // have been set.
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                    }

                    // Cancelling here keeps the standard CFL_Batch list from opening, whether or
                    // not an item code was present.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showException: true, exception: ex);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent t = itemEvent.CFL_Event;
                // An empty or cancelled selection leaves the form and its mode untouched.
                if (t.SelectedObjects == null || t.SelectedObjects.Rows.Count <= 0)
                {
                    return;
                }

                Form form = itemEvent.CurrentForm;

                if (t.ChooseFromListUID == "CFL_ItemCode")
                {
                    // Only the ItemCode of the first selected row is used.
                    var userDataSource = form.DataSources.UserDataSources.Item("ItemCode");
                    userDataSource.ValueEx = t.SelectedObjects.GetValue("ItemCode", 0);

                    // Batch and SysNumber are cleared so that a batch picked for the previous item
                    // is not kept with the new one.
                    form.DataSources.UserDataSources.Item("Batch").ValueEx = "";
                    form.DataSources.UserDataSources.Item("SysNumber").ValueEx = "";
                }

                // OK mode is set after any non-empty selection, not only after CFL_ItemCode.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showException: true, exception: ex);
            }
        }

        /// <summary>
        /// Each entry in data is one selected row, held as a column-name-to-value dictionary. Only
        /// the entry with the lowest key is used, because a SortedList keeps its Keys in ascending
        /// order.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (form.TypeEx == "DORBEFEN_BTCr")
                    {
                        try
                        {
                            form.Freeze(true);
                            // With no rows, or an empty first row, the fields stay as they were,
                            // but the mode is still set and the selector state is still released.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // DistNumber is cast directly and throws InvalidCastException if
                                // it is not a string, which the inner catch reports. SysNumber
                                // goes through ToString, so any value type is accepted.
                                form.DataSources.UserDataSources.Item("Batch").ValueEx = (string)data[data.Keys[0]]["DistNumber"];
                                form.DataSources.UserDataSources.Item("SysNumber").ValueEx = data[data.Keys[0]]["SysNumber"].ToString();
                            }

                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showException: true, exception: ex);
                        }
                        finally
                        {
                            // Runs even after a failure, so the form is never left frozen and the
                            // selector state is released before the next pick.
                            form.Freeze(false);
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showException: true, exception: ex);
            }
        }

        /// <summary>
        /// Button "1" validates the criteria and opens the PERT chart, and button "2" just closes
        /// this form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    var itemCode = userDataSources.Item("ItemCode").ValueEx;
                    var distNumber = userDataSources.Item("Batch").ValueEx;
                    var sysNumber = userDataSources.Item("SysNumber").ValueEx;

                    // All three values are required; if any one is empty, the press is cancelled
                    // and the form stays open.
                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(distNumber) ||
                        string.IsNullOrEmpty(sysNumber))
                    {
                        StatusBarTools.DisplayMessage(
                            "DORBEFEN_BatchTraceabilitySelectionCriteria_ItemCodeAndBatchMustBeDefined");
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        // The retriever is built from the item code and system number; the
                        // distribution number is not passed to it.
                        var retriever = new BatchTraceabilityDataRetriever("", itemCode, sysNumber);
                        retriever.Retrieve();

                        // With no trace data, a short warning is shown and the press is cancelled,
                        // so the user can choose a different batch without losing the form.
                        if (retriever.GetData().Length == 0)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage(
                                    "DORBEFEN_BatchTraceabilityPert_NoDataIsAvailableToDisplay"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                            return;
                        }

                        // The PERT form receives the same three criteria and is then initialised
                        // with the retriever that has already run Retrieve.
                        var pertForm = FormDispatcher.Dispatch("DORBEFEN_BTPt").LoadForm(null);

                        var pertFormDataSources = pertForm.DataSources.UserDataSources;
                        pertFormDataSources.Item("ItemCode").ValueEx = itemCode;
                        pertFormDataSources.Item("Batch").ValueEx = distNumber;
                        pertFormDataSources.Item("SysNumber").ValueEx = sysNumber;

                        BatchTraceabilityPertForm.InitializePertChart(pertForm, retriever);

                        // This form closes only after the PERT form has been loaded and
                        // initialised.
                        itemEvent.CurrentForm.Close();
                    }
                }
                else if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showException: true, exception: ex);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_BTCr, the same type named in the EnableEvent
            // attribute, reach this handler.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_BTCr");
        }
    }
}
