/*
 * Implements three context-menu actions for a manufacturing order form. Rescheduling copies the
 * operation-resource grid into its DB data source and loads the form into a manufacturing order
 * object. It then fills missing planned dates and runs the scheduler, writes the result back, and
 * rebuilds the grid. The two receipt actions build a pick-receipt action for the order's DocEntry
 * with a scrap or co-product receipt type. On success they open the new inventory entry and may
 * reopen the order. Both receipt methods store the loaded order in the class field
 * manufacturingOrderUdo, which other parts of this partial class share.
 */
using System;
using System.Collections.Generic;
using System.Data;

using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.UI;

using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Reschedules the order's operations, then leaves the form in update mode so the new times
        /// can be saved.
        /// </summary>
        private void CrealculateOperaitionTimes(Form manufacturingOrderForm)
        {
            try
            {
                // The form stays frozen during the whole update; the finally block unfreezes it,
                // including after the early return and after errors.
                manufacturingOrderForm.Freeze(true);
                var manufacturingOrderUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                var formDataTable = manufacturingOrderForm.DataSources.DataTables.Item("OprRscGrdDT");
                var formDBDataSource = manufacturingOrderForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
                // With an empty grid, no copying or rebuilding happens and the keys and previous
                // values stay empty.
                var hasRows = formDataTable.Rows.Count != 0;
                var previousResource = "";
                var previousOperation = "";
                var previousResourceOperation = "";
                var keys = new List<string>();
                if (hasRows)
                {
                    // The first grid row's three codes are kept so they can be passed back when
                    // the grid is rebuilt after scheduling.
                    previousResource = formDataTable.GetValue("U_RtgCode", 0).ToString();
                    previousOperation = formDataTable.GetValue("U_OprCode", 0).ToString();
                    previousResourceOperation = formDataTable.GetValue("U_RtgOprCode", 0).ToString();

                    keys = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };

                    // Grid edits must reach the DB data source before LoadFromForm, or the
                    // scheduler would work on stale operation rows.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(formDataTable, formDBDataSource, keys);

                }

                (manufacturingOrderUdo as UIUDOBean).LoadFromForm(manufacturingOrderForm);
                switch (manufacturingOrderUdo.U_SchedulingMtd)
                {
                    case PF_MORSchedulingMthd.Forward:
                        // Forward scheduling needs an end date; MinValue or MaxValue counts as
                        // unset. Both end date and end time are then taken from one DateTime that
                        // merges the required date and required time.
                        if (manufacturingOrderUdo.U_PlannedEndDate == DateTime.MinValue || manufacturingOrderUdo.U_PlannedEndDate == DateTime.MaxValue)
                        {
                            var plannedEndDate =
                                manufacturingOrderUdo.U_RequiredDate
                                    .MergeDateAndTimeObjectsIntoOne(manufacturingOrderUdo.U_RequiredTime);
                            manufacturingOrderUdo.U_PlannedEndDate = plannedEndDate;
                            manufacturingOrderUdo.U_PlannedEndTime = plannedEndDate;
                        }
                        break;
                    case PF_MORSchedulingMthd.Backward:
                        // Backward scheduling needs a start date; when unset it falls back to the
                        // company date, and the start time is left unchanged.
                        if (manufacturingOrderUdo.U_PlannedStartDate == DateTime.MinValue ||
                            manufacturingOrderUdo.U_PlannedStartDate == DateTime.MaxValue)
                        {
                            manufacturingOrderUdo.U_PlannedStartDate = ConnectionHolder.GetCompanyDate();
                        }
                        break;

                }

                // A frozen order gets an error message and is not scheduled, but execution still
                // continues: the form is reloaded, the grid rebuilt and the reschedule flag set.
                if (manufacturingOrderUdo.U_Freeze == YesNoType.Yes)
                {
                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("MOR_CantRescheduleForFreezedMOR"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                else
                {
                    var scheduleManager = new ScheduleManager(string.Empty);
                    scheduleManager.Schedule(manufacturingOrderUdo, true, true);
                    // When every task is frozen, the method returns before LoadToForm, so the form
                    // keeps its earlier values; only the finally block still runs.
                    if ((manufacturingOrderUdo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).AllTaskAreFreeze)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORCantRescheduleAleTasksAreFreeze"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                }
                (manufacturingOrderUdo as UIUDOBean).LoadToForm(manufacturingOrderForm);
                if (hasRows)
                {
                    var values = new System.Collections.Generic.Dictionary<string, string>();
                    values.Add("U_RtgCode", previousResource);
                    values.Add("U_OprCode", previousOperation);
                    values.Add("U_RtgOprCode", previousResourceOperation);
                    // Old rows are removed first so the grid is rebuilt only from the DB data
                    // source, which LoadToForm has just refreshed.
                    formDataTable.Rows.Clear();

                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(formDataTable, formDBDataSource, values);

                    ManufacturingOrderEventHandler.FillDynamiclyResourceGrid(formDataTable);

                    // Changes made through code do not switch an OK-mode form into update mode on
                    // their own; this switch lets the user save.
                    if (manufacturingOrderForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        manufacturingOrderForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }


                try
                {
                    // Shows the hidden "dummy" edit item, writes the company date and time into
                    // it, then restores the previous focus and hides it again. Any failure here,
                    // such as a missing item, is ignored and does not stop rescheduling.
                    string active = manufacturingOrderForm.ActiveItem;
                    Item it = manufacturingOrderForm.Items.Item("dummy");
                    it.Visible = true;
                    (it.Specific as EditText).Value = ConnectionHolder.GetCompanyDateTime().ToString();
                    manufacturingOrderForm.ActiveItem = active;
                    it.Visible = false;
                }
                catch { }
                // Marks the form as rescheduled through the "Resch" user data source.
                manufacturingOrderForm.DataSources.UserDataSources.Item("Resch").Value = "Y";

                if (manufacturingOrderForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    manufacturingOrderForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (CylaLia.ProcessForce.API.Scheduling.CannotRescheduleManufacturingOrderNotCorrectStatusesException ex)
            {
                // This exception gets a fixed translated message instead of its own text; any
                // other exception shows its own message.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_CannotRescheduleIfWorkingPDCTask"), ex);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex);
            }

            finally
            {
                manufacturingOrderForm.Freeze(false);
            }
        }

        /// <summary>
        /// Creates a scrap receipt for the order on the given form.
        /// </summary>
        private void CreateInventoryGenEntryScrpas(Form manufacturingOrderForm)
        {
            var pickOrderDoReceiptForProdReceipt = UdoFactoryClass.CreateAction(string.Empty, ActionType.PickOrderdReceiptForProdReceipt) as ICreatePickReceiptForProductionReceipt;
            // Assigns the shared class field rather than a local, so the loaded order stays
            // available to the rest of the class.
            manufacturingOrderUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (manufacturingOrderUdo as UIUDOBean).LoadFromForm(manufacturingOrderForm);
            pickOrderDoReceiptForProdReceipt.AddManufacturingOrderDocEntry(manufacturingOrderUdo.DocEntry);

            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_Scraps_Receipt"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            pickOrderDoReceiptForProdReceipt.ReceiptType = PickOrderdReceiptType.Scrap;
            object docEntry;
            // DoAction reports success and returns the new document's entry; on failure nothing is
            // opened.
            if (pickOrderDoReceiptForProdReceipt.DoAction(out docEntry))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_53", docEntry.ToString(), ObjectTypes.InventoryGenEntry);
                // Reopens the order form with its own DocEntry so it shows data that reflects the
                // new receipt.
                FormOpener.OpenDocumentForm(manufacturingOrderForm, manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
            }
        }
        /// <summary>
        /// Creates a co-product receipt; the order is read from the form parameter.
        /// </summary>
        private void CreateInventoryGenEntryCoproducts(Form form, Form manufacturingOrderForm)
        {
            var pickOrderDoReceiptForProdReceipt = UdoFactoryClass.CreateAction(string.Empty, ActionType.PickOrderdReceiptForProdReceipt) as ICreatePickReceiptForProductionReceipt;
            manufacturingOrderUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (manufacturingOrderUdo as UIUDOBean).LoadFromForm(form);
            pickOrderDoReceiptForProdReceipt.AddManufacturingOrderDocEntry(manufacturingOrderUdo.DocEntry);

            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_Coproducts_Receipt"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            pickOrderDoReceiptForProdReceipt.ReceiptType = PickOrderdReceiptType.CoProduct;
            object docEntry;
            if (pickOrderDoReceiptForProdReceipt.DoAction(out docEntry))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_53", docEntry.ToString(), ObjectTypes.InventoryGenEntry);
                // Unlike the scrap path, the order form is reopened only when the configuration
                // field U_RefrMoFrm equals "Y".
                if ((QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y")))
                {

                    FormOpener.OpenDocumentForm(form, manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                }
            }
        }
    }
}
