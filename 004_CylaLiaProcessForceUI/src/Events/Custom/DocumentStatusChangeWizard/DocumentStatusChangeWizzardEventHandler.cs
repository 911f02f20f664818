/*
 * Drives a three-pane wizard on form type DORBEFEN_DocStaChaWiz that changes the status of many
 * manufacturing orders in one run. On pane 1 the user ticks current statuses and fills range
 * criteria; the ticked combination decides which target statuses are allowed, first as a caption
 * and later as the outStat combo choices. Next builds MORSelectorArguments from the criteria and
 * stores them in FormDataHolder, and GetDataForDataTableInSecondStep reads them back to run a
 * dynamic SQL, transform its XML and load the morOrdrs grid (data table morDT). Run serializes
 * that grid, collects ticked rows and updates each order, either from a bulk-loaded list or one
 * document at a time, then writes one result row per order into resultsDT. The instance fields
 * wrongSelection, selectAll and the sort direction carry state between separate UI events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools.MORSelector;
using SAPbobsCOM;
using SAPbouiCOM;
using BoDataTableXmlSelect = SAPbouiCOM.BoDataTableXmlSelect;
using BoGridSortType = SAPbouiCOM.BoGridSortType;
using DataTable = SAPbouiCOM.DataTable;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Resources.MORSelector;
using CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria;
using CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Tools;
using System.Text;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using System.IO;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.DocumentStatusChangeWizard
{
    [EnableEvent("DORBEFEN_DocStaChaWiz")]
    public partial class DocumentStatusChangeWizzardEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Recomputed on every status checkbox press: true when the ticked combination is none of
        /// the eighteen accepted ones, false otherwise. The pane 1 Next handler refuses to advance
        /// while it is true. It starts false, so before any checkbox press only the
        /// at-least-one-ticked test guards Next.
        /// </summary>
        private bool wrongSelection;
        /// <summary>
        /// Drives the Close column header toggle. While true, a header press writes "N" to every
        /// row and the flag flips; the next press writes "Y" and flips it back. It starts true
        /// because SetCellState ticks every Close cell when the grid is loaded, so the first press
        /// clears them.
        /// </summary>
        private bool selectAll = true;
        /// <summary>
        /// Passed by ref to the sort helper on each morOrdrs header double-click, so whatever
        /// direction the helper leaves here is the one the next double-click starts from.
        /// </summary>
        private BoGridSortType ManufacturingOrdersSortType = BoGridSortType.gst_Ascending;

        /// <summary>
        /// Only events from forms whose FormTypeEx is exactly DORBEFEN_DocStaChaWiz reach the
        /// overrides below; the same string is also the FormDataHolder key for the selector
        /// arguments and the form type FillColumnRows checks.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DocStaChaWiz";
        }

        /// <summary>
        /// Takes over the link arrow for five cells: DocNum in results, and DocNum, U_Revision,
        /// U_RtgCode and U_ItemCode in morOrdrs. Each branch opens a form and then calls
        /// SetBubbleEvent(false); if reading the row or opening the form throws, the exception is
        /// swallowed before that call is reached. Other columns of results return with no action,
        /// and other items or columns fall through untouched.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("results"))
            {
                if (itemEvent.ColUID.Equals("DocNum"))
                {
                    CTRecordset recordset = null;
                    try
                    {
                        var columnUid = itemEvent.ColUID;
                        var row = itemEvent.Row;
                        // resultsDT holds only the DocNum, so the DocEntry needed to open the
                        // order is looked up in @DORBEFEN_OMOR by DocNum.
                        var docNum = itemEvent.CurrentForm.DataSources.DataTables.Item("resultsDT").GetValue(columnUid, row);
                        // The query selects DocEntry from @DORBEFEN_OMOR where DocNum equals the
                        // clicked value, and only the field at the recordset's current position is
                        // read, so when several rows match, that first row decides which order
                        // opens.
                        var query = new QueryManager()
                        {
                            SimpleTableName = "@DORBEFEN_OMOR",
                        };
                        query.SetSimpleResultFields(new[] { "DocEntry" });
                        query.SetSimpleWhereFields(new[] { "DocNum" });
                        recordset = query.ExecuteSimpleParameters(String.Empty, docNum);
                        var docEntry = recordset.Fields.Item("DocEntry").Value;
                        // DORBEFEN_6 with ObjectTypes.ManufacturingOrder is the form used for
                        // every manufacturing order opened from this wizard, from both the results
                        // grid and the morOrdrs grid; the key is passed as text.
                        FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.ManufacturingOrder);
                        SetBubbleEvent(false);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        // The recordset is released in finally whether the lookup, the form
                        // opening or neither threw, and the null-conditional call covers a query
                        // that failed before assignment.
                        recordset?.CleanMemory();
                    }
                }
                return;
            }
            else if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("DocNum"))
            {
                CTRecordset recordset = null;
                try
                {
                    var columnUid = itemEvent.ColUID;
                    var row = itemEvent.Row;
                    // In morOrdrs the DocEntry is a column of morDT itself, so it is read from the
                    // clicked row directly and no database lookup is needed, unlike the results
                    // grid, which holds only the number.
                    var docEntry = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT").GetValue("DocEntry", row);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.ManufacturingOrder);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {

                }
                finally
                {
                    recordset?.CleanMemory();
                }
                return;
            }
            else if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_Revision"))
            {
                CTRecordset recordset = null;
                try
                {
                    // The revision link uses a fixed column uid rather than the clicked one: it
                    // reads U_ItemCode of the same row and opens that item's details, so the
                    // revision value itself plays no part here.
                    var columnUid = "U_ItemCode";
                    var row = itemEvent.Row;
                    var itemCode = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT").GetValue(columnUid, row);
                    FormOpener.OpenItemDetails(itemCode);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {

                }
                finally
                {
                    recordset?.CleanMemory();
                }
                return;
            }
            else if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_RtgCode"))
            {
                CTRecordset recordset = null;
                try
                {
                    var columnUid = "U_ItemCode";
                    var row = itemEvent.Row;

                    // Item code and revision of the same row are read from morDT together; the
                    // pair selects which bill of materials technology is opened for the routing
                    // link.
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT");
                    var itemCode = dataTable.GetValue(columnUid, row);
                    var revisionNumber = dataTable.GetValue("U_Revision", row);

                    FormOpener.OpenBillOfMaterialsTechnology(itemCode, revisionNumber);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {

                }
                finally
                {
                    recordset?.CleanMemory();
                }
                return;
            }
            else if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_ItemCode"))
            {
                CTRecordset recordset = null;
                try
                {
                    var columnUid1 = "U_ItemCode";
                    var columnUid2 = "U_Revision";
                    var row = itemEvent.Row;

                    // The item code link opens the bill of materials for the row's item and
                    // revision, not the item master; the revision link above is the one that opens
                    // item details.
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT");
                    var itemCode = dataTable.GetValue(columnUid1, row);
                    var revisionNumber = dataTable.GetValue(columnUid2, row);

                    FormOpener.OpenBillOfMaterials(itemCode, revisionNumber);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {

                }
                finally
                {
                    recordset?.CleanMemory();
                }
                return;
            }
        }

        /// <summary>
        /// Copies the first selected object of a choose-from-list into the user data source that
        /// has the same uid as the item that raised the list. The item uid is looked up in
        /// MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping to learn which field of the
        /// selection to read; a uid absent from that dictionary throws KeyNotFoundException. A null
        /// CFL_Event or null SelectedObjects ends the handler without changing anything.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var eventCfl = itemEvent.CFL_Event;
            if (eventCfl == null)
            {
                return;
            }
            var dataTable = eventCfl.SelectedObjects;
            if (dataTable == null)
            {
                return;
            }
            
            // Only row 0 of the selection is read, so when several objects are chosen only the
            // first one reaches the form.
            var resultValue = dataTable.GetValue(MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping[eventCfl.ItemUID], 0);
            resultValue.GetType();
            var target = form.DataSources.UserDataSources.Item(eventCfl.ItemUID);
            // Non-string values are stored through ToString(), so for example an int 42 is written
            // as "42"; strings are written as they come.
            target.ValueEx =  (
                (resultValue is string) ? resultValue : resultValue.ToString());
        }

        /// <summary>
        /// Handles four kinds of press: the five status checkboxes recompute the allowed-target
        /// caption, the Close column header ticks or clears all rows, EnableFilt toggles the
        /// filter, and PrpsBtn opens the item properties form. The checkbox and EnableFilt branches
        /// return early; the others fall through, but since the item uids differ, at most one
        /// branch acts per press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm;
            currentForm = itemEvent.CurrentForm;

            // The five checkboxes are bound to the user data sources released, finished,
            // scheduled, ntSchduled and started; they are read here, after the press, so the
            // caption reflects the new state of all five boxes.
            if (itemEvent.ItemUID == "relChck" || itemEvent.ItemUID == "finChck" ||
                itemEvent.ItemUID == "schChck" || itemEvent.ItemUID == "nSchChck" ||
                itemEvent.ItemUID == "startChck")
            {
                try
                {
                    var uid = itemEvent.ItemUID;
                    currentForm.Freeze(true);
                    var staticText = currentForm.Items.Item("AvStatVal").Specific as StaticText;
                    var isReleased =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("released").Value == "Y";
                    var isFinished =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("finished").Value == "Y";
                    var isScheduled =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("scheduled").Value == "Y";
                    var isNotScheduled =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ntSchduled").Value == "Y";
                    var isStarted =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("started").Value == "Y";
                    // Reset before the lookup so that a valid combination clears the warning flag,
                    // the old caption and the warning colour left by an earlier invalid
                    // combination; ForeColor returns to -1.
                    wrongSelection = false;
                    staticText.Caption = "";
                    staticText.Item.ForeColor = -1;
                    // The eighteen accepted combinations must keep the same order and meaning as
                    // the conditions chain in GetDataForDataTableInSecondStep and the lists in
                    // SetComboBox. For example, released plus started shows "finished" here, is
                    // condition 5 there, and offers only Finished in outStat. Finished is accepted
                    // alone or with exactly one of released or started, never with scheduled or
                    // not scheduled.
                    if (!isReleased && !isFinished && !isScheduled && !isNotScheduled && isStarted)
                        staticText.Caption = "finished, closed";
                    else if (isReleased && !isFinished && !isScheduled && !isNotScheduled && !isStarted)
                        staticText.Caption = "started, not scheduled, scheduled, finished";
                    else if (!isReleased && !isFinished && !isScheduled && isNotScheduled && !isStarted)
                        staticText.Caption = "scheduled, released, finished";
                    else if (!isReleased && !isFinished && isScheduled && !isNotScheduled && !isStarted)
                        staticText.Caption = "notScheduled, released, finished";
                    else if (!isReleased && isFinished && !isScheduled && !isNotScheduled && !isStarted)
                        staticText.Caption = "closed, started";

                    else if (isReleased && !isFinished && !isScheduled && !isNotScheduled && isStarted)
                        staticText.Caption = "finished";
                    else if (!isReleased && !isFinished && !isScheduled && isNotScheduled && isStarted)
                        staticText.Caption = "finished";
                    else if (!isReleased && !isFinished && isScheduled && !isNotScheduled && isStarted)
                        staticText.Caption = "finished";

                    else if (!isReleased && isFinished && !isScheduled && !isNotScheduled && isStarted)
                        staticText.Caption = "closed";
                    else if (isReleased && !isFinished && !isScheduled && isNotScheduled && !isStarted)
                        staticText.Caption = "scheduled, finished";
                    else if (isReleased && !isFinished && isScheduled && !isNotScheduled && !isStarted)
                        staticText.Caption = "not scheduled, finished";
                    else if (isReleased && isFinished && !isScheduled && !isNotScheduled && !isStarted)
                        staticText.Caption = "started";
                    else if (!isReleased && !isFinished && isScheduled && isNotScheduled && !isStarted)
                        staticText.Caption = "released, finished";
                    else if (isReleased && !isFinished && !isScheduled && isNotScheduled && isStarted)
                        staticText.Caption = "finished";
                    else if (isReleased && !isFinished && isScheduled && !isNotScheduled && isStarted)
                        staticText.Caption = "finished";
                    else if (!isReleased && !isFinished && isScheduled && isNotScheduled && isStarted)
                        staticText.Caption = "finished";

                    else if (isReleased && !isFinished && isScheduled && isNotScheduled && !isStarted)
                        staticText.Caption = "finished";
                    else if (isReleased && !isFinished && isScheduled && isNotScheduled && isStarted)
                        staticText.Caption = "finished";
                    else
                    {
                        // Any other combination, including all boxes clear or finished with
                        // scheduled, sets wrongSelection so the pane 1 Next refuses to move on,
                        // and shows the hint in the fixed colour 0x2634FF.
                        wrongSelection = true;
                        staticText.Item.ForeColor = 0x2634FF;
                        staticText.Caption = "select correct combination of checkboxes";
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Unfreezing in finally keeps an exception in the lookup from leaving the form
                    // frozen.
                    currentForm.Freeze(false);
                }

                return;
            }
            // Row -1 is the column header. A press on the Close header sets every row to the same
            // value via FillColumnRows, alternating between "N" and "Y" on successive presses
            // according to selectAll.
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.Row == -1)
            {
                if (itemEvent.ColUID.Equals("Close"))
                {
                    if (selectAll)
                    {
                        // The flag is flipped before the write in this branch and after it in the
                        // other; either way it ends opposite to its old value, ready for the next
                        // header press.
                        selectAll = !selectAll;
                        FillColumnRows(itemEvent.ColUID, "N");

                    }
                    else
                    {
                        FillColumnRows(itemEvent.ColUID, "Y");
                        selectAll = !selectAll;
                    }
                }
            }

            // Toggles its own caption between "Filtering" and "Disable filter", opens a menu item
            // and tells the newly active form which form triggered it. The morOrdrs grid is
            // disabled during this and re-enabled only when the caption ended as "Filtering", so
            // after switching to "Disable filter" the grid stays disabled.
            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var form = itemEvent.CurrentForm;
                    var controlDynamicQueryText = form.Items.Item("EnableFilt");
                    var button = controlDynamicQueryText.Specific as Button;
                    if (button.Caption == "Filtering")
                        button.Caption = "Disable filter";
                    else
                        button.Caption = "Filtering";

                    // Clicking emptyCfl moves focus off any field of the form; it is clicked
                    // before and after the grid is disabled, before the menu item is activated.
                    var emptyOrLinkItem = form.Items.Item("emptyCfl");
                    emptyOrLinkItem.Click();

                    var morItem = form.Items.Item("morOrdrs");
                    morItem.Enabled = false;
                    emptyOrLinkItem.Click();
                    ConnectionHolder.Application.ActivateMenuItem("4870");
                    // ActiveForm is read directly after ActivateMenuItem, so it is the form that
                    // the menu item opened; storing this wizard's UniqueID under its triggerForm
                    // resource lets that form find its way back here.
                    FormDataHolder.SetResource(ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "triggerForm", form.UniqueID);
                    if (button.Caption == "Filtering")
                        morItem.Enabled = true;
                }
                catch (Exception)
                {

                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

                return;
            }

            // Opens DORBEFEN_IPSF and binds it to this form through ItemPropertiesDataTransferer,
            // so that on pane 1 Next GetSqlQuery(FormUID, true) can return the item-property
            // filter chosen there; LoadData receives this form's type.
            if (itemEvent.ItemUID.Equals("PrpsBtn"))
            {
                var newForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var uniqueId = newForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, uniqueId);
                
                ItemPropertiesFormData.LoadData(newForm, currentForm.TypeEx);
            }
        }

        /// <summary>
        /// Reacts to double-clicks in two grids: the Select column of wrhouses toggles every
        /// warehouse, and a header of morOrdrs sorts that grid.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemUid = itemEvent.ItemUID;
            switch (itemUid)
            {
                case "wrhouses":
                {
                    // Any double-click in the Select column, header or cell, toggles all rows,
                    // decided by row 0 alone: if row 0 is "Y" every row becomes "N", otherwise
                    // every row becomes "Y". Rows Y, N, Y become all N; rows N, Y become all Y.
                    if (itemEvent.ColUID.Equals("Select"))
                    {
                        var item = itemEvent.CurrentForm.Items.Item("wrhouses");
                        var grid = item.Specific as Grid;
                        var shouldSetCheck = !((grid.DataTable.GetValue("Select", 0) as string) == "Y");
                        for (int i = 0; i < grid.Rows.Count; i++)
                        {
                            grid.DataTable.SetValue("Select", i, (shouldSetCheck) ? "Y" : "N");
                        }
                    }
                    break;
                }
                case "morOrdrs":
                {
                    // Only the header row sorts; the clicked column, the fixed list DocNum and
                    // StatusName, and the stored direction are handed to the shared FormTools
                    // helper.
                    if (itemEvent.Row == -1)
                    {
                        CylaLia.ProcessForce.Tools.FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, new List<string>() {"DocNum", "StatusName"},
                            ref ManufacturingOrdersSortType);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Cancel and Close buttons close the form; Back returns to pane 1; Next moves pane 1 to 2,
        /// loading the orders, and pane 2 to 3, running the status changes. Every path ends by
        /// releasing the form's COM wrapper, even after Close and for clicks that matched no
        /// button.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "CancBtn")
            {
                currentForm.Close();
            }
            else if (itemEvent.ItemUID == "BackBtn")
            {
                // Going back discards the outStat choices and every row of morDT and resultsDT, so
                // the next visit to pane 2 reloads everything from the current criteria; PaneLevel
                // is set before freezing.
                currentForm.PaneLevel = 1;
                currentForm.Freeze(true);
                var backBtnItem = currentForm.Items.Item("BackBtn");
                var backBtn = backBtnItem.Specific;
                var nextBtnItem = currentForm.Items.Item("NextBtn");
                var nextBtn = nextBtnItem.Specific;
                try
                {
                    backBtnItem.Enabled = false;
                    nextBtnItem.Enabled = true;
                    nextBtn.Caption = "Next";
                    var cmbBox = currentForm.Items.Item("outStat").Specific as ComboBox;
                    // Entries are removed one at a time at index 0 until none remain; SetComboBox
                    // clears the list the same way before refilling it.
                    while (cmbBox.ValidValues.Count > 0)
                        cmbBox.ValidValues.Remove(0, BoSearchKey.psk_Index);

                    currentForm.DataSources.DataTables.Item("morDT").Rows.Clear();
                    currentForm.DataSources.DataTables.Item("resultsDT").Rows.Clear();
                }
                catch (Exception)
                {

                }
                finally
                {
                    Memory.ReleaseComObject(backBtnItem, backBtn, nextBtnItem, nextBtn);

                    currentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "NextBtn")
            {
                // Pane 1 Next requires at least one ticked status and no wrongSelection; otherwise
                // a translated status-bar error is shown and the pane stays at 1. The five values
                // are read again here because wrongSelection alone does not say whether anything
                // is ticked.
                if (currentForm.PaneLevel == 1)
                {
                    var isReleased =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("released").Value == "Y";
                    var isFinished =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("finished").Value == "Y";
                    var isScheduled =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("scheduled").Value == "Y";
                    var isNotScheduled =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ntSchduled").Value == "Y";
                    var isStarted =
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("started").Value == "Y";
                    if (!wrongSelection && (isReleased || isFinished || isScheduled || isNotScheduled || isStarted))
                    {
                        // The pane switches to 2 before loading; Back is enabled and Next disabled
                        // while data is gathered. Next is re-enabled as "Run" only once
                        // GetDataForDataTableInSecondStep returns, so an exception while building
                        // the arguments leaves Next disabled and only Back usable.
                        currentForm.PaneLevel = 2;
                        var backBtnItem = currentForm.Items.Item("BackBtn");
                        var backBtn = backBtnItem.Specific;
                        var nextBtnItem = currentForm.Items.Item("NextBtn");
                        var nextBtn = nextBtnItem.Specific;
                        try
                        {
                            currentForm.Freeze(true);
                            backBtnItem.Enabled = true;
                            nextBtnItem.Enabled = false;
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            Memory.ReleaseComObject(backBtnItem, backBtn);

                            currentForm.Freeze(false);
                        }

                        try
                        {
                            currentForm.Freeze(true);
                            // The item-property SQL from the bound DORBEFEN_IPSF form, possibly
                            // empty; GetSelectionArgs wraps a non-empty one into an AND clause
                            // with the T5 alias.
                            var query = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                            var selectionArgs = GetSelectionArgs(currentForm, query);
                            // Must be stored before GetDataForDataTableInSecondStep runs, because
                            // that method reads the arguments back from FormDataHolder under these
                            // same two keys instead of taking them as a parameter.
                            FormDataHolder.SetResource("DORBEFEN_DocStaChaWiz", "morSelector", selectionArgs);

                            GetDataForDataTableInSecondStep(itemEvent);
                            nextBtnItem.Enabled = true;
                            nextBtn.Caption = "Run";

                            // The configuration value U_DflCbMor controls the default of the Close
                            // tick. The grid is loaded with every row ticked ("Y"), so any other
                            // configured value is written over all rows; none set keeps "Y".
                            var val = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG",
                                "U_DflCbMor")?.ToString();
                            if (!String.IsNullOrEmpty(val) && val != "Y")
                            {
                                currentForm.Freeze(true);
                                var morDataTable = currentForm.DataSources.DataTables.Item("morDT");
                                for (int i = 0; i < morDataTable.Rows.Count; i++)
                                {
                                    morDataTable.SetValue("Close", i, val);
                                }
                                currentForm.Freeze(false);
                            }

                            // SetComboBox has just selected index 0 of outStat. For the
                            // finished-only and finished-plus-started selections that first entry
                            // is Closed, so here the close-date column becomes editable and every
                            // row gets the company date at once; later changes of outStat are
                            // handled by OnComboSelectAfter.
                            if ((currentForm.Items.Item("outStat").Specific as ComboBox).Selected.Value == "Closed")
                            {
                                ((currentForm.Items.Item("morOrdrs").Specific as Grid).Columns.Item("U_CloseDate")).Editable =
                                    true;
                                // Date formatting settings are initialised from the UI connection
                                // before the company date is written into the table;
                                // OnComboSelectAfter and the Run step do the same before handling
                                // dates.
                                DateTimeFormattingSapSettings.InitializeFromUIConnection();
                                var currentDateTime = ConnectionHolder.GetCompanyDateTime();
                                var morDataTable = currentForm.DataSources.DataTables.Item("morDT");
                                for (int i = 0; i < morDataTable.Rows.Count; i++)
                                {
                                    morDataTable.SetValue("U_CloseDate", i, currentDateTime);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Errors such as a non-numeric document number in the criteria are
                            // reported here with the exception attached; the pane is already 2 at
                            // that point and Back is enabled.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(nextBtnItem, nextBtn);
                            currentForm.Freeze(false);
                        }
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_AtLeastOneCheckBoxIsRequired"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }
                else if (currentForm.PaneLevel == 2)
                {
                    // Run: the pane becomes 3 and Next is disabled; only Back re-enables it. The
                    // grid's data table is serialized to XML and read into a DataSet so the ticked
                    // rows and their cells can be walked without the UI.
                    currentForm.PaneLevel = 3;
                    currentForm.Freeze(true);
                    var nextBtnItem = currentForm.Items.Item("NextBtn");
                    var nextBtn = nextBtnItem.Specific;
                    ProgressBarManager pbm = null;
                    try
                    {
                        nextBtnItem.Enabled = false;
                        var comboboxValue = (currentForm.Items.Item("outStat").Specific as ComboBox).Selected.Value;
                        var changedModifier = new List<Tuple<string, string, string, DateTime>>();
                        // Data-only serialization holds just rows and cell values; reading it into
                        // a DataSet exposes each grid row's cells as child rows through
                        // ds.Relations[0].
                        var xmlString =
                            currentForm.DataSources.DataTables.Item("morDT")
                                .SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.LoadXml(xmlString);
                        DataSet ds = new DataSet();
                        XmlNodeReader reader = new XmlNodeReader(xDoc);
                        ds.ReadXml(reader);
                        
                        DateTimeFormattingSapSettings.InitializeFromUIConnection();
                        // The loop runs backwards over the row count of ds.Tables[2], using the
                        // same index into ds.Tables[3], so changedModifier and the results grid
                        // list orders last-to-first relative to the grid. In each cell child row
                        // ItemArray[0] holds the column uid and ItemArray[1] the value; most cells
                        // are taken by position 0, 2, 3 and 4, so the morDT column order must stay
                        // fixed.
                        for(int i = ds.Tables[2].Rows.Count-1; i>=0; i--)
                        {
                            var relación = ds.Tables[3].Rows[i].GetChildRows(ds.Relations[0]);
                            var isBOM = relación[0].ItemArray[1].ToString();
                            
                            var docnum = relación[3].ItemArray[1].ToString();
                            // A row is collected only when cell 0 is "Y" and cell 3 is not "0".
                            // For instance a ticked row whose cell 3 is "57" and cell 4 is "1003"
                            // becomes the tuple ("57", "1003", cell 2 text, close date).
                            if (isBOM == "Y" && docnum != "0")
                            {
                                // The close date is found by column uid instead of position and
                                // parsed as yyyyMMdd with the invariant culture; an empty or
                                // unparseable value leaves DateTime.MinValue, since TryParseExact
                                // sets its out value to MinValue on failure.
                                var dataAlteracji = relación.Where(x => x.ItemArray[0].ToString() == "U_CloseDate")
                                    .Select(x => x.ItemArray[1].ToString()).FirstOrDefault();
                                DateTime dataZmiany = DateTime.MinValue;
                                DateTime.TryParseExact(dataAlteracji, "yyyyMMdd",
                                    CultureInfo.InvariantCulture, DateTimeStyles.None, out dataZmiany);
                                // Tuple layout shared by both ChangeStatus methods: Item1 is the
                                // order key used for GetByKey and Int32.Parse, Item2 the number
                                // shown in resultsDT, Item3 the cell 2 text reported as status
                                // when an update fails, and Item4 the close date.
                                changedModifier.Add(
                                    new Tuple<string, string, string, DateTime>((relación)[3].ItemArray[1].ToString(),
                                        (relación)[4].ItemArray[1].ToString(),
                                        (relación)[2].ItemArray[1].ToString(),
                                        dataZmiany));
                            }
                        }

                        bool shouldContinue = true;
                        // Only for a change to Finished: the stored query
                        // docEntriesOfMorsThatHaveOpenedPDCTasks is run with the keys of all
                        // collected rows as an IN list. When any non-zero U_BaseEntry comes back,
                        // a Yes/No box lists them, and any answer other than the first button
                        // cancels the whole run before a single order is touched.
                        if (comboboxValue == "Finished")
                        {
                            List<int> documentsWithOpenPDC = new List<int>();
                            var recordset = new QueryManager();
                            recordset.CommandText = MORSelectorResourceManager.GetResurce("docEntriesOfMorsThatHaveOpenedPDCTasks");
                            recordset.SetSimpleWhereFields(new string[]{ "U_BaseEntry" });
                            recordset.SetSimpleResultFields(new string[]{ "U_BaseEntry" });
                            recordset.AddParameter("docEntries",
                                QueryManager.GenerateSqlInStatment(
                                    changedModifier.Select(x => x.Item1).ToList()));
                            using (var rs = recordset.Execute(String.Empty))
                            {
                                for (int i = 0; i < rs.RecordCount; i++)
                                {
                                    documentsWithOpenPDC.Add(rs.Fields.Item("U_BaseEntry").Value);
                                    rs.MoveNext();
                                }
                            }

                            // Zero entries are dropped so they neither trigger the prompt nor
                            // appear in it; Distinct in the message lists each returned entry once
                            // even when it came back in several rows.
                            if (documentsWithOpenPDC.Contains(0))
                                documentsWithOpenPDC.RemoveAll(d => d == 0);
                            
                            if (documentsWithOpenPDC.Count > 0)
                            {
                                if (ConnectionHolder.Application.MessageBox(
                                    Translation.GetTranslatedMessage(
                                        "DORBEFEN_CheckIfThereArePDCTasksForMORs",
                                        String.Join(", ", documentsWithOpenPDC.Distinct().ToArray())), 1,
                                        Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) != 1)
                                    shouldContinue = false;
                            }
                        }

                        if (shouldContinue)
                        {
                            // The progress bar is sized to the number of collected rows, starts at
                            // 1 and advances only after a successful Update, so failed orders
                            // leave it short of the end.
                            pbm = new ProgressBarManager(ConnectionHolder.Application, String.Empty, changedModifier.Count);
                            pbm.SetValue(1);
                            var modifiedOutput = new List<Tuple<string, string, string>>();
                            // In bulk mode all collected orders are loaded once by their integer
                            // keys; otherwise mors stays null and each order is loaded separately.
                            // Int32.Parse throws for a non-numeric key, which ends the whole run
                            // in the catch below. The layer state is read again for each row to
                            // choose the method.
                            var mors = DataLayer.GetLayerState() == DataLayerState.Bulk
                                ? BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(String.Empty,
                                    ObjectTypes.ManufacturingOrder,
                                    changedModifier.Select(p => Int32.Parse(p.Item1)))
                                : null;
                            foreach (var singleMorDocEntryToChange in changedModifier)
                            {
                                if(DataLayer.GetLayerState() == DataLayerState.Bulk)
                                    ChangeStatusForDocumentFast(pbm, comboboxValue, modifiedOutput, singleMorDocEntryToChange, mors);
                                else
                                    ChangeStatusForDocumentOld(pbm, comboboxValue, modifiedOutput, singleMorDocEntryToChange);
                            }
                            // Each result is appended as a new last row: after Add, Rows.Count is
                            // the new count, so Count - 1 is the added row; an empty table gives
                            // Count 1 and writes row 0.
                            foreach (var mod in modifiedOutput)
                            {
                                var outputDataTable = currentForm.DataSources.DataTables.Item("resultsDT");
                                outputDataTable.Rows.Add();
                                var lastAddedrowIndex = outputDataTable.Rows.Count;
                                outputDataTable.SetValue("DocNum", lastAddedrowIndex - 1, mod.Item1);
                                outputDataTable.SetValue("Status", lastAddedrowIndex - 1, mod.Item2);
                                outputDataTable.SetValue("Result", lastAddedrowIndex - 1, mod.Item3);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        // The progress bar is stopped and disposed only if it was created, which
                        // is not the case when the run was cancelled at the PDC prompt; the button
                        // wrappers are released and the form unfrozen in every case.
                        if (pbm != null)
                        {
                            pbm.Stop();
                            pbm.Dispose();
                        }
                        Memory.ReleaseComObject(nextBtnItem, nextBtn);
                        currentForm.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "ClosBtn")
            {
                currentForm.Close();
            }
            Memory.ReleaseComObject(currentForm);
        }

        /// <summary>
        /// Runs for a combo selection on any item of this form and reads outStat each time. Closed
        /// makes U_CloseDate editable and fills every row with the company date; any other choice
        /// locks the column and writes "" into every row. Clicking emptyCfl then moves focus away,
        /// and all intermediate COM wrappers are released in finally.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var outputStateItem = items.Item("outStat");
            var outputStateComboBox = outputStateItem.Specific as ComboBox;
            var morOrdrsItem = items.Item("morOrdrs");
            var morOrdersGrid = morOrdrsItem.Specific as Grid;
            var columns = morOrdersGrid.Columns;
            var morOrdersGridEditableColumn = columns.Item("U_CloseDate");
            var dataSources = form.DataSources;
            var dtables = dataSources.DataTables;
            var morDataTable = dtables.Item("morDT");
            try
            {
                form.Freeze(true);
                var isDocumentClosedMode = outputStateComboBox.Selected.Value == "Closed";
                DateTimeFormattingSapSettings.InitializeFromUIConnection();
                // The value is boxed to object so a single SetValue call in the loop accepts
                // either the DateTime or the empty string.
                var value = (isDocumentClosedMode) ? ConnectionHolder.GetCompanyDateTime() : (object)"";
                morOrdersGridEditableColumn.Editable = isDocumentClosedMode;
                for (int i = 0; i < morDataTable.Rows.Count; i++)
                {
                    morDataTable.SetValue("U_CloseDate", i, value);
                }
                itemEvent.CurrentForm.Items.Item("emptyCfl").Click();
            }
            catch (Exception)
            {

            }
            finally
            {
                Memory.ReleaseComObject(morDataTable, dtables, dataSources, morOrdersGridEditableColumn, columns,
                    morOrdersGrid, morOrdrsItem, outputStateComboBox, outputStateItem, items);
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads one order by key, sets the status named by the outStat key (Closed also writes the
        /// close date from Item4), updates it and advances the progress bar. The status text
        /// becomes the translated name of the new status; any exception replaces "OK" with its
        /// message and restores Item3. Exactly one tuple (Item2, status text, "OK" or message) is
        /// added per call. A key outside the six names sets no status, yet Update still runs and
        /// the result reads "OK" with Item3.
        /// </summary>
        private static void ChangeStatusForDocumentOld(ProgressBarManager pbm, string comboBoxValue, List<Tuple<string, string, string> > modifiedOutput,
            Tuple<string, string, string, DateTime>  singleMorDocEntryToChange)
        {
            var morDocEntry = singleMorDocEntryToChange.Item1;
            var mor = singleMorDocEntryToChange.Item3;
            var exceptionMessage = "OK";
            try
            {
                IManufacturingOrder morDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                morDocument.GetByKey(singleMorDocEntryToChange.Item1);
                switch (comboBoxValue)
                {
                    case "Started":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.Started;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
                        break;
                    }
                    case "Released":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.Released;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
                        break;
                    }
                    case "Scheduled":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.Scheduled;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
                        break;
                    }
                    case "NotScheduled":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.NotScheduled;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
                        break;
                    }
                    case "Finished":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.Finished;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
                        break;
                    }
                    case "Closed":
                    {
                        morDocument.U_Status = ManufacturingOrderStatus.Closed;
                        morDocument.U_CloseDate = singleMorDocEntryToChange.Item4;
                        mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
                        break;
                    }
                }
                morDocument.Update();
                pbm.NextPosition();
            }
            catch (Exception exc)
            {
                exceptionMessage = exc.Message;
                mor = singleMorDocEntryToChange.Item3;
            }
            modifiedOutput.Add(new Tuple<string, string, string>(singleMorDocEntryToChange.Item2, mor,
                exceptionMessage));
        }
        /// <summary>
        /// Same switch and result rules as ChangeStatusForDocumentOld, but the order comes from the
        /// bulk-loaded list, matched by DocEntry as text against Item1. When no element matches,
        /// morDocument is null and the first member access throws NullReferenceException, which the
        /// catch reports as that row's result; each order is still saved by its own Update.
        /// </summary>
        private static void ChangeStatusForDocumentFast(ProgressBarManager pbm, string comboBoxValue,
            List<Tuple<string, string, string>> modifiedOutput,
            Tuple<string, string, string, DateTime> singleMorDocEntryToChange, List<IManufacturingOrder> mors)
        {
            var morDocEntry = singleMorDocEntryToChange.Item1;
            var mor = singleMorDocEntryToChange.Item3;
            var exceptionMessage = "OK";
            try
            {
                // FirstOrDefault scans the list once per row, so a run costs collected rows times
                // loaded orders comparisons.
                var morDocument = mors.FirstOrDefault(p => p.DocEntry.ToString() == singleMorDocEntryToChange.Item1);
                switch (comboBoxValue)
                {
                    case "Started":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.Started;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
                            break;
                        }
                    case "Released":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.Released;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
                            break;
                        }
                    case "Scheduled":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.Scheduled;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
                            break;
                        }
                    case "NotScheduled":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.NotScheduled;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
                            break;
                        }
                    case "Finished":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.Finished;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
                            break;
                        }
                    case "Closed":
                        {
                            morDocument.U_Status = ManufacturingOrderStatus.Closed;
                            morDocument.U_CloseDate = singleMorDocEntryToChange.Item4;
                            mor = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
                            break;
                        }
                }
                morDocument.Update();
                pbm.NextPosition();
            }
            catch (Exception exc)
            {
                exceptionMessage = exc.Message;
                mor = singleMorDocEntryToChange.Item3;
            }
            modifiedOutput.Add(new Tuple<string, string, string>(singleMorDocEntryToChange.Item2, mor,
                exceptionMessage));
        }


        /// <summary>
        /// Turns the pane 1 criteria into MORSelectorArguments. Each From/To pair is set only when
        /// at least one side is filled; an empty side is replaced by a wide default, and when both
        /// sides are empty the pair is not assigned at all, keeping whatever the argument object
        /// defaults to. Multi-valued criteria such as statuses, warehouses and series are joined
        /// with '\r'.
        /// </summary>
        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps)
        {
            // Defaults for open range ends: document numbers run from 1 to int.MaxValue, text
            // ranges from "0" to a run of fifty 'z' characters, and dates between two fixed days
            // formatted yyyyMMdd like the date fields.
            var startValue = 1;
            var endValue = int.MaxValue;
            var defaultNumericInput = "0";
            var defaultCharacterInput = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
            var fromDateInput = new DateTime(1899, 12, 30).ToString("yyyyMMdd");
            var toDateInput = new DateTime(2199, 10, 18).ToString("yyyyMMdd");
            var morSelectorArgs = new MORSelectorArguments();

            // With morNo From "100" and To empty the range becomes 100 to int.MaxValue; with From
            // empty and To "250" it becomes 1 to 250. Int32.Parse throws FormatException or
            // OverflowException for text like "12a" or a number beyond int range, which surfaces
            // in the Next handler's catch.
            var docNums = GetItemsValue(form, "morNo");
            if (HasValue(docNums))
            {
                if (String.IsNullOrEmpty(docNums.Item1))
                    morSelectorArgs.FromDocNum = startValue;
                else
                    morSelectorArgs.FromDocNum = Int32.Parse(docNums.Item1);
                        
                if (String.IsNullOrEmpty(docNums.Item2))
                    morSelectorArgs.ToDocNum = endValue;
                else
                    morSelectorArgs.ToDocNum = Int32.Parse(docNums.Item2);

            }

            // Date sides are passed through as the raw ValueEx strings; only empty sides receive
            // the fixed yyyyMMdd bounds.
            var reqDates = GetItemsValue(form, "reqDate");
            if (HasValue(reqDates))
            {
                if (String.IsNullOrEmpty(reqDates.Item1))
                    morSelectorArgs.FromRequiredDate = fromDateInput;
                else
                    morSelectorArgs.FromRequiredDate = reqDates.Item1;

                if (String.IsNullOrEmpty(reqDates.Item2))
                    morSelectorArgs.ToRequiredDate = toDateInput;
                else
                    morSelectorArgs.ToRequiredDate = reqDates.Item2;
            }

            var planStartDates = GetItemsValue(form, "plnSDate");
            if (HasValue(planStartDates))
            {
                if (String.IsNullOrEmpty(planStartDates.Item1))
                    morSelectorArgs.FromPlannedStartDate = fromDateInput;
                else
                    morSelectorArgs.FromPlannedStartDate = planStartDates.Item1;

                if (String.IsNullOrEmpty(planStartDates.Item2))
                    morSelectorArgs.ToPlannedStartDate = toDateInput;
                else
                    morSelectorArgs.ToPlannedStartDate = planStartDates.Item2;
            }

            var planEndDates = GetItemsValue(form, "plnEDate");
            if (HasValue(planEndDates))
            {
                if (String.IsNullOrEmpty(planEndDates.Item1))
                    morSelectorArgs.FromPlannedEndDate = fromDateInput;
                else
                    morSelectorArgs.FromPlannedEndDate = planEndDates.Item1;

                if (String.IsNullOrEmpty(planEndDates.Item2))
                    morSelectorArgs.ToPlannedEndDate = toDateInput;
                else
                    morSelectorArgs.ToPlannedEndDate = planEndDates.Item2;
            }

            // Text ranges follow one pattern: an empty From becomes "0" and an empty To becomes
            // the 'z' run, so customer From "C100" with To empty gives "C100" up to the 'z' run.
            var distrRules = GetItemsValue(form, "distrRl");
            if (HasValue(distrRules))
            {
                if (String.IsNullOrEmpty(distrRules.Item1))
                    morSelectorArgs.DistributionRules1From = defaultNumericInput;
                else
                    morSelectorArgs.DistributionRules1From = distrRules.Item1;

                if (String.IsNullOrEmpty(distrRules.Item2))
                    morSelectorArgs.DistributionRules1To = defaultCharacterInput;
                else
                    morSelectorArgs.DistributionRules1To = distrRules.Item2;

            }

            var project = GetItemsValue(form, "project");
            if (HasValue(project))
            {
                if (String.IsNullOrEmpty(project.Item1))
                    morSelectorArgs.ProjectFrom = defaultNumericInput;
                else
                    morSelectorArgs.ProjectFrom = project.Item1;

                if (String.IsNullOrEmpty(project.Item2))
                    morSelectorArgs.ProjectTo = defaultCharacterInput;
                else
                    morSelectorArgs.ProjectTo = project.Item2;
            }

            var salesOrders = GetItemsValue(form, "salesOrd");
            if (HasValue(salesOrders))
            {
                if (String.IsNullOrEmpty(salesOrders.Item1))
                    morSelectorArgs.SalesOrderNumberFrom = defaultNumericInput;
                else
                    morSelectorArgs.SalesOrderNumberFrom = salesOrders.Item1;

                if (String.IsNullOrEmpty(salesOrders.Item2))
                    morSelectorArgs.SalesOrderNumberTo = defaultCharacterInput;
                else
                    morSelectorArgs.SalesOrderNumberTo = salesOrders.Item2;
            }
            var cardCodes = GetItemsValue(form, "customer");
            if (HasValue(cardCodes))
            {
                if (String.IsNullOrEmpty(cardCodes.Item1))
                    morSelectorArgs.CardCodeFrom = defaultNumericInput;
                else
                    morSelectorArgs.CardCodeFrom = cardCodes.Item1;

                if (String.IsNullOrEmpty(cardCodes.Item2))
                    morSelectorArgs.CardCodeTo = defaultCharacterInput;
                else
                    morSelectorArgs.CardCodeTo = cardCodes.Item2;
            }

            // Statuses are appended in the fixed order SC, RL, ST, NS, FI whatever order the boxes
            // were ticked in; released plus started gives "RL\rST". With nothing ticked the value
            // is "", but pane 1 Next does not get this far in that case.
            StringBuilder statusesInCommaSeparatedValues = new StringBuilder();
            if (GetItemValue(form, "scheduled").Equals("Y"))
            {
                AddValue(statusesInCommaSeparatedValues, "SC");
            }
            if (GetItemValue(form, "released").Equals("Y"))
            {
                AddValue(statusesInCommaSeparatedValues, "RL");

            }
            if (GetItemValue(form, "started").Equals("Y"))
            {
                AddValue(statusesInCommaSeparatedValues, "ST");

            }
            if (GetItemValue(form, "ntSchduled").Equals("Y"))
            {
                AddValue(statusesInCommaSeparatedValues, "NS");

            }
            if (GetItemValue(form, "finished").Equals("Y"))
            {
                AddValue(statusesInCommaSeparatedValues, "FI");
            }
            morSelectorArgs.Statuses = statusesInCommaSeparatedValues.ToString();

            var resourceCodes = GetItemsValue(form, "resource");
            if (HasValue(resourceCodes))
            {
                if (String.IsNullOrEmpty(resourceCodes.Item1))
                    morSelectorArgs.ResourceCodeFrom = defaultNumericInput;
                else
                    morSelectorArgs.ResourceCodeFrom = resourceCodes.Item1;

                if (String.IsNullOrEmpty(resourceCodes.Item2))
                    morSelectorArgs.ResourceCodeTo = defaultCharacterInput;
                else
                    morSelectorArgs.ResourceCodeTo = resourceCodes.Item2;
            }

            // Resource group and item group are single values and are assigned only when
            // non-empty.
            var selectedResourceGroup = GetItemValue(form, "rscGrp");
            if (!String.IsNullOrEmpty(selectedResourceGroup))
                morSelectorArgs.ResourceGroup = selectedResourceGroup;

            var itemCodes = GetItemsValue(form, "itemCode");
            if (HasValue(itemCodes))
            {
                if (String.IsNullOrEmpty(itemCodes.Item1))
                    morSelectorArgs.ItemCodePart1From = defaultNumericInput;
                else
                    morSelectorArgs.ItemCodePart1From = itemCodes.Item1;

                if (String.IsNullOrEmpty(itemCodes.Item2))
                    morSelectorArgs.ItemCodePart1To = defaultCharacterInput;
                else
                    morSelectorArgs.ItemCodePart1To = itemCodes.Item2;
            }

            // Only ticked rows of whsDataTable contribute; with none ticked Warehouses is not
            // assigned.
            var warehouses = GetWarehouseCollection(form);
            if (warehouses.Count > 0)
            {
                StringBuilder warehouseSb = new StringBuilder();
                warehouses.ForEach(s => AddValue(warehouseSb, s));
                morSelectorArgs.Warehouses = warehouseSb.ToString();
            }

            var itemGroups = GetItemValue(form, "itemGrp");
            if (!String.IsNullOrEmpty(itemGroups))
                morSelectorArgs.ItemGroupCodesPart1 = itemGroups;


            // Series codes come from the "code" column of the series data table, cast to int, so a
            // non-int cell throws InvalidCastException; with no rows Series is set to String.Empty
            // explicitly.
            var serieItems = form.DataSources.DataTables.Item("series");
            var serieCount = serieItems.Rows.Count;
            if (serieCount > 0)
            {
                StringBuilder seriesSb = new StringBuilder();
                for (int i = 0; i < serieCount; i++)
                    AddValue(seriesSb, ((int) serieItems.GetValue("code", i)).ToString());
                morSelectorArgs.Series = seriesSb.ToString();
            }
            else
                morSelectorArgs.Series = String.Empty;

            if (!String.IsNullOrEmpty(itemProps))
            {
                // With itemProps QryGroup1 = 'Y' the clause becomes AND (T5.QryGroup1 = 'Y'). On
                // HANA that result is replaced, and only quoted names get the alias, so
                // "QryGroup1" = 'Y' becomes AND (T5."QryGroup1" = 'Y').
                var itemQuerySql = "AND (" + itemProps.Replace("QryGroup", "T5.QryGroup") + ")";
                if (ConnectionHolder.DbType == DatabaseType.psdt_HANA)
                {
                    itemQuerySql = "AND (" + itemProps.Replace("\"QryGroup", "T5.\"QryGroup") + ")";
                }
                
                morSelectorArgs.ItemsProps = itemQuerySql;
            }

            return morSelectorArgs;
        }

        /// <summary>
        /// True when either side holds text; null counts as empty, so only a pair with both sides
        /// empty or null is false.
        /// </summary>
        private bool HasValue(Tuple<string, string> valuePair)
        {
            return !String.IsNullOrEmpty(valuePair.Item1) || !String.IsNullOrEmpty(valuePair.Item2);
        }

        /// <summary>
        /// Puts a '\r' only between values: adding "SC" and then "RL" gives "SC\rRL", with no
        /// leading or trailing separator.
        /// </summary>
        private void AddValue(StringBuilder valueList, string value)
        {
            if (valueList.Length > 0)
                valueList.Append('\r');
            valueList.Append(value);
        }

        /// <summary>
        /// Reads a user data source, not the form item, by the given uid and returns its ValueEx
        /// text.
        /// </summary>
        private string GetItemValue(Form form, string itemUid)
        {
            var item = form.DataSources.UserDataSources.Item(itemUid);
            return item.ValueEx;
        }

        /// <summary>
        /// Range fields follow a naming scheme: the template plus
        /// MORSelectorSelectionCriteriaForm.FromSuffix and ToSuffix, so "morNo" reads two user data
        /// sources. The tuple is returned as (From, To).
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, string itemUidTemplate)
        {
            var item1 =
                form.DataSources.UserDataSources.Item(itemUidTemplate +
                                                      MORSelectorSelectionCriteriaForm.FromSuffix).ValueEx;
            var item2 =
                form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.ToSuffix)
                    .ValueEx;
            return new Tuple<string, string>(item1, item2);
        }

        /// <summary>
        /// Walks whsDataTable by the cell count of its Select column and collects WhsCode for every
        /// row whose Select value is exactly "Y", preserving row order.
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
            List<string> whsCodes = new List<string>();
            var morDataTable = form.DataSources.DataTables.Item("whsDataTable");
            var warehouseSelectCells = morDataTable.Columns.Item("Select").Cells;
            var warehouseCodeCells = morDataTable.Columns.Item("WhsCode").Cells;
            var rowsCount = warehouseSelectCells.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                if (warehouseSelectCells.Item(i).Value.Equals("Y"))
                {
                    whsCodes.Add(warehouseCodeCells.Item(i).Value);
                }
            }
            return whsCodes;
        }

        /// <summary>
        /// Loads pane 2. It adds the order's user fields as grid columns, binds the stored selector
        /// arguments and translated status names into the GetMORSelectorDynSQL resource, runs it to
        /// obtain a table name and reads that table as XML. The XML goes through TimeValueConverter
        /// and the stylesheet at xslFilePath, is loaded into morOrdrs, and the grid is set up and
        /// outStat filled for the chosen combination. Errors are reported, not rethrown, and the
        /// form is always shown and unfrozen.
        /// </summary>
        private void GetDataForDataTableInSecondStep(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            ProgressBarManager pbm = null;
            bool isEmpty = false;
            SAPRecordset recordset = null;
            try
            {
                // A blank manufacturing order is created only to read its user-defined fields:
                // InitializeDataTableUserFieldsHeader adds them to morOrdrs and GetUdfCollection
                // lists them for the SQL.
                var mor =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeDataTableUserFieldsHeader(mor, ref form,
                    "morOrdrs",
                    "DORBEFEN_OMOR");
                // The progress bar has four steps: 1 at start, 2 after the query, 3 before the
                // transform and 4 after the grid state is set.
                pbm = new ProgressBarManager(ConnectionHolder.Application, String.Empty, 4);
                pbm.SetValue(1);
                form.Freeze(true);
                var notScheduledTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_NS");
                var scheduledTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_SC");
                var startedTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_ST");
                var releasedTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_RL");
                var finishedTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI");
                var closedTranslatedString = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_CL");
                var waitMessage = Translation.GetTranslatedMessage("DORBEFEN_GatheringInformations");
                var morSelectorArgs =
                    FormDataHolder.GetResource("DORBEFEN_DocStaChaWiz", "morSelector") as MORSelectorArguments;
                var udfString = GetUdfCollection(mor);
                var sqlQuery = new QueryManager();
                // The SQL text comes from the GetMORSelectorDynSQL resource; par1 to par31 are
                // bound by name and GetPreparedSQL produces the final text, so their numbering
                // must match that resource. par24 carries the user-field column list and par25 to
                // par30 the translated status names.
                sqlQuery.CommandText = MORSelectorResourceManager.GetResurce("GetMORSelectorDynSQL");

                sqlQuery.AddParameter("par1", morSelectorArgs.FromDocNum);
                sqlQuery.AddParameter("par2", morSelectorArgs.ToDocNum);
                sqlQuery.AddParameter("par3", morSelectorArgs.FromRequiredDate);
                sqlQuery.AddParameter("par4", morSelectorArgs.ToRequiredDate);
                sqlQuery.AddParameter("par5", morSelectorArgs.FromPlannedStartDate);
                sqlQuery.AddParameter("par6", morSelectorArgs.ToPlannedStartDate);
                sqlQuery.AddParameter("par7", morSelectorArgs.FromPlannedEndDate);
                sqlQuery.AddParameter("par8", morSelectorArgs.ToPlannedEndDate);
                sqlQuery.AddParameter("par9", morSelectorArgs.DistributionRules1From);
                sqlQuery.AddParameter("par10", morSelectorArgs.DistributionRules1To);
                sqlQuery.AddParameter("par11", morSelectorArgs.SalesOrderNumberFrom);
                sqlQuery.AddParameter("par12", morSelectorArgs.SalesOrderNumberTo);
                sqlQuery.AddParameter("par13", morSelectorArgs.CardCodeFrom);
                sqlQuery.AddParameter("par14", morSelectorArgs.CardCodeTo);
                sqlQuery.AddParameter("par15", morSelectorArgs.ResourceCodeFrom);
                sqlQuery.AddParameter("par16", morSelectorArgs.ResourceCodeTo);
                sqlQuery.AddParameter("par17", morSelectorArgs.ResourceGroup);
                sqlQuery.AddParameter("par18", morSelectorArgs.ItemCodePart1From);
                sqlQuery.AddParameter("par19", morSelectorArgs.ItemCodePart1To);
                sqlQuery.AddParameter("par20", morSelectorArgs.ItemGroupCodesPart1);
                sqlQuery.AddParameter("par21", morSelectorArgs.Warehouses);
                sqlQuery.AddParameter("par22", morSelectorArgs.Statuses);
                sqlQuery.AddParameter("par23", morSelectorArgs.Series);
                sqlQuery.AddParameter("par24", udfString);
                sqlQuery.AddParameter("par25", notScheduledTranslatedString);
                sqlQuery.AddParameter("par26", scheduledTranslatedString);
                sqlQuery.AddParameter("par27", startedTranslatedString);
                sqlQuery.AddParameter("par28", releasedTranslatedString);
                sqlQuery.AddParameter("par29", finishedTranslatedString);
                sqlQuery.AddParameter("par30", closedTranslatedString);
                sqlQuery.AddParameter("par31", morSelectorArgs.ItemsProps);
                
                var preparedSql = sqlQuery.GetPreparedSQL();
                // The prepared statement is run once and must return a TableName field; the rows
                // are then read from that table with a plain SELECT *, its name wrapped in double
                // quotes.
                var tableName = CreateMorSelectorTable(preparedSql);
                recordset = new SAPRecordset(String.Empty);
                recordset.DoQuery(String.Format(@"SELECT * FROM ""{0}""", tableName));
                string output = string.Empty;
                // GetFixedXML in data mode gives the recordset as DI XML; removing the namespace
                // declaration from the root leaves unqualified element names for the converter and
                // the stylesheet. Only that exact root tag text is replaced.
                string morString = recordset.origRec.GetFixedXML(RecordsetXMLModeEnum.rxmData);
                morString = morString.Replace(@"<Recordset xmlns=""http://www.sap.com/SBO/SDK/DI"">", "<Recordset>");
                pbm.SetValue(2);
                // isEmpty only drives the warning shown in finally; an empty result is still
                // transformed and loaded, clearing the grid.
                if (recordset.RecordCount == 0)
                    isEmpty = true;
                var converter = new TimeValueConverter(morString);
                converter.ConvertTimeValues();
                var released = form.DataSources.UserDataSources.Item("released").Value == "Y" ? true : false;
                var finished = form.DataSources.UserDataSources.Item("finished").Value == "Y" ? true : false;
                var scheduled = form.DataSources.UserDataSources.Item("scheduled").Value == "Y" ? true : false;
                var notScheduled = form.DataSources.UserDataSources.Item("ntSchduled").Value == "Y" ? true : false;
                var started = form.DataSources.UserDataSources.Item("started").Value == "Y" ? true : false;
                // Same eighteen combinations, in the same order, as the caption chain in
                // OnItemPressedAfter; the index chooses the outStat entries in SetComboBox. A
                // value of -1 skips the transform and grid set-up, leaving the grid as it was.
                int conditions = -1;
                if (!released && !finished && !scheduled && !notScheduled && started)
                    conditions = 0;
                else if (released && !finished && !scheduled && !notScheduled && !started)
                    conditions = 1;
                else if (!released && !finished && !scheduled && notScheduled && !started)
                    conditions = 2;
                else if (!released && !finished && scheduled && !notScheduled && !started)
                    conditions = 3;
                else if (!released && finished && !scheduled && !notScheduled && !started)
                    conditions = 4;
                else if (released && !finished && !scheduled && !notScheduled && started)
                    conditions = 5;
                else if (!released && !finished && !scheduled && notScheduled && started)
                    conditions = 6;
                else if (!released && !finished && scheduled && !notScheduled && started)
                    conditions = 7;
                else if (!released && finished && !scheduled && !notScheduled && started)
                    conditions = 8;
                else if (released && !finished && !scheduled && notScheduled && !started)
                    conditions = 9;
                else if (released && !finished && scheduled && !notScheduled && !started)
                    conditions = 10;
                else if (released && finished && !scheduled && !notScheduled && !started)
                    conditions = 11;
                else if (!released && !finished && scheduled && notScheduled && !started)
                    conditions = 12;
                else if (released && !finished && !scheduled && notScheduled && started)
                    conditions = 13;
                else if (released && !finished && scheduled && !notScheduled && started)
                    conditions = 14;
                else if (!released && !finished && scheduled && notScheduled && started)
                    conditions = 15;
                else if (released && !finished && scheduled && notScheduled && !started)
                    conditions = 16;
                else if (released && !finished && scheduled && notScheduled && started)
                    conditions = 17;
                if (conditions != -1)
                {
                    pbm.SetValue(3);
                    // The converter's output is transformed with the XSLT loaded from xslFilePath;
                    // the reader and writers are disposed by their using blocks before the output
                    // string is used.
                    using (var stringReader = new System.IO.StringReader(converter.GetConverterString()))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(stringReader))
                        {
                            using (StringWriter stringWriter = new StringWriter())
                            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                            {
                                var xslTransform = new System.Xml.Xsl.XslCompiledTransform();
                                xslTransform.Load(xslFilePath);
                                xslTransform.Transform(xmlReader, xmlWriter);
                                output = stringWriter.ToString();
                            }
                        }
                    }
                    Grid morDataGrid = form.Items.Item("morOrdrs").Specific as Grid;

                    // The three planned and required date columns are cleaned by
                    // XmlHelper.RemoveDatesBelow1899 before the XML reaches the grid.
                    XmlHelper.RemoveDatesBelow1899(ref output, new List<string>(){ "U_PlannedEndDate",
                        "U_PlannedStartDate",
                        "U_RequiredDate"
                    });
                    // Set-up order after loading: editability and checkbox types, ticking all
                    // Close cells, hiding columns, translating captions, filling outStat and
                    // hiding the price. SetComboBox selects index 0, which the Next handler then
                    // reads.
                    morDataGrid.DataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, output);
                    SetGridState(morDataGrid);
                    SetCellState(morDataGrid);
                    pbm.SetValue(4);
                    SetCellVisible(morDataGrid);
                    SetGridColumnTranslation(morDataGrid);
                    SetComboBox(form, conditions);
                    InitializePriceColumnByPermission(morDataGrid);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                if (pbm != null)
                {
                    pbm.Stop();
                    pbm.Dispose();
                }
                recordset?.Dispose();
                // finally always makes the form visible and unfreezes it, even after an error; the
                // empty-result warning is shown after the unfreeze.
                form.Visible = true;
                form.Freeze(false);
                if (isEmpty)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        Translation.GetTranslatedMessage("DORBEFEN_NoDataToLoadMessage"),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        /// <summary>
        /// Called last while loading, after the grid holds its columns, so U_Price exists; any
        /// authorization other than No leaves the column as it is.
        /// </summary>
        private void InitializePriceColumnByPermission(Grid morDataGrid)
        {
            // Users whose authorization for DORBEFEN_MorOthersPrice is No have the price column
            // hidden.
            if (CylaLia.ProcessForce.API.Tools.AuthorizationUtils.GetAuthorizationType(string.Empty,
                    ConnectionHolder.GetCompany().UserSignature,
                    "DORBEFEN_MorOthersPrice") ==
                CylaLia.ProcessForce.API.Tools.AuthorizationType.No)
            {
                var columns = morDataGrid.Columns;
                var priceColumn = columns.Item("U_Price");
                try
                {
                    priceColumn.Visible = false;
                }
                finally
                {
                    Memory.ReleaseComObject(priceColumn, columns);
                }
            }
        }

        /// <summary>
        /// Clears outStat and fills it with the target statuses allowed for the condition index.
        /// Keys are the English names the Run step switches on and the descriptions are translated,
        /// so for example condition 1, released only, offers NotScheduled, Scheduled, Finished and
        /// Started. Only the descriptions are shown in the combo.
        /// </summary>
        private void SetComboBox(Form form, int conditions)
        {
            ComboBox comboBox = form.Items.Item("outStat").Specific as ComboBox;
            while (comboBox.ValidValues.Count > 0)
                comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);

            switch (conditions)
            {
                case 0: // FIC -> FI, CL
                {
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    break;
                }
                case 1: // FC RSIN -> NS, SC, FI, ST
                {
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                }
                case 2: // FC NSRIN -> SC, FI, RL
                {
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                }
                case 3: // FC NSCIN -> NS, FI, RL
                {
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                }
                case 4: // FC NSCIR -> CL, ST
                {
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                }
                // Eight mixed selections may only move to Finished: started together with one or
                // two of released, scheduled and not scheduled, released with both scheduled
                // flags, and all four of these together.
                case 5:
                case 6:
                case 7:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                {
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    break;
                }
                case 9: //Finished, Scheduled
                {
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    break;
                }
                case 10: //Finished, NotScheduled
                {
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    break;
                }
                case 12: //Finished, Released
                {
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                }
                case 11: //Started
                {
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                }
                case 8: //Closed
                {
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    break;
                }
            }
            // The first entry is selected by index, so the order of the Add calls decides the
            // default; in cases 4 and 8 that is Closed, which makes the Next handler prefill close
            // dates.
            comboBox.Select(0, BoSearchKey.psk_Index);
            comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// UDF names U_A and U_B give ,t1."U_A",t1."U_B"; the leading comma lets the list follow
        /// existing select columns, and with no UDFs the result is "". The t1 alias is written into
        /// each name, so the resource SQL must use that alias.
        /// </summary>
        private string GetUdfCollection(IManufacturingOrder mor)
        {
            StringBuilder collection = new StringBuilder();
            var udfManager = mor.UDFItems;
            var udfNameCollection = udfManager.getUDFNames();
            foreach (string udfName in udfNameCollection)
                collection.AppendFormat(",t1.\"{0}\"", udfName);

            if (collection.Length > 0)
                return collection.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Runs the prepared query and reads TableName at the recordset's current row; the
        /// recordset is disposed by the using block before the name is returned.
        /// </summary>
        private string CreateMorSelectorTable(string query)
        {
            string tableName = string.Empty;
            using (var recordset = QueryManager.CreateSAPRecordset(""))
            {
                recordset.DoQuery(query);
                tableName = recordset.Fields.Item("TableName").Value;
            }
            return tableName;
        }

        /// <summary>
        /// Makes every column read-only except Close and Finish, which become checkboxes, hides
        /// RowsHeader and strips "U_" from captions. FixColumnNames changes captions only, so later
        /// lookups by UniqueID still use the U_ names.
        /// </summary>
        private static void SetGridState(Grid morDataGrid)
        {
            List<string> exceptColumns = new List<string>()
            {
                "Close",
                "Finish"
            };
            SetAllColumnsEditable(morDataGrid, false, exceptColumns);
            SetColumnType(morDataGrid.Columns.Item("Close"), BoGridColumnType.gct_CheckBox);
            SetColumnType(morDataGrid.Columns.Item("Finish"), BoGridColumnType.gct_CheckBox);
            SetColumnVisible(morDataGrid.Columns.Item("RowsHeader"), false);
            FixColumnNames(morDataGrid, "U_");
        }

        /// <summary>
        /// Ticks every Close cell "Y" one at a time through its DataCell; the U_DflCbMor default
        /// applied afterwards in the Next handler can overwrite these ticks.
        /// </summary>
        private void SetCellState(Grid morDataGrid)
        {
            var morDataTable = morDataGrid.DataTable;
            var closed = GetColumn(morDataTable, "Close");
            var finished = GetColumn(morDataTable, "Finish");
            var commonSettings = morDataGrid.CommonSetting;
            var rows = closed.Count;
            for (int i = 0; i < rows; i++)
            {
                SetCellCheckStatus(closed.Item(i), "Y");
            }
        }

        /// <summary>
        /// Hides each column whose UniqueID is in nonVisibleFieldsList by comparing every column
        /// with all nineteen names; hidden columns keep their data.
        /// </summary>
        private void SetCellVisible(Grid morDataGrid)
        {
            foreach (GridColumn col in morDataGrid.Columns)
            {
                foreach (var s in nonVisibleFieldsList)
                {
                    if (col.UniqueID.Equals(s))
                        col.Visible = false;
                }
            }
        }

        /// <summary>
        /// Sets a translated caption for each column whose UniqueID is in
        /// columnNameToTranslationMessageMapping; a result beginning with "Translation" is not
        /// applied, so the caption stays as it was.
        /// </summary>
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            foreach (GridColumn col in whsGrid.Columns)
            {
                var uid = col.UniqueID;
                if (TryGetValue(uid))
                {
                    string s = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uid]);
                    if (!s.StartsWith("Translation"))
                        col.TitleObject.Caption = s;
                }
            }
        }

        /// <summary>
        /// The as cast yields null for a column that is not an EditTextColumn, so the assignment
        /// then throws NullReferenceException.
        /// </summary>
        private static void SetColumnLinkedButton(GridColumn gridColumn, string objectType)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = objectType;
        }

        private static void SetColumnVisible(GridColumn rowsHeaderColumn, bool isVisible)
        {
            rowsHeaderColumn.Visible = isVisible;
        }

        private static void SetColumnType(GridColumn column, BoGridColumnType gridColumnType)
        {
            column.Type = gridColumnType;
        }

        /// <summary>
        /// Exceptions are matched by exact UniqueID, and excepted columns keep whatever editability
        /// they already had.
        /// </summary>
        private static void SetAllColumnsEditable(Grid morDataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (GridColumn col in morDataGrid.Columns)
            {
                string colUid = col.UniqueID;
                if (exceptColumns.Contains(colUid))
                    continue;
                SetColumnEditable(col, isEditable);
            }
        }

        private static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        /// <summary>
        /// Strips the prefix from column captions: "U_ItemCode" becomes "ItemCode", and captions
        /// without the prefix are left alone. A caption equal to the prefix alone leaves nothing
        /// after Skip, and Aggregate throws InvalidOperationException on an empty sequence.
        /// </summary>
        private static void FixColumnNames(Grid morDataGrid, string sequenceToRemove)
        {
            var columnsCount = morDataGrid.Columns.Count;
            var morDataTable = morDataGrid.DataTable;
            string remainedValue = String.Empty;
            for (int i = 0; i < columnsCount; i++)
            {
                GridColumn col = morDataGrid.Columns.Item(i);
                string colUniqueId = col.TitleObject.Caption;
                if (colUniqueId.StartsWith(sequenceToRemove))
                {
                    remainedValue =
                        colUniqueId
                            .Skip(
                                sequenceToRemove.Length)
                            .Select(x => x.ToString())
                            .Aggregate((x, y) => x + y);
                    col.TitleObject.Caption = remainedValue;
                }
            }
        }

        private static DataCells GetColumn(DataTable dt, string columnUid)
        {
            return dt.Columns.Item(columnUid).Cells;
        }

        private void SetCellCheckStatus(DataCell dataCell, string status)
        {
            dataCell.Value = status;
        }

        #region COLUMN_TRANSLATION_DATA

        /// <summary>
        /// Columns hidden in the order grid; they stay in morDT, so DocEntry, for example, is still
        /// read by the DocNum link and by Run.
        /// </summary>
        static List<string> nonVisibleFieldsList = new List<string>()
        {
            "DocEntry","Period","Instance","Series",
            "Handwrtten","Canceled","Object",
            "LogInst","UserSign","Transfered","Status",
            "CreateDate","CreateTime","UpdateDate","UpdateTime",
            "DataSource","Type", "U_PFVersion","U_PFDBVersion"

        };

        /// <summary>
        /// Keys are grid column UniqueIDs and values translation keys; Status and U_Status share
        /// one key, as do Series and U_Series. Only columns listed here get translated captions.
        /// </summary>
        static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            ["Finish"] = "CloseManufacturingOrderFinishColumn",
            ["StatusName"] = "CloseManufacturingOrderStatusNameColumn",
            ["DocEntry"] = "CloseManufacturingOrderDocEntryColumn",
            ["DocNum"] = "CloseManufacturingOrderDocNumColumn",
            ["Period"] = "CloseManufacturingOrderPeriodColumn",
            ["Instance"] = "CloseManufacturingOrderInstanceColumn",
            ["Series"] = "CloseManufacturingOrderSeriesColumn",
            ["Handwrtten"] = "CloseManufacturingOrderHandwrttenColumn",
            ["Canceled"] = "CloseManufacturingOrderCanceledColumn",
            ["Object"] = "CloseManufacturingOrderObjectColumn",
            ["LogInst"] = "CloseManufacturingOrderLogInstColumn",
            ["UserSign"] = "CloseManufacturingOrderUserSignColumn",
            ["Transfered"] = "CloseManufacturingOrderTransferedColumn",
            ["Status"] = "CloseManufacturingOrderStatusColumn",
            ["CreateDate"] = "CloseManufacturingOrderCreateDateColumn",
            ["CreateTime"] = "CloseManufacturingOrderCreateTimeColumn",
            ["UpdateDate"] = "CloseManufacturingOrderUpdateDateColumn",
            ["UpdateTime"] = "CloseManufacturingOrderUpdateTimeColumn",
            ["DataSource"] = "CloseManufacturingOrderDataSourceColumn",
            ["Type"] = "CloseManufacturingOrderTypeColumn",
            ["U_ItemCode"] = "CloseManufacturingOrderItemCodeColumn",
            ["U_Description"] = "CloseManufacturingOrderDescriptionColumn",
            ["U_Status"] = "CloseManufacturingOrderStatusColumn",
            ["U_Revision"] = "CloseManufacturingOrderRevisionColumn",
            ["U_Quantity"] = "CloseManufacturingOrderQuantityColumn",
            ["U_ActualQty"] = "CloseManufacturingOrderActualQtyColumn",
            ["U_InventoryUoM"] = "CloseManufacturingOrderInventoryUoMColumn",
            ["U_RequiredDate"] = "CloseManufacturingOrderRequiredDateColumn",
            ["U_PlannedStartDate"] = "CloseManufacturingOrderPlannedStartDateColumn",
            ["U_PlannedEndDate"] = "CloseManufacturingOrderPlannedEndDateColumn",
            ["U_Priority"] = "CloseManufacturingOrderPriorityColumn",
            ["U_SchedulingMtd"] = "CloseManufacturingOrderSchedulingMtdColumn",
            ["U_Warehouse"] = "CloseManufacturingOrderWarehouseColumn",
            ["U_Factor"] = "CloseManufacturingOrderFactorColumn",
            ["U_Series"] = "CloseManufacturingOrderSeriesColumn",
            ["U_BOMCode"] = "CloseManufacturingOrderBOMCodeColumn",
            ["U_RtgCode"] = "CloseManufacturingOrderRtgCodeolumn",
            ["U_OcrCode"] = "CloseManufacturingOrderOcrCodeColumn",
            ["U_OcrCode2"] = "CloseManufacturingOrderOcrCode2Column",
            ["U_OcrCode3"] = "CloseManufacturingOrderOcrCode3Column",
            ["U_OcrCode4"] = "CloseManufacturingOrderOcrCode4Column",
            ["U_OcrCode5"] = "CloseManufacturingOrderOcrCode5Column",
            ["U_Project"] = "CloseManufacturingOrderProjectColumn",
            ["U_PFVersion"] = "CloseManufacturingOrderPFVersionColumn",
            ["U_PFDBVersion"] = "CloseManufacturingOrderPFDBVersionColumn",
            ["U_Remarks"] = "CloseManufacturingOrderRemarksColumn",
            ["U_Price"] = "CloseManufacturingOrderPriceColumn",
            ["U_AbsManTime"] = "CloseManufacturingOrderAbsManTimeColumn"
        };

        /// <summary>
        /// Checks only that the key exists; the caller then indexes the dictionary itself.
        /// </summary>
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }
        #endregion

        #region HELP_FUNC_METHODS

        /// <summary>
        /// Works on the application's active form rather than the event's form, and does nothing
        /// when that form is of another type, so the header press takes effect only while this
        /// wizard is active.
        /// </summary>
        private void FillColumnRows(string columnUid, string value)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            if (form.TypeEx != "DORBEFEN_DocStaChaWiz")
                return;
            form.Freeze(true);
            try
            {
                var docsItems = form.Items.Item("morOrdrs");
                var docsGrid = docsItems.Specific as Grid;
                var rowsCount = docsGrid.Rows.Count;
                var dt = docsGrid.DataTable;
                FastChechAll(dt, columnUid, value, rowsCount);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rewrites one column in a single serialize and reload round trip instead of one SetValue
        /// per row: every element named ColumnUid whose text equals the column gets its parent's
        /// Value child set, which SetElementValue creates if absent. For "Close" and "N" every
        /// row's Close cell becomes "N".
        /// </summary>
        private void FastChechAll(DataTable dt, string columnUID, string value, int countRows)
        {
            var xml = System.Xml.Linq.XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));
            foreach (var elmnt in xml.Descendants().Where(p => p.Name == "ColumnUid" && p.Value == columnUID))
            {
                elmnt.Parent.SetElementValue("Value", value);
            }
            String str = xml.ToString();
            dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, str);
        }

        #endregion

        /// <summary>
        /// Sets selectAll to true again, matching its initializer, so a new handler's first Close
        /// header press clears the rows.
        /// </summary>
        public DocumentStatusChangeWizzardEventHandler()
        {
            selectAll = true;
        }
    }
}
