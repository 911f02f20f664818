/*
 * Handles events for the batch traceability selection-criteria form, where the user picks an item
 * code and a batch before opening a traceability chart. The CFL_ItemCode list fills ItemCode and
 * clears Batch and SysNumber. The CFL_Batch list is replaced by a data selector that queries OBTN,
 * and a selection from it fills those user data sources. Pressing item "1" checks that all three
 * values are set, loads traceability data, opens the DORBEFEN_BTPt form with the same values and
 * closes this form. The static DataSelectorForm and DataSelectorHolder are set up before the
 * selector opens and disposed once a selection is handled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Pert;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.SelectionCriteria
{
    [EnableEvent("DORBEFEN_BTCr")]
    class BatchTraceabilitySelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Intercepts the batch list before it opens. When a batch is already chosen, the event
        /// goes on as usual. Otherwise a custom data selector opens instead of the standard list.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            Form form = itemEvent.CurrentForm;
            try
            {
                if (cfl.ChooseFromListUID == "CFL_Batch")
                {
                    DataSource dataSource = form.DataSources;
                    Items items = form.Items;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource batch = userDataSources.Item("Batch");
                    UserDataSource sys = userDataSources.Item("SysNumber");
                    UserDataSource itemCode = userDataSources.Item("ItemCode");
                    Item batchTbx = items.Item("BatchTbx");
                    EditText batchTbxSpecific = batchTbx.Specific as EditText;

                    var itemCodeValue = itemCode.ValueEx;
                    var batchValue = batchTbxSpecific.Value;

                    try
                    {
                        // Batch and SysNumber are both set only after a selection. In that case
                        // the standard list proceeds. If either is empty, the custom selector
                        // replaces it.
                        if (!string.IsNullOrEmpty(batch.ValueEx) && !string.IsNullOrEmpty(sys.ValueEx))
                            SetBubbleEvent(true);
                        else
                        {
                            // The selector keeps the calling form's UID so the selection can be
                            // written back to this form.
                            DataSelectorForm.FormUid = FormUID;

                            if (!string.IsNullOrEmpty(itemCodeValue))
                            {
                                // Single quotes are doubled before being placed in the SQL
                                // literal, so an item code A'1 becomes A''1. The typed text is
                                // matched anywhere in DistNumber: "B12" matches "XB123". Empty or
                                // null text matches every batch of the item.
                                DataSelectorForm.DataTable = string.Format(@"SELECT ""ItemCode"", ""SysNumber"", ""DistNumber"", ""CreateDate"" FROM ""OBTN"" WHERE ""ItemCode"" = N'{0}' and ""DistNumber"" like N'%{1}%' ", itemCodeValue.Replace("'", "''"), (batchValue ?? string.Empty).Replace("'", "''"));
                            }
                            else
                            {
                                // Without an item code, batches of all items are searched by the
                                // typed text.
                                DataSelectorForm.DataTable = string.Format(@"SELECT ""ItemCode"", ""SysNumber"", ""DistNumber"", ""CreateDate"" FROM ""OBTN"" WHERE ""DistNumber"" like N'%{0}%' ", (batchValue ?? string.Empty).Replace("'", "''"));
                            }


                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchTitle");
                            // The captions follow the same order as the four columns selected by
                            // the query above.
                            DataSelectorForm.GridCaptions = new string[]{
                    Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchItemCode"),
                    Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchSystemNumber"),
                    Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchDistNumber"),
                    Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchCreateDate")
                    };

                            // The CFL UID is passed as the selector type, which
                            // OnDataSelectionAfter checks against "CFL_Batch". Cancelling the
                            // bubble stops the standard list from opening on top of the selector.
                            DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // Runs in finally so the COM wrappers obtained above are released even if
                        // building or opening the selector throws.
                        Memory.ReleaseComObject(batchTbxSpecific, batchTbx, itemCode, userDataSources, items, dataSource);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Copies a chosen item code into the form after a choose-from-list closes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            try
            {
                // A cancelled list returns no rows, and then the form is left untouched.
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    var form = itemEvent.CurrentForm;
                    if (cfl.ChooseFromListUID == "CFL_ItemCode")
                    {
                        var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemCode");
                        // Only the first selected row is used.
                        itemCode.ValueEx = cfl.SelectedObjects.GetValue("ItemCode", 0);
                        // Clears the batch and system number so a batch of a previously chosen
                        // item is not kept. The empty values also make the next CFL_Batch open the
                        // selector filtered by the new item code.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("Batch").ValueEx = "";
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("SysNumber").ValueEx = "";

                    }

                    // OK mode is set after any list with a selection, not only after CFL_ItemCode.
                    form.Mode = BoFormMode.fm_OK_MODE;

                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Receives the batch picked in the data selector. With MultipleSelection off, exactly one
        /// row is expected, and any other count is ignored.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Type == "CFL_Batch" && evargs.Values.Count == 1)
            {
                // The event carries only the form UID, so the form is fetched from the
                // application.
                var form = ConnectionHolder.Application.Forms.Item(FormUID);
                var dataSource = form.DataSources;
                var userDataSources = dataSource.UserDataSources;
                UserDataSource batch = userDataSources.Item("Batch");
                UserDataSource sys = userDataSources.Item("SysNumber");
                UserDataSource itemCode = userDataSources.Item("ItemCode");
                if (form.TypeEx == "DORBEFEN_BTCr")
                {
                    try
                    {
                        // Freezing prevents redraws between the three assignments. The finally
                        // block unfreezes the form even when an assignment throws.
                        form.Freeze(true);
                        // The dictionary keys are the column names selected by the OBTN query in
                        // OnChooseFromListBefore.
                        itemCode.ValueEx = evargs.Values.First().Value["ItemCode"].ToString();
                        batch.ValueEx = evargs.Values.First().Value["DistNumber"].ToString();
                        sys.ValueEx = evargs.Values.First().Value["SysNumber"].ToString();
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

                    }
                    finally
                    {
                        form.Freeze(false);
                        // Disposing the static selector state here lets the next CFL_Batch start a
                        // fresh selector.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        Memory.ReleaseComObject(sys, batch, userDataSources, dataSource);
                    }
                }

            }
        }

        /// <summary>
        /// Item "1" opens the traceability chart and item "2" closes the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    var itemCode = userDataSources.Item("ItemCode").ValueEx;
                    var batch = userDataSources.Item("Batch").ValueEx;
                    var sys = userDataSources.Item("SysNumber").ValueEx;

                    // All three values are required. The batch list's result sets each of them,
                    // and choosing a new item code clears the batch values.
                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch) || string.IsNullOrEmpty(sys))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_ItemCodeAndBatchMustBeDefined");
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        // Traceability data is looked up by item code and system number. The batch
                        // name is only copied to the chart form for display.
                        var dataRetriver = new BatchTraceabilityDataRetriever("", itemCode, sys);
                        dataRetriver.Retrieve();

                        // With no data, a warning is shown and the bubble is cancelled, so the
                        // criteria form stays open for another choice.
                        if (dataRetriver.GetData().Length == 0)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilityPert_NoDataIsAvailableToDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                            return;
                        }


                        // The chart form is loaded only after data has been found, so an empty
                        // chart is never opened.
                        Form pertForm = FormDispatcher.Dispatch("DORBEFEN_BTPt").LoadForm();

                        var userDataSourcesPertForm = pertForm.DataSources.UserDataSources;
                        userDataSourcesPertForm.Item("ItemCode").ValueEx = itemCode;
                        userDataSourcesPertForm.Item("Batch").ValueEx = batch;
                        userDataSourcesPertForm.Item("SysNumber").ValueEx = sys;

                        // The chart is built from the retriever that already holds the retrieved
                        // data.
                        BatchTraceabilityPertForm.InitializePertChart(pertForm, dataRetriver);
                        // This form closes once the chart form is open, and the chart form keeps
                        // its own copy of the criteria.
                        itemEvent.CurrentForm.Close();

                    }
                }
                else if (itemEvent.ItemUID == "2")
                {
                    // Item "2" closes the form without any check.
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This handler takes events only for forms of type DORBEFEN_BTCr, the same type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_BTCr");
        }

        /// <summary>
        /// A second selection callback that works from a sorted list of rows. It uses the entry
        /// with the lowest key, writes only Batch and SysNumber, and leaves ItemCode unchanged.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            try
            {
                // It acts only while a selector is registered in DataSelectorHolder. After
                // disposal the callback does nothing.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (form.TypeEx == "DORBEFEN_BTCr")
                    {
                        try
                        {
                            form.Freeze(true);
                            // Guards against an empty result or an empty first row. In that case
                            // only the mode is changed.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // DistNumber is cast directly, while SysNumber goes through
                                // ToString because it may not be a string.
                                form.DataSources.UserDataSources.Item("Batch").ValueEx = (string)data[data.Keys[0]]["DistNumber"];
                                form.DataSources.UserDataSources.Item("SysNumber").ValueEx = data[data.Keys[0]]["SysNumber"].ToString();
                            }

                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The static selector state is disposed whether or not the assignments
                            // succeeded.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
    }
}
