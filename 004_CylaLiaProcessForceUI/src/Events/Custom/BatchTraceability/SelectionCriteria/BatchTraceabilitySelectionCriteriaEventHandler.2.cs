/*
 * Drives the batch traceability selection criteria form. The user picks an item through a
 * choose-from-list, then picks a batch through a separate data selector filled with OBTN rows for
 * that item, and then presses OK. The item code, batch and system number are kept in the form's
 * user data sources. On OK, traceability data is retrieved, and these values are copied to a newly
 * loaded PERT form before this form closes. The batch choice is passed through static
 * DataSelectorForm settings that are assigned before the selector loads and disposed in
 * OnDataSelectionAfter.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Pert;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.SelectionCriteria
{
    [EnableEvent("DORBEFEN_BTCr")]
    class BatchTraceabilitySelectionCriteriaEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// For "CFL_Batch" the native list is always cancelled by SetBubbleEvent(false), whether or
        /// not an item code exists. The custom data selector replaces it only when an item code is
        /// set.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;

                if (cfl.ChooseFromListUID == "CFL_Batch")
                {
                    string itemCode = form.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        // With no item code, only a status message is shown and no selector opens.
                        StatusBarTools.DisplayMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_ItemCodeNotDefined");
                    }
                    else
                    {
                        // All static selector settings are assigned before the selector form is
                        // loaded.
                        DataSelectorForm.FormUid = FormUID;
                        // The SQL dialect follows the database type: MSSQL gets bare column names
                        // and an N'...' literal, and any other type gets quoted identifiers.
                        // Single quotes in the item code are doubled, so A'1 becomes A''1 and
                        // stays inside the string literal.
                        DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.dst_MSSQL2005 ? "SELECT ItemCode, SysNumber, DistNumber, CreateDate FROM OBTN WHERE ItemCode = N'{0}'" : "SELECT \"ItemCode\", \"SysNumber\", \"DistNumber\", \"CreateDate\" FROM OBTN WHERE \"ItemCode\" = n'{0}'",
                            itemCode.Replace("'", "''"));
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchTitle");
                        DataSelectorForm.GridCaptions = new[]
                        {
                            Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchItemCode"),
                            Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchSystemNumber"),
                            Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchDistNumber"),
                            Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_DataSelector_BatchCreateDate")
                        };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                // Nothing happens unless at least one row was selected. Any non-empty selection,
                // for any list, puts the form in OK mode.
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    Form form = itemEvent.CurrentForm;
                    if (cfl.ChooseFromListUID == "CFL_ItemCode")
                    {
                        UserDataSource itemCode = form.DataSources.UserDataSources.Item("ItemCode");
                        // Only the first selected row is used. Batch and SysNumber are cleared so
                        // that a batch chosen for a previous item is not kept.
                        itemCode.ValueEx = cfl.SelectedObjects.GetValue("ItemCode", 0);
                        form.DataSources.UserDataSources.Item("Batch").ValueEx = "";
                        form.DataSources.UserDataSources.Item("SysNumber").ValueEx = "";
                    }
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The handler returns early unless a selector form UID is held and the target form is
            // the criteria form. These early returns happen before the try block, so the disposals
            // in finally do not run on them.
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                return;
            Form form = ConnectionHolder.Application.Forms.Item(FormUid);
            if (form.TypeEx != "DORBEFEN_BTCr")
                return;
            try
            {
                form.Freeze(true);
                // Needs at least one row, and that row must hold at least one value. SortedList
                // keys are ascending, so Keys[0] is the lowest row key.
                if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                {
                    // DistNumber is cast directly to string, while SysNumber goes through
                    // ToString, so a non-string DistNumber would throw and be reported here.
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
                // The unfreeze and both disposals run even after an error or an empty selection.
                form.Freeze(false);
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "1" validates and opens the chart, and item "2" only closes the form.
                if (itemEvent.ItemUID == "1")
                {
                    UserDataSources ds = itemEvent.CurrentForm.DataSources.UserDataSources;
                    String itemCode = ds.Item("ItemCode").ValueEx;
                    String batch = ds.Item("Batch").ValueEx;
                    String sysNumber = ds.Item("SysNumber").ValueEx;

                    // All three values must be non-empty. Otherwise the press is cancelled and the
                    // form stays open.
                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch) || string.IsNullOrEmpty(sysNumber))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_BatchTraceabilitySelectionCriteria_ItemCodeAndBatchMustBeDefined");
                        SetBubbleEvent(false);
                        return;
                    }
                    
                    
                    // Data is retrieved by item code and system number with an empty first
                    // argument. The batch value is not passed here and is only copied to the PERT
                    // form.
                    BatchTraceabilityDataRetriever dataRetriever = new BatchTraceabilityDataRetriever("", itemCode, sysNumber);
                    dataRetriever.Retrieve();

                    // When no data is found, a short warning is shown and the form stays open.
                    if (dataRetriever.GetData().Length == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTraceabilityPert_NoDataIsAvailableToDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        SetBubbleEvent(false);
                        return;
                    }

                    Form frm = FormDispatcher.Dispatch("DORBEFEN_BTPt").LoadForm();
                    UserDataSources ds2 = frm.DataSources.UserDataSources;

                    ds2.Item("ItemCode").ValueEx = itemCode;
                    ds2.Item("Batch").ValueEx = batch;
                    ds2.Item("SysNumber").ValueEx = sysNumber;

                    // The chart is initialized with the retriever that already holds the data, so
                    // the query is not run a second time.
                    BatchTraceabilityPertForm.InitializePertChart(frm, dataRetriever);
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_BTCr");
        }
    }
}
