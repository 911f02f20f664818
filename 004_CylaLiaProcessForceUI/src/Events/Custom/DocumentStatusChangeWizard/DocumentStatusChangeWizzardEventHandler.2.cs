/*
 * Drives a three-pane wizard that changes the status of manufacturing orders in bulk, for forms of
 * type "DORBEFEN_DocStaChaWiz". Pane 1 collects selection criteria and five status checkboxes.
 * Each checkbox press re-validates the combination and sets wrongSelection. Next stores a
 * MORSelectorArguments built by GetSelectionArgs in FormDataHolder;
 * GetDataForDataTableInSecondStep reads it back, runs a generated query, loads the "morDT" grid
 * and fills the "outStat" combo with the target statuses allowed for that combination. On pane 2,
 * Run reads the ticked rows, may ask for confirmation, updates each order through one of two
 * paths, and writes one result row per order into "resultsDT". Link presses open related
 * documents, and the static selectAll flag drives the Close column's select-all toggle.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Resources.MORSelector;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.MORSelector;
using CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Events.XMLData;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria;


using SAPbouiCOM;




using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using Grid = SAPbouiCOM.Grid;
using DataTable = SAPbouiCOM.DataTable;
using StaticText = SAPbouiCOM.StaticText;

namespace CylaLia.ProcessForce.UI.Events.Custom.DocumentStatusChangeWizard
{
    [EnableEvent("DORBEFEN_DocStaChaWiz")]
    public partial class DocumentStatusChangeWizzardEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Grid column UIDs hidden by SetCellVisible after the order grid is loaded. A column is
        /// hidden only when its UniqueID matches an entry exactly, so a renamed or differently
        /// cased column stays visible.
        /// </summary>
        private static readonly List<string> nonVisibleFieldsList = new List<string>()
        {
            "DocEntry",    "Period",    "Instance",    "Series",    "Handwrtten",    "Canceled",    "Object",    "LogInst",
            "UserSign",    "Transfered",    "Status",    "CreateDate",    "CreateTime",    "UpdateDate",
            "UpdateTime",    "DataSource",    "Type",    "U_PFVersion",    "U_PFDBVersion"
        };

        /// <summary>
        /// Maps grid column UIDs to translation message keys for SetGridColumnTranslation. Columns
        /// missing from this map keep whatever caption FixColumnNames left them. Several UIDs share
        /// one key, for example "Status" and "U_Status", and "Series" and "U_Series", so those
        /// pairs end up with the same caption.
        /// </summary>
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping =
            new Dictionary<string, string>()
            {
                {"Finish","CloseManufacturingOrderFinishColumn"},{"StatusName","CloseManufacturingOrderStatusNameColumn"},
                {"DocEntry","CloseManufacturingOrderDocEntryColumn"},{"DocNum","CloseManufacturingOrderDocNumColumn"},{"Period","CloseManufacturingOrderPeriodColumn"},
                {"Instance","CloseManufacturingOrderInstanceColumn"},{"Series","CloseManufacturingOrderSeriesColumn"},{"Handwrtten","CloseManufacturingOrderHandwrttenColumn"},
                {"Canceled","CloseManufacturingOrderCanceledColumn"},{"Object","CloseManufacturingOrderObjectColumn"},{"LogInst","CloseManufacturingOrderLogInstColumn"},
                {"UserSign","CloseManufacturingOrderUserSignColumn"},{"Transfered","CloseManufacturingOrderTransferedColumn"},{"Status","CloseManufacturingOrderStatusColumn"},
                {"CreateDate","CloseManufacturingOrderCreateDateColumn"},{"CreateTime","CloseManufacturingOrderCreateTimeColumn"},{"UpdateDate","CloseManufacturingOrderUpdateDateColumn"},
                {"UpdateTime","CloseManufacturingOrderUpdateTimeColumn"},{"DataSource","CloseManufacturingOrderDataSourceColumn"},{"Type","CloseManufacturingOrderTypeColumn"},
                {"U_ItemCode","CloseManufacturingOrderItemCodeColumn"},{"U_Description","CloseManufacturingOrderDescriptionColumn"},{"U_Status","CloseManufacturingOrderStatusColumn"},
                {"U_Revision","CloseManufacturingOrderRevisionColumn"},{"U_Quantity","CloseManufacturingOrderQuantityColumn"},{"U_ActualQty","CloseManufacturingOrderActualQtyColumn"},
                {"U_InventoryUoM","CloseManufacturingOrderInventoryUoMColumn"},{"U_RequiredDate","CloseManufacturingOrderRequiredDateColumn"},{"U_PlannedStartDate","CloseManufacturingOrderPlannedStartDateColumn"},
                {"U_PlannedEndDate","CloseManufacturingOrderPlannedEndDateColumn"},{"U_Priority","CloseManufacturingOrderPriorityColumn"},{"U_SchedulingMtd","CloseManufacturingOrderSchedulingMtdColumn"},
                {"U_Warehouse","CloseManufacturingOrderWarehouseColumn"},{"U_Factor","CloseManufacturingOrderFactorColumn"},{"U_Series","CloseManufacturingOrderSeriesColumn"},
                {"U_BOMCode","CloseManufacturingOrderBOMCodeColumn"},{"U_RtgCode","CloseManufacturingOrderRtgCodeolumn"},{"U_OcrCode","CloseManufacturingOrderOcrCodeColumn"},
                {"U_OcrCode2","CloseManufacturingOrderOcrCode2Column"},{"U_OcrCode3","CloseManufacturingOrderOcrCode3Column"},{"U_OcrCode4","CloseManufacturingOrderOcrCode4Column"},
                {"U_OcrCode5","CloseManufacturingOrderOcrCode5Column"},{"U_Project","CloseManufacturingOrderProjectColumn"},{"U_PFVersion","CloseManufacturingOrderPFVersionColumn"},
                {"U_PFDBVersion","CloseManufacturingOrderPFDBVersionColumn"},{"U_Remarks","CloseManufacturingOrderRemarksColumn"},{"U_Price","CloseManufacturingOrderPriceColumn" },
                {"U_AbsManTime", "CloseManufacturingOrderAbsManTimeColumn" }
            };

        /// <summary>
        /// selectAll is static, so constructing any handler instance resets the header toggle for
        /// every instance back to its initial state.
        /// </summary>
        public DocumentStatusChangeWizzardEventHandler()
        {
            selectAll = true;
        }

        /// <summary>
        /// Only events whose FormTypeEx equals the wizard's type are passed on to the handlers
        /// below; the string must stay in step with the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DocStaChaWiz";
        }

        /// <summary>
        /// Runs before the platform handles a link-arrow press. Each branch matches one grid and
        /// column, opens the related form, and then calls SetBubbleEvent(false) so the platform
        /// does not also run its default link action. If anything throws first, the exception is
        /// swallowed and the default action still runs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //results DocNum
            if (itemEvent.ItemUID.Equals("results") && itemEvent.ColUID.Equals("DocNum"))
            {
                // The recordset from the DocNum lookup is released in finally, so it is freed even
                // when opening the form fails.
                CTRecordset rs = null;
                try
                {
                    string colName = itemEvent.ColUID;
                    int row = itemEvent.Row;
                    // The results grid holds DocNum but not DocEntry. The clicked cell's DocNum is
                    // therefore looked up in the order header table to get the key, for example
                    // DocNum 1045 -> WHERE DocNum = 1045 -> that order's DocEntry.
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("resultsDT")
                        .GetValue(colName, row);
                    QueryManager qManager = new QueryManager();
                    qManager.SimpleTableName = "@DORBEFEN_OMOR";
                    qManager.SetSimpleResultFields("DocEntry"
                        );
                    qManager.SetSimpleWhereFields("DocNum"
                        );
                    // The DocNum value is bound as the single where-field parameter. Only the
                    // recordset's current row is read, so a DocNum matching several orders opens
                    // just one of them.
                    rs = qManager.ExecuteSimpleParameters(String.Empty, dt);
                    var docEntry = rs.Fields.Item("DocEntry").Value;
                    // Opens the order form by key, converting the DocEntry value to text as the
                    // form opener expects.
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(),
                        ObjectTypes.ManufacturingOrders);
                    // Bubbling is cancelled only after the form has opened, so a failed lookup
                    // falls back to the default link action.
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (rs != null) rs.CleanMemory();
                }

                return;
            }

            //mor DocNum
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("DocNum"))
            {
                CTRecordset rs = null;
                try
                {
                    int row = itemEvent.Row;
                    // The "morDT" table carries DocEntry on every row, so this branch opens the
                    // order straight from the row, with no query.
                    var docEntry = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT")
                        .GetValue("DocEntry", row);

                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(),
                        ObjectTypes.ManufacturingOrders);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (rs != null) rs.CleanMemory();
                }

                return;
            }

            //mor Revision
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_Revision"))
            {
                CTRecordset rs = null;
                try
                {
                    int row = itemEvent.Row;
                    // A press on the Revision link opens the item details for the row's item code.
                    var itemCode = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT")
                        .GetValue("U_ItemCode", row);

                    FormOpener.OpenItemDetails(itemCode);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (rs != null) rs.CleanMemory();
                }

                return;
            }

            //mor Routing
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_RtgCode"))
            {
                CTRecordset rs = null;
                try
                {
                    int row = itemEvent.Row;
                    // A press on the Routing link opens the technology form for the row's item
                    // code and revision pair. Both values come from the same "morDT" row.
                    var mfDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT");
                    var itemCode = mfDataTable.GetValue("U_ItemCode", row);
                    var revision = mfDataTable.GetValue("U_Revision", row);

                    FormOpener.OpenBillOfMaterialsTechnology(itemCode, revision);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (rs != null) rs.CleanMemory();
                }

                return;
            }

            //mor BoM
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.ColUID.Equals("U_ItemCode"))
            {
                CTRecordset rs = null;
                try
                {
                    int row = itemEvent.Row;
                    // A press on the item code link opens the bill of materials for the row's item
                    // code and revision, not the item master.
                    var mfDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT");
                    var itemCode = mfDataTable.GetValue("U_ItemCode", row);
                    var revision = mfDataTable.GetValue("U_Revision", row);

                    FormOpener.OpenBillOfMaterials(itemCode, revision);
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (rs != null) rs.CleanMemory();
                }

                return;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after a choose-from-list selection and copies the chosen value into the user
            // data source bound to the item that opened the list.
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            // There is nothing to copy when the event carries no CFL data or no selected rows, for
            // example when the list was closed without a choice.
            if (cflEvent == null) return;
            var cfl_SelectedObjects = cflEvent.SelectedObjects;
            if (cfl_SelectedObjects == null) return;
            // The database field to read is found from the triggering item UID through
            // MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping. Only row 0 of the
            // selection is used, so a multi-row pick keeps just the first value.
            var newValueObject = cfl_SelectedObjects.GetValue(MORSelectorSelectionCriteriaForm.ItemUidToDbFieldMapping[cflEvent.ItemUID], 0);

            // Strings are assigned as they are. Any other type goes through ToString, for example
            // an int 42 becomes "42".
            switch (newValueObject.GetType().ToString())
            {
                case "System.String":
                    form.DataSources.UserDataSources.Item(cflEvent.ItemUID).ValueEx = (string) newValueObject;
                    break;
                default:
                    form.DataSources.UserDataSources.Item(cflEvent.ItemUID).ValueEx = newValueObject.ToString();
                    break;
            }
        }

        /// <summary>
        /// Runs after item presses: status checkbox toggles, a press on the Close column header,
        /// the filter button and the item properties button. The checks are independent ifs, not
        /// else-ifs.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Any of the five status checkboxes recomputes the "AvStatVal" hint, which lists the
            // target statuses the current combination allows, and sets wrongSelection, which the
            // Next button checks on pane 1.
            if (itemEvent.ItemUID == "relChck" || itemEvent.ItemUID == "finChck" || itemEvent.ItemUID == "schChck" || itemEvent.ItemUID == "nSchChck" || itemEvent.ItemUID == "startChck")
            {
                try
                {
                    // Freezing stops redraws while the label changes, and the finally block always
                    // unfreezes, even when reading a data source throws.
                    form.Freeze(true);
                    var staticText = form.Items.Item("AvStatVal").Specific as StaticText;
                    // Each flag is true only when its data source holds exactly "Y"; any other
                    // value counts as unticked.
                    var isReleased = itemEvent.CurrentForm.DataSources.UserDataSources.Item("released").Value == "Y";
                    var isFinished = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finished").Value == "Y";
                    var isScheduled = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scheduled").Value == "Y";
                    var isNotScheduled = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ntSchduled").Value == "Y";
                    var isStarted = itemEvent.CurrentForm.DataSources.UserDataSources.Item("started").Value == "Y";

                    // The state is reset to valid first, so only the final else can mark the
                    // selection as wrong.
                    wrongSelection = false;
                    staticText.Caption = "";
                    // Setting ForeColor to -1 clears the warning color the final else branch may
                    // have set on an earlier press.
                    staticText.Item.ForeColor = -1;

                    // The chain lists 18 accepted combinations of released, finished, scheduled,
                    // not scheduled and started, each matched exactly. The same 18 are numbered 0
                    // to 17, in this order, in GetDataForDataTableInSecondStep and turned into
                    // combo entries by SetComboBox, so adding a combination means changing all
                    // three places. For example, only started ticked shows "finished, closed",
                    // which is case 0.
                    if (!isReleased && !isFinished && !isScheduled && !isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished, closed";
                    }
                    else if (isReleased && !isFinished && !isScheduled && !isNotScheduled && !isStarted)
                    {
                        // Released alone offers the widest choice of four targets, the same set
                        // SetComboBox adds for case 1.
                        staticText.Caption = "started, not scheduled, scheduled, finished";
                    }
                    else if (!isReleased && !isFinished && !isScheduled && isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "scheduled, released, finished";
                    }
                    else if (!isReleased && !isFinished && isScheduled && !isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "notScheduled, released, finished";
                    }
                    else if (!isReleased && isFinished && !isScheduled && !isNotScheduled && !isStarted)
                    {
                        // Finished alone allows only "closed" or "started", matching case 4 in
                        // SetComboBox.
                        staticText.Caption = "closed, started";
                    }
                    else if (isReleased && !isFinished && !isScheduled && !isNotScheduled && isStarted)
                    {
                        // Once started is combined with another open status, only "finished" is
                        // offered. This matches the shared Finished-only branch in SetComboBox.
                        staticText.Caption = "finished";
                    }
                    else if (!isReleased && !isFinished && !isScheduled && isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (!isReleased && !isFinished && isScheduled && !isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (!isReleased && isFinished && !isScheduled && !isNotScheduled && isStarted)
                    {
                        // Finished together with started offers "closed" only, matching case 8.
                        staticText.Caption = "closed";
                    }
                    else if (isReleased && !isFinished && !isScheduled && isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "scheduled, finished";
                    }
                    else if (isReleased && !isFinished && isScheduled && !isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "not scheduled, finished";
                    }
                    else if (isReleased && isFinished && !isScheduled && !isNotScheduled && !isStarted)
                    {
                        // Released together with finished offers "started" only, matching case 11.
                        staticText.Caption = "started";
                    }
                    else if (!isReleased && !isFinished && isScheduled && isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "released, finished";
                    }
                    else if (isReleased && !isFinished && !isScheduled && isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (isReleased && !isFinished && isScheduled && !isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (!isReleased && !isFinished && isScheduled && isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (isReleased && !isFinished && isScheduled && isNotScheduled && !isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else if (isReleased && !isFinished && isScheduled && isNotScheduled && isStarted)
                    {
                        staticText.Caption = "finished";
                    }
                    else
                    {
                        // Every other combination lands here, including no box ticked and finished
                        // mixed with scheduled or not scheduled. wrongSelection then makes Next
                        // refuse to leave pane 1.
                        wrongSelection = true;
                        // Colors the hint in a warning color so it stands out from the
                        // valid-combination captions.
                        staticText.Item.ForeColor = 0x2634FF;
                        staticText.Caption = "select correct combination of checkboxes";
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // A press on the Close column header (Row -1) sets every row's Close checkbox. Trace:
            // selectAll starts true, so the first press writes "N" to all rows and flips the flag
            // to false; the next press writes "Y" and flips it back. This fits SetCellState, which
            // ticks every row "Y" when the grid loads, so the first header press unticks all rows.
            if (itemEvent.ItemUID.Equals("morOrdrs") && itemEvent.Row == -1 && itemEvent.ColUID.Equals("Close"))
            {
                if (selectAll)
                {
                    selectAll = !selectAll;
                    FillColumnRows(itemEvent.ColUID, "N");
                }
                else
                {
                    FillColumnRows(itemEvent.ColUID, "Y");
                    selectAll = !selectAll;
                }
            }

            // The filter button switches its caption between "Filtering" and "Disable filter" and
            // disables the orders grid. It then activates menu "4870" and records this form's UID
            // under "triggerForm" on the form that is active afterwards.
            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var itemForm = itemEvent.CurrentForm;
                    var filteringItem = itemForm.Items.Item("EnableFilt");
                    // The button caption is the only state for filtering, and it is compared as a
                    // literal, so a translated caption would break the toggle.
                    Button filteringButton = filteringItem.Specific as Button;
                    if (filteringButton.Caption == "Filtering")
                        {filteringButton.Caption = "Disable filter";}
                    else
                        {filteringButton.Caption = "Filtering";}

                    // Clicking "emptyCfl" moves focus away from the orders grid before its Enabled
                    // flag is changed, and again afterwards.
                    var emptyCfl = itemForm.Items.Item("emptyCfl");
                    emptyCfl.Click();

                    var itemMor = itemForm.Items.Item("morOrdrs");
                    itemMor.Enabled = false;
                    emptyCfl.Click();
                    ConnectionHolder.Application.ActivateMenuItem("4870");
                    // ActiveForm is read after ActivateMenuItem, so the resource is keyed by the
                    // UID of the form the menu brought up. That form can then find the wizard
                    // through "triggerForm".
                    FormDataHolder.SetResource(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "triggerForm", itemForm.UniqueID);
                    // The grid is enabled again only when the caption is back to "Filtering", that
                    // is, when filtering has just been switched off.
                    if (filteringButton.Caption == "Filtering") {itemMor.Enabled = true;}
                }
                catch (Exception)
                {
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            // Opens the item properties form and binds its UID to this form through
            // ItemPropertiesDataTransferer. On Next, GetSqlQuery(FormUID, true) can then return
            // the chosen properties as an SQL fragment.
            if (itemEvent.ItemUID.Equals("PrpsBtn"))
            {
                var oItemPropertiesForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                string itemPropertiesFormUID = oItemPropertiesForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, itemPropertiesFormUID);
                // The properties form is loaded with this form's type, so the data it shows is
                // tied to the wizard type rather than to this form instance.
                ItemPropertiesFormData.LoadData(oItemPropertiesForm, form.TypeEx);
            }
        }

        /// <summary>
        /// A double-click in the Select column of the warehouses grid sets every row from the state
        /// of row 0. If row 0 is not "Y", all rows become "Y"; otherwise all become "N". For
        /// example, rows Y, N, N all become N.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("wrhouses") &&
                itemEvent.ColUID.Equals("Select"))
            {
                var item = itemEvent.CurrentForm.Items.Item("wrhouses");
                Grid grid = item.Specific as Grid;
                bool isSelectedValue = grid.DataTable.GetValue("Select", 0) != "Y";
                // The loop covers every grid row, and each value is written through the grid's
                // DataTable so that GetWarehouseCollection later sees the change.
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    grid.DataTable.SetValue("Select", i, isSelectedValue ? "Y" : "N");
                }
            }
        }

        /// <summary>
        /// Runs after clicks and moves the wizard along. Cancel and Close close the form, Back
        /// returns to pane 1, and Next either goes from pane 1 to pane 2 or, on pane 2, runs the
        /// status change. The form's COM reference is released at the end of every click.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "CancBtn")
            {
                // Closing the form here still lets the code below run for this click; only the
                // final release acts on the closed form.
                form.Close();
            }
            else if (itemEvent.ItemUID == "BackBtn")
            {
                // Back returns to pane 1, disables Back, re-enables Next with its caption reset to
                // "Next", and empties the target combo and both data tables. Stale orders and
                // results therefore cannot carry over into the next pass.
                form.PaneLevel = 1;
                form.Freeze(true);
                var backBtn = form.Items.Item("BackBtn");
                var backBtnCaption = backBtn.Specific;

                var nextBtn = form.Items.Item("NextBtn");
                var nextBtnCaption = nextBtn.Specific;
                try
                {
                    backBtn.Enabled = false;
                    nextBtn.Enabled = true;
                    nextBtnCaption.Caption = "Next";
                    var comboBox = form.Items.Item("outStat").Specific as ComboBox;
                    // Removing index 0 until the count reaches zero empties the list whatever its
                    // size. SetComboBox does the same before it refills the list.
                    while (comboBox.ValidValues.Count > 0)
                    {
                        comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
                    }

                    // Clearing "resultsDT" means each run shows only its own outcomes, because the
                    // run only ever adds rows to it.
                    form.DataSources.DataTables.Item("morDT").Rows.Clear();
                    form.DataSources.DataTables.Item("resultsDT").Rows.Clear();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Releases the COM wrappers for both buttons and their specific objects
                    // whether or not the reset succeeded.
                    Memory.ReleaseComObject(backBtn, backBtnCaption, nextBtn, nextBtnCaption);
                    form.Freeze(false);
                }
            }

            if (itemEvent.ItemUID == "NextBtn")
            {
                // On pane 1, Next re-reads the five flags from their data sources rather than
                // trusting the hint label.
                if (form.PaneLevel == 1)
                {
                    var isReleased = itemEvent.CurrentForm.DataSources.UserDataSources.Item("released").Value == "Y";
                    var isFinished = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finished").Value == "Y";
                    var isScheduled = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scheduled").Value == "Y";
                    var isNotScheduled = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ntSchduled").Value == "Y";
                    var isStarted = itemEvent.CurrentForm.DataSources.UserDataSources.Item("started").Value == "Y";

                    // Both checks are needed. wrongSelection reflects the last checkbox press, and
                    // the explicit OR also rejects an empty selection even if no checkbox press
                    // has updated wrongSelection yet.
                    if (!wrongSelection && (isReleased || isFinished || isScheduled || isNotScheduled || isStarted))
                    {
                        //Next panel level
                        form.PaneLevel = 2;
                        // The pane changes before the buttons are touched, and Back becomes
                        // available at once while Next stays disabled until loading finishes.
                        var backBtn = form.Items.Item("BackBtn");
                        var backBtnCaption = backBtn.Specific;

                        var nextBtn = form.Items.Item("NextBtn");
                        var nextBtnCaption = nextBtn.Specific;
                        try
                        {
                            form.Freeze(true);
                            backBtn.Enabled = true;
                            nextBtn.Enabled = false;
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Only Back's wrappers are released here; nextBtn is still needed
                            // below and is released in the later finally.
                            Memory.ReleaseComObject(backBtn, backBtnCaption);
                            form.Freeze(false);
                        }

                        //Preparing MORSelectorArgs object
                        try
                        {
                            form.Freeze(true);
                            // The item-properties SQL fragment comes from the bound properties
                            // form. GetSelectionArgs prefixes its column names with a table alias.
                            string itemPropertiesQueryPart =
                                ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                            MORSelectorArguments moRs = GetSelectionArgs((itemEvent.CurrentForm),itemPropertiesQueryPart ); 
                            // The arguments are stored under the fixed form-type key rather than
                            // this form's UID. GetDataForDataTableInSecondStep reads them back
                            // from the same slot, so every open wizard reads and writes that one
                            // entry.
                            FormDataHolder.SetResource("DORBEFEN_DocStaChaWiz", "morSelector", moRs);

                            // Runs the order query and fills the grid and combo. Only after that
                            // does Next come back, now captioned "Run" for pane 2.
                            GetDataForDataTableInSecondStep(itemEvent);

                            nextBtn.Enabled = true;
                            nextBtnCaption.Caption = "Run";
                            // The configured default overrides the "Y" ticked by SetCellState for
                            // every row, whenever it is set and not "Y".
                            String option = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_CONFIG", "U_DflCbMor")?.ToString();
                            // For example, a configured default of "N" leaves every loaded row
                            // unticked, so the user must tick orders by hand before Run.
                            if (!String.IsNullOrEmpty(option) && option != "Y")
                            {
                                form.Freeze(true);
                                var morDT = form.DataSources.DataTables.Item("morDT");
                                for (int i = 0; i < morDT.Rows.Count; i++)
                                {
                                    morDT.SetValue("Close", i, option);
                                }
                                form.Freeze(false);
                            }
                            // SetComboBox preselects index 0. When that first entry is "Closed",
                            // for example when only finished was ticked, the close-date column
                            // becomes editable and every row is given the company's current date.
                            var req = (form.Items.Item("outStat").Specific as ComboBox);
                            if (req.Selected.Value == "Closed")
                            {
                                (itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid).Columns.Item("U_CloseDate").Editable = true;
                                var date = new DateTimeFormattingSapSettings();
                                var dateTime = ConnectionHolder.GetCompanyDateTime();
                                var dt2 = itemEvent.CurrentForm.DataSources.DataTables.Item("morDT");
                                for (int i = 0; i < dt2.Rows.Count; i++)
                                {
                                    dt2.SetValue("U_CloseDate", i, dateTime);
                                }
                            }

                        }
                        catch (Exception exc)
                        {
                            // Any failure while preparing pane 2 is registered and shown to the
                            // user, and the finally still releases Next and unfreezes the form.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(nextBtn, nextBtnCaption);
                            form.Freeze(false);
                        }
                    }
                    else
                    {
                        // Shown when the combination is invalid or no box is ticked; the wizard
                        // stays on pane 1.
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AtLeastOneCheckBoxIsRequired"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                else if (form.PaneLevel == 2)
                {
                    //Next panel level
                    form.PaneLevel = 3;
                    // Pane 3 is entered before the updates run, and Next stays disabled there
                    // whatever happens afterwards.
                    form.Freeze(true);
                    var nextBtn = form.Items.Item("NextBtn");
                    var nextBtnCaption = nextBtn.Specific;
                    ProgressBarManager pbMainBar = null;
                    try
                    {
                        nextBtn.Enabled = false;
                        var comboBox = form.Items.Item("outStat").Specific as ComboBox;
                        // The selected value is the untranslated key, such as "Closed", which the
                        // status switch in both change methods matches on.
                        var comboValue = comboBox.Selected.Value;
                        List<Tuple<string, string, string, DateTime>> morsToChange =
                            new List<Tuple<string, string, string, DateTime>>();
                        var dataset = form.DataSources.DataTables.Item("morDT");
                        // The rows are read by serializing "morDT" as data-only XML and loading it
                        // into a System.Data.DataSet, where ReadXml infers nested tables. The loop
                        // relies on that inferred shape: the rows of Tables[3], through
                        // Relations[0], give each row's cells in column order, and ItemArray[1] of
                        // a cell is its value.
                        var dataTableXML = dataset.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                        var tempXMLDocument = new XmlDocument();
                        tempXMLDocument.LoadXml(dataTableXML);
                        DataSet ds = new DataSet();
                        XmlNodeReader SetReader = new XmlNodeReader(tempXMLDocument);
                        ds.ReadXml(SetReader);
                        var dtf = new DateTimeFormattingSapSettings();
                        // The loop runs from the last row to the first, so orders are updated and
                        // reported in reverse grid order.
                        for (int i = ds.Tables[2].Rows.Count - 1; i >= 0; i--)
                        {
                            var rowselecting = ds.Tables[3].Rows[i].GetChildRows(ds.Relations[0]);
                            // Cell positions follow the query's column order. Cell 0 is the tick,
                            // cell 3 the key passed to GetByKey, cell 4 the number shown in
                            // results, cell 2 the status text kept when an update fails, and cell
                            // 33 the close date. A column inserted before any of them shifts these
                            // indexes.
                            string condition = rowselecting[0].ItemArray[1].ToString();
                            string docEntry = rowselecting[3].ItemArray[1].ToString();
                            // Unticked rows and rows with key "0" are skipped.
                            if (condition == "Y" && docEntry != "0")
                            {
                                DateTime closeDate = DateTime.MinValue;
                                // An eight-digit yyyyMMdd text parses. An empty value or any other
                                // format makes TryParseExact fail and leaves DateTime.MinValue,
                                // which is only used when the target is "Closed".
                                DateTime.TryParseExact(rowselecting[33].ItemArray[1].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out closeDate);
                                morsToChange.Add(new Tuple<string, string, string, DateTime>(
                                    rowselecting[3].ItemArray[1].ToString(),
                                    rowselecting[4].ItemArray[1].ToString(),
                                    rowselecting[2].ItemArray[1].ToString(),
                                    closeDate));
                            }
                        }

                        bool shouldProceed = true;
                        // Before finishing, the resource query
                        // "docEntriesOfMorsThatHaveOpenedPDCTasks" is run with the ticked keys
                        // bound as an IN list. Every U_BaseEntry it returns is collected as an
                        // order that needs confirmation.
                        if (comboValue == "Finished")
                        {
                            List<int> mors2Fins = new List<int>();
                            QueryManager qm = new QueryManager();
                            qm.CommandText = MORSelectorResourceManager.GetResurce("docEntriesOfMorsThatHaveOpenedPDCTasks");
                            qm.SetSimpleWhereFields("U_BaseEntry");
                            qm.SetSimpleResultFields("U_BaseEntry");
                            // The IN list holds the same DocEntry texts the update loop will use,
                            // so the check covers exactly the orders about to change.
                            qm.AddParameter("docEntries", QueryManager.GenerateSqlInStatment(morsToChange.Select(x => x.Item1).ToList()));
                            using (var rs = qm.Execute(String.Empty))
                            {
                                for (int i = 0; i < rs.RecordCount; i++)
                                {
                                    mors2Fins.Add(rs.Fields.Item("U_BaseEntry").Value);
                                    rs.MoveNext();
                                }
                            }

                            // A zero U_BaseEntry is not counted as an order needing confirmation.
                            if (mors2Fins.Contains(0)) {mors2Fins.RemoveAll(d => d == 0);}
                            // The message lists each reported order once, because Distinct removes
                            // repeats, for example 12, 12, 15 -> "12, 15".
                            if (mors2Fins.Count > 0)
                            {
                                // The first button, "Yes", returns 1. Any other return value,
                                // such as "No" or closing the box, cancels the whole
                                // run.
                                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CheckIfThereArePDCTasksForMORs", new object[] { String.Join(", ", mors2Fins.Distinct().ToArray()), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No") }), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") != 1)
                                { shouldProceed = false; }
                            }
                        }

                        // If the user declines, nothing is updated, and the form stays on pane 3
                        // with Next disabled.
                        if (shouldProceed) {
                            // The bar's maximum is the number of orders and it starts at 1. Only
                            // successful updates advance it, because NextPosition runs after
                            // Update returns.
                            pbMainBar = new ProgressBarManager(CylaLia.Core.Connection.ConnectionHolder.Application, String.Empty, morsToChange.Count);
                            pbMainBar.SetValue(1);
                            List<Tuple<string, string, string>> modifiedOutput =
                                new List<Tuple<string, string, string>>();

                            List<IManufacturingOrder> mors = null;
                            // When the data layer reports Old_DL, every order is loaded in one
                            // call through BulkUdoConverter and updated by
                            // ChangeStatusForDocumentFast. Otherwise each order is loaded by key
                            // in ChangeStatusForDocumentOld.
                            var bulkCompatibility =
                                DataLayer.GetLayerState() == DataLayerState.Old_DL;
                            if (bulkCompatibility)

                            {
                                // Int32.Parse throws on a key that is not numeric, and the outer
                                // catch then ends the whole run before any order is updated.
                                mors = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(String.Empty,
                                    ObjectTypes.ManufacturingOrders,
                                    morsToChange.Select(p => Int32.Parse(p.Item1))
                                );
                            }

                            foreach (var morDocEntryToChange in morsToChange)
                            {
                                // The Old_DL check is repeated for each order, but its value does
                                // not change inside the loop.
                                if (bulkCompatibility)
                                    ChangeStatusForDocumentFast(pbMainBar, comboValue, modifiedOutput,
                                        morDocEntryToChange, mors);

                                else
                                    ChangeStatusForDocumentOld(pbMainBar, comboValue, modifiedOutput,
                                        morDocEntryToChange);
                            }

                            // Each outcome adds one row to "resultsDT": DocNum, the status text,
                            // and "OK" or the exception message.
                            foreach (var scanMessage in modifiedOutput)
                            {
                                var resultDt = form.DataSources.DataTables
                                    .Item("resultsDT");
                                // Rows.Add(1) appends one row, and the new row's index is Count -
                                // 1. For example, a table with 2 rows grows to 3 and row 2 is
                                // filled.
                                resultDt.Rows.Add(1);
                                var newRowNumber = resultDt.Rows.Count;
                                resultDt.SetValue("DocNum", newRowNumber - 1, scanMessage.Item1);
                                resultDt.SetValue("Status", newRowNumber - 1, scanMessage.Item2);
                                resultDt.SetValue("Result", newRowNumber - 1, scanMessage.Item3);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        // pbMainBar is still null when the user declined or when setup failed
                        // before the bar was created, so it is stopped and disposed only if it
                        // exists.
                        if (pbMainBar != null)
                        {
                            pbMainBar.Stop();
                            pbMainBar.Dispose();
                        }

                        Memory.ReleaseComObject(nextBtn, nextBtnCaption);
                        form.Freeze(false);
                    }
                }
            }

            if (itemEvent.ItemUID == "ClosBtn" )
            {
                form.Close();
            }
            // Releases this click's form wrapper on every path, including after Close.
            Memory.ReleaseComObject(form);
        }

        /// <summary>
        /// When the target status changes, "Closed" makes the close-date column editable and fills
        /// every row with the company's current date. Any other value clears every row to "" and
        /// makes the column read-only.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var outputItem = items.Item("outStat");
            var outputComboBox = outputItem.Specific as ComboBox;
            var item = items.Item("morOrdrs");
            var grid = item.Specific as Grid;
            var columns = grid.Columns;
            var column = columns.Item("U_CloseDate");
            var formDs = form.DataSources;
            var formDsdTs = formDs.DataTables;
            var morDt = formDsdTs.Item("morDT");
            try
            {
                form.Freeze(true);
                bool enbl = outputComboBox.Selected.Value == "Closed";
                var date = new DateTimeFormattingSapSettings();
                // The value is either a date object or an empty string. SetValue receives it as
                // object, so both kinds pass through the same call.
                object textDate = enbl ? (object)ConnectionHolder.GetCompanyDateTime() : (object)"";
                column.Editable = enbl;
                for (int i = 0; i < morDt.Rows.Count; i++)
                {
                    morDt.SetValue("U_CloseDate", i, textDate);
                }
                // Clicking "emptyCfl" after the change leaves the combo without focus once the
                // column state has been switched.
                itemEvent.CurrentForm.Items.Item("emptyCfl").Click();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Every COM wrapper taken above is released in the finally, whatever happened in
                // the try block.
                Memory.ReleaseComObject(morDt, formDsdTs, formDs, column, columns, grid, item, outputComboBox, outputItem, items);
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads one order by key into a new document object, sets the status for the combo key,
        /// saves it and records the outcome. The tuple carries DocEntry, DocNum, the current status
        /// text and the close date, in that order. "Closed" sets the Closing status and is the only
        /// case that writes U_CloseDate; an unmatched key leaves the status as it is but still
        /// calls Update and reports "OK".
        /// </summary>
        private static void ChangeStatusForDocumentOld(ProgressBarManager pbm, string comboBoxValue, List<Tuple<string, string, string>> modifiedOutput, Tuple<string, string, string, DateTime> singleMorDocEntryToChange)
        {
            string rowSelected = singleMorDocEntryToChange.Item3;
            string mess = "OK";
            try
            {
                IManufacturingOrder mor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrders);
                // Item1 is the DocEntry text read from cell 3 of the grid row.
                mor.GetByKey(singleMorDocEntryToChange.Item1);
                switch (comboBoxValue)
                {
                    case "Started":
                    mor.U_Status = ManufacturingOrderStatus.Started;
                    rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
                        break;
                    case "Released":
                        mor.U_Status = ManufacturingOrderStatus.Released;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
                        break;
                    case "Scheduled":
                        mor.U_Status = ManufacturingOrderStatus.Scheduled;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
                        break;
                    case "NotScheduled":
                        mor.U_Status = ManufacturingOrderStatus.NotScheduled;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
                        break;
                    case "Finished":
                        mor.U_Status = ManufacturingOrderStatus.Finished;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
                        break;
                    case "Closed":
                        mor.U_Status = ManufacturingOrderStatus.Closing;
                        mor.U_CloseDate = singleMorDocEntryToChange.Item4;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
                        break;
                    default:
                        break;
                }
                // Update runs for every key, and the bar moves forward only after Update returns
                // without throwing.
                mor.Update();
                pbm.NextPosition();
            }
            catch (Exception e)
            {
                // On failure the exception message replaces "OK" and the original status text is
                // restored. The exception is caught here, so the loop goes on to the next order.
                mess = e.Message;
                rowSelected = singleMorDocEntryToChange.Item3;
            }
            // Exactly one result is added per order, with the DocNum from Item2 as its first
            // value.
            modifiedOutput.Add(
                new Tuple<string, string, string>(singleMorDocEntryToChange.Item2, rowSelected, mess));
        }
        /// <summary>
        /// Works like ChangeStatusForDocumentOld but takes the order from the preloaded list,
        /// matching DocEntry as text. An order missing from the list makes FirstOrDefault return
        /// null, so the status assignment throws, and that exception's message becomes the order's
        /// result.
        /// </summary>
        private static void ChangeStatusForDocumentFast(ProgressBarManager pbm, string comboBoxValue, List<Tuple<string, string, string>> modifiedOutput, Tuple<string, string, string, DateTime> singleMorDocEntryToChange, List<IManufacturingOrder> mors)
        {
            string rowSelected = singleMorDocEntryToChange.Item3;
            string mess = "OK";
            try
            {
                IManufacturingOrder mor = mors.FirstOrDefault(p => p.DocEntry.ToString() == singleMorDocEntryToChange.Item1);

                switch (comboBoxValue)
                {
                    case "Started":
                    mor.U_Status = ManufacturingOrderStatus.Started;
                    rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
                        break;
                    case "Released":
                        mor.U_Status = ManufacturingOrderStatus.Released;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
                        break;
                    case "Scheduled":
                        mor.U_Status = ManufacturingOrderStatus.Scheduled;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
                        break;
                    case "NotScheduled":
                        mor.U_Status = ManufacturingOrderStatus.NotScheduled;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
                        break;
                    case "Finished":
                        mor.U_Status = ManufacturingOrderStatus.Finished;
                        rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
                        break;
                    case "Closed":
                        mor.U_Status = ManufacturingOrderStatus.Closing;
                        mor.U_CloseDate = singleMorDocEntryToChange.Item4;
                    rowSelected = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
                        break;
                    default:
                        break;
                }
                // Each order is saved on its own, even though the orders were loaded together in
                // one bulk call.
                mor.Update();
                pbm.NextPosition();
            }
            catch (Exception e)
            {
                mess = e.Message;
                rowSelected = singleMorDocEntryToChange.Item3;
            }
            modifiedOutput.Add(
                new Tuple<string, string, string>(singleMorDocEntryToChange.Item2, rowSelected, mess));
        }

        private MORSelectorArguments GetSelectionArgs(Form form, string itemProps)
        {
            int minInt = 1;
            int maxInt = int.MaxValue;
            string fromString = "0";
            // Fifty "z" characters act as the open upper bound for text code ranges, and "0" as
            // the lower bound.
            string toString = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
            // FromOADate(0) is the OLE Automation base date, and 109500 days later is roughly
            // three centuries on. Both are written as yyyyMMdd text to match the user-entered
            // dates.
            string oaDate = DateTime.FromOADate(0).ToString("yyyyMMdd");
            string oa = DateTime.FromOADate(109500).ToString("yyyyMMdd");
            MORSelectorArguments ags = new MORSelectorArguments();

            //US: MO No.
            Tuple<string, string> docNumValues = GetItemsValue(form, "morNo");
            if (HasValue(docNumValues))
            {
                if (String.IsNullOrEmpty(docNumValues.Item1))
                {
                    ags.FromDocNum = minInt;
                }
                else
                {
                    // Convert.ToInt32 throws FormatException on text that is not numeric. The Next
                    // handler's catch then displays it and the grid is not loaded.
                    ags.FromDocNum = Convert.ToInt32(docNumValues.Item1);
                }

                if (String.IsNullOrEmpty(docNumValues.Item2))
                {
                    ags.ToDocNum = maxInt;
                }
                else
                {
                    ags.ToDocNum = Convert.ToInt32(docNumValues.Item2);
                }
            }

            // The three date pairs are passed on as the raw text of the user data sources; only an
            // empty side is replaced by a bound.
            Tuple<string, string> reqDateValues = GetItemsValue(form, "reqDate");
            if (HasValue(reqDateValues))
            {
                if (String.IsNullOrEmpty(reqDateValues.Item1))
                {
                    ags.FromRequiredDate = oaDate;
                }
                else
                {
                    ags.FromRequiredDate = reqDateValues.Item1;
                }

                if (String.IsNullOrEmpty(reqDateValues.Item2))
                {
                    ags.ToRequiredDate = oa;
                }
                else
                {
                    ags.ToRequiredDate = reqDateValues.Item2;
                }
            }

            Tuple<string, string> plnSDateValues = GetItemsValue(form, "plnSDate");
            if (HasValue(plnSDateValues))
            {
                if (String.IsNullOrEmpty(plnSDateValues.Item1))
                {
                    ags.FromPlannedStartDate = oaDate;
                }
                else
                {
                    ags.FromPlannedStartDate = plnSDateValues.Item1;
                }

                if (String.IsNullOrEmpty(plnSDateValues.Item2))
                {
                    ags.ToPlannedStartDate = oa;
                }
                else
                {
                    ags.ToPlannedStartDate = plnSDateValues.Item2;
                }
            }

            Tuple<string, string> plnEDateValues = GetItemsValue(form, "plnEDate");
            if (HasValue(plnEDateValues))
            {
                if (String.IsNullOrEmpty(plnEDateValues.Item1))
                {
                    ags.FromPlannedEndDate = oaDate;
                }
                else
                {
                    ags.FromPlannedEndDate = plnEDateValues.Item1;
                }

                if (String.IsNullOrEmpty(plnEDateValues.Item2))
                {
                    ags.ToPlannedEndDate = oa;
                }
                else
                {
                    ags.ToPlannedEndDate = plnEDateValues.Item2;
                }
            }

            Tuple<string, string> distributionRulesValues = GetItemsValue(form, "distrRl");
            if (HasValue(distributionRulesValues))
            {
                if (String.IsNullOrEmpty(distributionRulesValues.Item1))
                {
                    ags.DistributionRules1From = fromString;
                }
                else
                {
                    ags.DistributionRules1From = distributionRulesValues.Item1;
                }

                if (String.IsNullOrEmpty(distributionRulesValues.Item2))
                {
                    ags.DistributionRules1To = toString;
                }
                else
                {
                    ags.DistributionRules1To = distributionRulesValues.Item2;
                }
            }

            Tuple<string, string> projectValues = GetItemsValue(form, "project");
            if (HasValue(projectValues))
            {
                if (String.IsNullOrEmpty(projectValues.Item1))
                {
                    ags.ProjectFrom = fromString;
                }
                else
                {
                    ags.ProjectFrom = projectValues.Item1;
                }

                if (String.IsNullOrEmpty(projectValues.Item2))
                {
                    ags.ProjectTo = toString;
                }
                else
                {
                    ags.ProjectTo = projectValues.Item2;
                }
            }

            Tuple<string, string> salesOrderNumberValues = GetItemsValue(form, "salesOrd");
            if (HasValue(salesOrderNumberValues))
            {
                if (String.IsNullOrEmpty(salesOrderNumberValues.Item1))
                {
                    ags.SalesOrderNumberFrom = fromString;
                }
                else
                {
                    ags.SalesOrderNumberFrom = salesOrderNumberValues.Item1;
                }

                if (String.IsNullOrEmpty(salesOrderNumberValues.Item2))
                {
                    ags.SalesOrderNumberTo = toString;
                }
                else
                {
                    ags.SalesOrderNumberTo = salesOrderNumberValues.Item2;
                }
            }

            Tuple<string, string> cardCodeValues = GetItemsValue(form, "customer");
            if (HasValue(cardCodeValues))
            {
                if (String.IsNullOrEmpty(cardCodeValues.Item1))
                {
                    ags.CardCodeFrom = fromString;
                }
                else
                {
                    ags.CardCodeFrom = cardCodeValues.Item1;
                }

                if (String.IsNullOrEmpty(cardCodeValues.Item2))
                {
                    ags.CardCodeTo = toString;
                }
                else
                {
                    ags.CardCodeTo = cardCodeValues.Item2;
                }
            }


            // The ticked statuses are joined with '\r' in the fixed order SC, RL, ST, NS, FI. For
            // example, released plus started gives "RL\rST". No code is added for closed orders.
            StringBuilder statuses = new StringBuilder();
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
            if (GetItemValue(form, "ntSchduled").Equals("Y"))
            {
                AddValue(statuses, "NS");
            }
            if (GetItemValue(form, "finished").Equals("Y"))
            {
                AddValue(statuses, "FI");
            }
            // The statuses string is always assigned, and it is empty when no box is ticked.
            ags.Statuses = statuses.ToString();

            Tuple<string, string> resourceCodeValues = GetItemsValue(form, "resource");
            if (HasValue(resourceCodeValues))
            {
                if (String.IsNullOrEmpty(resourceCodeValues.Item1))
                {
                    ags.ResourceCodeFrom = fromString;
                }
                else
                {
                    ags.ResourceCodeFrom = resourceCodeValues.Item1;
                }

                if (String.IsNullOrEmpty(resourceCodeValues.Item2))
                {
                    ags.ResourceCodeTo = toString;
                }
                else
                {
                    ags.ResourceCodeTo = resourceCodeValues.Item2;
                }
            }

            // Resource group and item group are single values and are set only when non-empty.
            String resourceCodeGroupValue = GetItemValue(form, "rscGrp");
            if (!String.IsNullOrEmpty(resourceCodeGroupValue))
            {
                ags.ResourceGroup = resourceCodeGroupValue;
            }

            Tuple<string, string> itemCodeValues = GetItemsValue(form, "itemCode");
            if (HasValue(itemCodeValues))
            {
                if (String.IsNullOrEmpty(itemCodeValues.Item1))
                {
                    ags.ItemCodePart1From = fromString;
                }
                else
                {
                    ags.ItemCodePart1From = itemCodeValues.Item1;
                }

                if (String.IsNullOrEmpty(itemCodeValues.Item2))
                {
                    ags.ItemCodePart1To = toString;
                }
                else
                {
                    ags.ItemCodePart1To = itemCodeValues.Item2;
                }
            }


            // Codes of ticked warehouse rows are joined with '\r', for example "01\rWH2". With
            // none ticked, Warehouses keeps its default.
            List<String> warehouseCodes = GetWarehouseCollection(form);
            if (warehouseCodes.Count > 0)
            {
                StringBuilder whs = new StringBuilder();
                warehouseCodes.ForEach(s => AddValue(whs, s));
                ags.Warehouses = whs.ToString();
            }

            String itemGroupValue = GetItemValue(form, "itemGrp");
            if (!String.IsNullOrEmpty(itemGroupValue))
            {
                ags.ItemGroupCodesPart1 = itemGroupValue;
            }

            // Every row of the "series" table is included, with no tick column checked, and an
            // empty table sets Series to String.Empty.
            var seriesTable = form.DataSources.DataTables.Item("series");
            int selectedSerieses = seriesTable.Rows.Count;
            if (selectedSerieses > 0)
            {
                StringBuilder seriesesBuilder = new StringBuilder();

                for (int i = 0; i < selectedSerieses; i++)
                {
                    // Each code is read as an int and turned back into text before it is joined.
                    AddValue(seriesesBuilder, ((int)seriesTable.GetValue("code", i)).ToString());
                }
                ags.Series = seriesesBuilder.ToString();
            }
            else
            {
                ags.Series = String.Empty;
            }
            // Prefixes the properties fragment's QryGroup columns with the T5 alias and wraps it
            // in AND (...). For example, QryGroup3 = 'Y' becomes AND (T5.QryGroup3 = 'Y').
            if (!String.IsNullOrEmpty(itemProps))
            {
                string selectedItems = $"AND ({itemProps.Replace("QryGroup", "T5.QryGroup")})";
                if (ConnectionHolder.DbType == DatabaseType.HANADB)
                {
                    // On HANA the identifiers are quoted, so the search includes the opening quote
                    // and the alias goes outside it: "QryGroup3" becomes T5."QryGroup3". The
                    // fragment is rebuilt from itemProps because the first Replace would have
                    // placed the alias inside the quotes.
                    selectedItems = $"AND ({itemProps.Replace(@"""QryGroup", @"T5.""QryGroup")})";
                }
                ags.ItemsProps = selectedItems;
            }
            return ags;
        }

        /// <summary>
        /// True when either side of the pair holds text. A pair that is empty on both sides leaves
        /// its arguments unset.
        /// </summary>
        private Boolean HasValue(Tuple<string, string> valuePair)
        {
            if (!String.IsNullOrEmpty(valuePair.Item1) || !String.IsNullOrEmpty(valuePair.Item2)) { return true; }
            return false;
        }

        /// <summary>
        /// The '\r' separator goes only between entries, so a single value has no separator and "A"
        /// then "B" gives "A\rB".
        /// </summary>
        private void AddValue(StringBuilder valueList, String value)
        {
            if (valueList.Length > 0) { valueList.Append('\r'); }
            valueList.Append(value);
        }

        private String GetItemValue(Form form, String itemUid)
        {
            // Returns ValueEx of the user data source named by the UID, not the value of a form
            // item.
            return form.DataSources.UserDataSources.Item(itemUid).ValueEx;
        }

        /// <summary>
        /// Reads the pair of data sources named by the template plus
        /// MORSelectorSelectionCriteriaForm.FromSuffix and ToSuffix, and returns the from value
        /// first.
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, String itemUidTemplate)
        {
            String fromValue = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.FromSuffix).ValueEx;
            String toValue = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.ToSuffix).ValueEx;
            return new Tuple<string, string>(fromValue, toValue);
        }

        /// <summary>
        /// Walks the "Select" and "WhsCode" cells of "whsDataTable" side by side. The two columns
        /// share row indexes, so cell i of one belongs with cell i of the other.
        /// </summary>
        private List<String> GetWarehouseCollection(Form form)
        {
            var whsCollection = new List<String>();
            var whsTable = form.DataSources.DataTables.Item("whsDataTable");
            var checkboxes = whsTable.Columns.Item("Select").Cells;
            var warehouseCodes = whsTable.Columns.Item("WhsCode").Cells;
            int itemsCount = checkboxes.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                var checkboxValue = checkboxes.Item(i).Value;
                // Only an exact "Y" counts as ticked.
                if (checkboxValue.Equals("Y"))
                {
                    var whsCode = warehouseCodes.Item(i).Value;
                    whsCollection.Add(whsCode);
                }
            }

            return whsCollection;
        }

        /// <summary>
        /// Loads the pane-2 grid. It reads the stored arguments, fills parameters par1 to par31 of
        /// the "GetMORSelectorDynSQL" resource, and runs the prepared SQL, which returns the name
        /// of a results table. It then reads that table as XML. If the flag combination is one of
        /// the 18 accepted ones, it converts time values, transforms the XML with the stylesheet,
        /// loads it into the grid, formats the grid and fills the combo. The progress bar has four
        /// steps.
        /// </summary>
        private void GetDataForDataTableInSecondStep(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            ProgressBarManager pbManager = null;
            SAPRecordset recordSet = null;
            Boolean empty = false;
            try
            {
                // A fresh order object is used only for its user-defined field list, for the grid
                // header setup and for GetUdfCollection.
                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                UDFInitializator.InitializeDataTableUserFieldsHeader(mor, ref form, "morOrdrs", "DORBEFEN_OMOR");
                // pbManager is created after the first two calls. If either of them throws, it is
                // still null when the finally calls Stop on it.
                pbManager = new ProgressBarManager(CylaLia.Core.Connection.ConnectionHolder.Application, String.Empty, 4);
                pbManager.SetValue(1);
                form.Freeze(true);
                // The translated status names are passed as par25 to par30, so the status labels
                // the query returns match the user's language.
                var notScheduled = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_NS");
                var scheduled = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_SC");
                var started = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_ST");
                var released = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_RL");
                var finished = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI");
                var closed = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_CL");
                var searchInProgress = Translation.GetTranslatedMessage("DORBEFEN_GatheringInformations");

                // These are the arguments stored by the Next handler just before this call, read
                // back from the same fixed key.
                var moRsPreparedData = FormDataHolder.GetResource("DORBEFEN_DocStaChaWiz", "morSelector") as MORSelectorArguments;
                // The UDF column list is passed as par24, for example ",t1.\"A\",t1.\"B\"".
                string prepareUdfFields = GetUdfCollection(mor);

                #region QueryManager and sql execution part

                // The SQL text comes from the MORSelectorResourceManager resources, so the
                // parameter names par1 to par31 must match that resource.
                var pendingMOROrdersQueryManager = new QueryManager()
                {
                    CommandText = MORSelectorResourceManager.GetResurce($"GetMORSelectorDynSQL")
                };
                pendingMOROrdersQueryManager.AddParameter("par1", moRsPreparedData.FromDocNum);
                pendingMOROrdersQueryManager.AddParameter("par2", moRsPreparedData.ToDocNum);
                pendingMOROrdersQueryManager.AddParameter("par3", moRsPreparedData.FromRequiredDate);
                pendingMOROrdersQueryManager.AddParameter("par4", moRsPreparedData.ToRequiredDate);
                pendingMOROrdersQueryManager.AddParameter("par5", moRsPreparedData.FromPlannedStartDate);
                pendingMOROrdersQueryManager.AddParameter("par6", moRsPreparedData.ToPlannedStartDate);
                pendingMOROrdersQueryManager.AddParameter("par7", moRsPreparedData.FromPlannedEndDate);
                pendingMOROrdersQueryManager.AddParameter("par8", moRsPreparedData.ToPlannedEndDate);
                pendingMOROrdersQueryManager.AddParameter("par9", moRsPreparedData.DistributionRules1From);
                pendingMOROrdersQueryManager.AddParameter("par10", moRsPreparedData.DistributionRules1To);
                pendingMOROrdersQueryManager.AddParameter("par11", moRsPreparedData.SalesOrderNumberFrom);
                pendingMOROrdersQueryManager.AddParameter("par12", moRsPreparedData.SalesOrderNumberTo);
                pendingMOROrdersQueryManager.AddParameter("par13", moRsPreparedData.CardCodeFrom);
                pendingMOROrdersQueryManager.AddParameter("par14", moRsPreparedData.CardCodeTo);
                pendingMOROrdersQueryManager.AddParameter("par15", moRsPreparedData.ResourceCodeFrom);
                pendingMOROrdersQueryManager.AddParameter("par16", moRsPreparedData.ResourceCodeTo);
                pendingMOROrdersQueryManager.AddParameter("par17", moRsPreparedData.ResourceGroup);
                pendingMOROrdersQueryManager.AddParameter("par18", moRsPreparedData.ItemCodePart1From);
                pendingMOROrdersQueryManager.AddParameter("par19", moRsPreparedData.ItemCodePart1To);
                pendingMOROrdersQueryManager.AddParameter("par20", moRsPreparedData.ItemGroupCodesPart1);
                pendingMOROrdersQueryManager.AddParameter("par21", moRsPreparedData.Warehouses);
                pendingMOROrdersQueryManager.AddParameter("par22", moRsPreparedData.Statuses);
                pendingMOROrdersQueryManager.AddParameter("par23", moRsPreparedData.Series);
                pendingMOROrdersQueryManager.AddParameter("par24", prepareUdfFields);
                pendingMOROrdersQueryManager.AddParameter("par25", notScheduled);
                pendingMOROrdersQueryManager.AddParameter("par26", scheduled);
                pendingMOROrdersQueryManager.AddParameter("par27", started);
                pendingMOROrdersQueryManager.AddParameter("par28", released);
                pendingMOROrdersQueryManager.AddParameter("par29", finished);
                pendingMOROrdersQueryManager.AddParameter("par30", closed);
                pendingMOROrdersQueryManager.AddParameter("par31", moRsPreparedData.ItemsProps);
                // The prepared text, with parameters filled in, is run as one statement by
                // CreateMorSelectorTable.
                string prepSql = pendingMOROrdersQueryManager.GetPreparedSQL();

                // The statement's first row has a "TableName" field naming the table that holds
                // the selected orders, and that table is then read in full.
                string generatedTableName = CreateMorSelectorTable(prepSql    /*query*/);
                recordSet = new SAPRecordset(string.Empty);
                // The table name is wrapped in double quotes in the SELECT.
                recordSet.DoQuery($@"SELECT * FROM ""{generatedTableName}""");
                string setRows = string.Empty;

                // The DI recordset's fixed XML, data only, is the source for the time conversion
                // and the stylesheet.
                string rawXml = recordSet.origRec.GetFixedXML(SAPbobsCOM.RecordsetXMLModeEnum.rxmData);
                // Removes the DI namespace declaration from the root element, leaving its elements
                // in no namespace for the later processing.
                rawXml = rawXml.Replace("<Recordset xmlns=\"http://www.sap.com/SBO/SDK/DI\">", "<Recordset>");
                #endregion

                pbManager.SetValue(2);

                // An empty result only raises a warning in finally; the combination check below
                // still runs and can load an empty grid.
                if (recordSet.RecordCount == 0) { empty = true; }
                // relval is an int flag, 1 when released is ticked, and it is turned into the bool
                // r below. The other four flags are bools already.
                int relval = itemEvent.CurrentForm.DataSources.UserDataSources.Item("released").Value == "Y" ? 0b0001 : 0b0000;
                var finval = itemEvent.CurrentForm.DataSources.UserDataSources.Item("finished").Value == "Y";
                var scheval = itemEvent.CurrentForm.DataSources.UserDataSources.Item("scheduled").Value == "Y";
                var ntschval = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ntSchduled").Value == "Y";
                var startval = itemEvent.CurrentForm.DataSources.UserDataSources.Item("started").Value == "Y";
                bool r = relval == 1;
                bool f = finval;
                bool s = scheval;
                bool n = ntschval;
                bool st = startval;
                // The tests are mutually exclusive, so at most one sets conditions, and -1 means
                // none matched. Numbers follow the order of the checkbox chain in
                // OnItemPressedAfter; for example, released plus started gives 5, for which
                // SetComboBox offers only Finished.
                int conditions = -1;
                if (!r && !f && !s && !n && st) { conditions = 0; }
                if (r && !f && !s && !n && !st) { conditions = 1; }
                if (!r && !f && !s && n && !st) { conditions = 2; }
                if (!r && !f && s && !n && !st) { conditions = 3; }
                if (!r && f && !s && !n && !st) { conditions = 4; }
                if (r && !f && !s && !n && st) { conditions = 5; }
                if (!r && !f && !s && n && st) { conditions = 6; }
                if (!r && !f && s && !n && st) { conditions = 7; }
                if (!r && f && !s && !n && st) { conditions = 8; }
                if (r && !f && !s && n && !st) { conditions = 9; }
                if (r && !f && s && !n && !st) { conditions = 10; }
                if (r && f && !s && !n && !st) { conditions = 11; }
                if (!r && !f && s && n && !st) { conditions = 12; }
                if (r && !f && !s && n && st) { conditions = 13; }
                if (r && !f && s && !n && st) { conditions = 14; }
                if (!r && !f && s && n && st) { conditions = 15; }
                if (r && !f && s && n && !st) { conditions = 16; }
                if (r && !f && s && n && st) { conditions = 17; }

                // With no accepted combination, the grid and combo are left as they were.
                if (conditions != -1)
                {
                    pbManager.SetValue(3);
                    // Time values in the raw XML are converted before the stylesheet sees them.
                    TimeValueConverter tc = new TimeValueConverter(rawXml);
                    tc.ConvertTimeValues();
                    using (StringReader sr = new StringReader(tc.GetConverterString()))
                        using (XmlReader reader = XmlReader.Create(sr))
                        using (StringWriter sw = new StringWriter())
                        using (XmlWriter writer = XmlWriter.Create(sw))
                        {
                            System.Xml.Xsl.XslCompiledTransform newXSLT = new System.Xml.Xsl.XslCompiledTransform();
                            // The stylesheet at xslFilePath turns the recordset XML into rows that
                            // LoadSerializedXML accepts in dxs_DataOnly mode.
                            newXSLT.Load(xslFilePath);
                            newXSLT.Transform(reader, writer);
                            setRows = sw.ToString();
                        }
                    Grid morDataGrid = form.Items.Item("morOrdrs").Specific as Grid;

                    // Only the three planning date columns are passed to the date filter before
                    // loading.
                    XmlHelper.RemoveDatesBelow1899(ref setRows, new List<string>()
                    {
                        "U_PlannedEndDate", 
                        "U_PlannedStartDate",
                        "U_RequiredDate"
                    });
                    // The transformed rows replace the grid's data in one load.
                    morDataGrid.DataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, setRows);

                    // The order matters. SetGridState turns Close and Finish into checkboxes
                    // before SetCellState ticks Close on every row. The columns are then hidden
                    // and given captions, and the combo is filled last from the combination
                    // number.
                    SetGridState(morDataGrid);
                    SetCellState(morDataGrid);
                    pbManager.SetValue(4);
                    SetCellVisible(morDataGrid);
                    SetGridColumnTranslation(morDataGrid);
                    // conditions is one of 0 to 17 here, and every one of them adds at least one
                    // combo entry.
                    SetComboBox(form, conditions);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // The finally always shows the form and unfreezes it. The no-data warning comes
                // last, after the form is visible again.
                if (recordSet != null) recordSet.Dispose();
                pbManager.Stop();
                pbManager.Dispose();
                form.Visible = true;
                form.Freeze(false);
                if (empty) { ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoDataToLoadMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning); }
            }
        }

        /// <summary>
        /// Clears "outStat" and refills it with the target statuses allowed for the combination
        /// number, then preselects the first entry. For example, case 4 adds Closed and Started, so
        /// Closed is preselected, and the Next handler then fills close dates.
        /// </summary>
        private void SetComboBox(Form form, int conditions)
        {
            var comboBox = form.Items.Item("outStat").Specific as ComboBox;
            // Removing index 0 until none are left empties the list, so entries from an earlier
            // pass never remain.
            while (comboBox.ValidValues.Count > 0)
            {
                comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            // Each value is an untranslated key ("Finished", "Closed" and so on) paired with a
            // translated description. The change methods match on the key.
            switch (conditions)
            {
                case 0:
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    break;
                case 1:
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                case 2:
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                case 3:
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                case 4:
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                // Finished plus started, case 8, allows only Closed.
                case 8:
                    comboBox.ValidValues.Add("Closed",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    break;
                case 9:
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Scheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    break;
                case 10:
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("NotScheduled",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    break;
                case 11:
                    comboBox.ValidValues.Add("Started",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    break;
                case 12:
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    comboBox.ValidValues.Add("Released",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    break;
                // These cases all mix started or both scheduling flags with other statuses, and
                // each allows only Finished.
                case 5:
                case 6:
                case 7:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                    comboBox.ValidValues.Add("Finished",
                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    break;
            }



            // Index 0 is always selected. The order in which a case adds its entries decides the
            // default target.
            comboBox.Select(0, BoSearchKey.psk_Index);
            // Only descriptions are shown, so the user sees translated names while Selected.Value
            // still returns the key.
            comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Builds a leading-comma list of the order's UDF columns with the t1 alias, for example
        /// ,t1."A",t1."B". With no UDFs it returns an empty string.
        /// </summary>
        private string GetUdfCollection(IManufacturingOrder mor)
        {
            StringBuilder udfStatement = new StringBuilder();
            foreach (string udfName in mor.UDFItems.getUDFNames())
            {
                udfStatement.AppendFormat(",t1.\"{0}\"", udfName);
            }

            if (udfStatement.Length > 0)
            {
                return udfStatement.ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// Runs the statement and returns the "TableName" field of its first row. The using block
        /// disposes the recordset.
        /// </summary>
        private string CreateMorSelectorTable(string query)
        {
            string tempTableName = string.Empty;
            using (var corecordset = QueryManager.CreateSAPRecordset(string.Empty))
            {
                corecordset.DoQuery(query);
                tempTableName = corecordset.Fields.Item("TableName").Value;
            }

            return tempTableName;
        }

        /// <summary>
        /// Makes every column read-only except Close and Finish and turns those two into
        /// checkboxes. It also hides RowsHeader and strips the "U_" prefix from captions.
        /// </summary>
        private static void SetGridState(Grid morDataGrid)
        {
            // Only these two columns stay editable; the Close header toggle and SetCellState act
            // on Close.
            var exceptColumns = new List<string>() {"Close","Finish" };
            SetAllColumnsEditable(morDataGrid, false, exceptColumns);
            SetColumnType(morDataGrid.Columns.Item("Close"), BoGridColumnType.gct_CheckBox);
            SetColumnType(morDataGrid.Columns.Item("Finish"), BoGridColumnType.gct_CheckBox);

            
            // Hidden here by UID, separately from the nonVisibleFieldsList pass.
            SetColumnVisible(morDataGrid.Columns.Item("RowsHeader"), false      );
            // Runs before SetGridColumnTranslation, so mapped columns end with the translated
            // caption and others with the stripped one.
            FixColumnNames(morDataGrid, @"U_");
        }

        /// <summary>
        /// Ticks Close with "Y" on every row, using the data table's Close cells; Finish is left
        /// untouched.
        /// </summary>
        private void SetCellState(Grid morDataGrid)
        {
            var dT = morDataGrid.DataTable;
            var closeColumn = GetColumn(dT, "Close");
            var finishColumn = GetColumn(dT, "Finish");
          

            // The row count comes from the Close column's cell collection, so every data row is
            // covered.
            int rowsCount = closeColumn.Count;
            var showGrid = morDataGrid.CommonSetting;
            for (int i = 0; i < rowsCount; i++)
            {
                // Writes the value straight into the data table cell.
                SetCellCheckStatus(closeColumn.Item(i), "Y");
            }
        }

        /// <summary>
        /// Hides each grid column whose UID is in nonVisibleFieldsList by checking every column
        /// against every listed name.
        /// </summary>
        private void SetCellVisible(Grid morDataGrid)
        {
            foreach (GridColumn gridColumn in morDataGrid.Columns)
            {
                foreach (var nonVisibleField in nonVisibleFieldsList)
                {
                    if (gridColumn.UniqueID.Equals(nonVisibleField))
                    {
                        gridColumn.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each mapped column its translated caption. Despite the parameter name, this is
        /// called with the order grid.
        /// </summary>
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            foreach (GridColumn gridColumn in whsGrid.Columns)
            {
                string uid = gridColumn.UniqueID;
                if (TryGetValue(uid))
                {
                    var columnCaption = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uid]);
                    // A translation result starting with "Translation" is treated as missing, and
                    // the caption from FixColumnNames is kept.
                    if (!columnCaption.StartsWith("Translation"))
                    {
                        gridColumn.TitleObject.Caption = columnCaption;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the linked object type, cast to an edit-text column. A column of another type gives
        /// null from the as cast, so the assignment throws.
        /// </summary>
        private static void SetColumnLinkedButton(GridColumn gridColumn, string objectType)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = objectType;
        }
        /// <summary>
        /// Sets the column's visibility; it is used here to hide RowsHeader.
        /// </summary>
        private static void SetColumnVisible(GridColumn rowsHeaderColumn, bool isVisible)
        {
            rowsHeaderColumn.Visible = isVisible;
        }
        private static void SetColumnType(GridColumn column, BoGridColumnType gridColumnType)
        {
            column.Type = gridColumnType;
        }
        /// <summary>
        /// Sets the Editable flag on every column except those whose UID is in exceptColumns.
        /// </summary>
        private static void SetAllColumnsEditable(Grid morDataGrid, Boolean isEditable, List<String> exceptColumns)
        {
            foreach (GridColumn grdColumn in morDataGrid.Columns)
            {
                string uid = grdColumn.UniqueID;
                // Column UIDs are compared exactly, so "close" would not match "Close".
                if (exceptColumns.Contains(uid)) { continue; }
                SetColumnEditable(grdColumn, isEditable);
            }
        }
        private static void SetColumnEditable(GridColumn column, Boolean isEditable)
        {
            column.Editable = isEditable;
        }

        /// <summary>
        /// Removes a leading sequence from column captions, for example "U_Quantity" becomes
        /// "Quantity". A caption equal to the prefix alone leaves an empty sequence, and Aggregate
        /// without a seed throws InvalidOperationException on it.
        /// </summary>
        private static void FixColumnNames(Grid morDataGrid, string sequenceToRemove)
        {
            var ColumnsCount = morDataGrid.Columns.Count;
            var dt = morDataGrid.DataTable;
            var newCaption = string.Empty;
            for (int i = 0; i < ColumnsCount; i++)
            {
                var col = morDataGrid.Columns.Item(i);
                var caption = col.TitleObject.Caption;
                // Only captions that start with the sequence change, and StartsWith here uses the
                // current culture's comparison.
                if (caption.StartsWith(sequenceToRemove))
                {
                    // The remaining characters are joined back one by one into the new caption.
                    newCaption = caption
                        .Skip(sequenceToRemove.Length)
                        .Select(x => x.ToString())
                        .Aggregate((x, y) => x + y);
                    col.TitleObject.Caption = newCaption;
                }
            }
        }

        /// <summary>
        /// Returns the cell collection of a data table column by UID.
        /// </summary>
        private static DataCells GetColumn(DataTable dt, string columnUid) => dt.Columns.Item(columnUid).Cells;


        /// <summary>
        /// Writes the status text into a single data cell.
        /// </summary>
        private void SetCellCheckStatus(DataCell dataCell, string status) => dataCell.Value = status;



        /// <summary>
        /// Shared by all handler instances. It is set true by the constructor and flipped on each
        /// press of the Close header.
        /// </summary>
        private static bool selectAll;


        /// <summary>
        /// Only checks whether the UID has a translation mapping; no value is returned.
        /// </summary>
        private bool TryGetValue(string id) => columnNameToTranslationMessageMapping.ContainsKey(id);

        /// <summary>
        /// Check all checkboxes from a selected column (column, where "Select all"  was clicked)
        /// </summary>
        /// <param name="columnUid"></param>
        /// <param name="value"></param>
        private void FillColumnRows(string columnUid, string value)
        {
            // Acts on the application's active form rather than a form passed in.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            form.Freeze(true);
            try
            {
                // The "morOrdrs" grid's DataTable is the one rewritten.
                var item = form.Items.Item("morOrdrs");
                SAPbouiCOM.Grid specific = item.Specific as SAPbouiCOM.Grid;
                int rowCount = specific.Rows.Count;
                SAPbouiCOM.DataTable dt = specific.DataTable;
                
                    // The form stays frozen during the rewrite, and the finally unfreezes it even
                    // if the reload throws.
                    FastChechAll(dt, columnUid, value, rowCount);

                
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rather than setting cells one at a time, it serializes the table as data-only XML, sets
        /// the Value sibling of every ColumnUid element equal to the column, and reloads the whole
        /// table in one call. For example, "Close" across 3 rows gets 3 Values set to "N".
        /// </summary>
        private void FastChechAll(SAPbouiCOM.DataTable dt, string columnUID, string value, int countRows)
        {
            // The XML is parsed with LINQ to XML so that every matching cell can be found with a
            // single Descendants query.
            var xml = System.Xml.Linq.XDocument.Parse(dt.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly));
            foreach (var element in xml.Descendants().Where(p => p.Name == "ColumnUid" && p.Value == columnUID))
            {
                // SetElementValue replaces the existing Value element's text, or adds one if the
                // cell has none.
                element.Parent.SetElementValue("Value", value);
            }

            var s = xml.ToString();
            // Reloading in dxs_DataOnly mode replaces the rows and keeps the column definitions.
            dt.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, s);
        }
    }
}
