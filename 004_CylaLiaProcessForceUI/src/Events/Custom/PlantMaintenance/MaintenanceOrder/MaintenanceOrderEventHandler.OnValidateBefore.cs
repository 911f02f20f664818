/*
 * Checks time-valued fields on the maintenance order form before the client accepts them: the task
 * estimated duration column, the route order duration and hours-per-day columns, the header
 * duration and hours-per-day boxes, and the scheduled end date and time boxes. For each time field
 * the cell or box text is parsed into a TimeSpan. On success a fresh maintenance order document is
 * loaded from the form, the parsed value is set on the matching header or line property, and the
 * document is written back to the form. On failure the field is reset to a default text and the
 * event is stopped from bubbling. The form is frozen while it is read and rewritten, and the COM
 * wrappers taken along the way are released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the client validates an item. ItemUID picks the field group and, for
        /// matrices, ColUID picks the column; an item matching no case falls through the switch and
        /// nothing happens.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Shared by every branch. It is filled only by ConvertStringAsTimeSpan through ref,
            // and each branch casts it to TimeSpan only after that call returned true, so the
            // casts shown never meet null.
            TimeSpan? timeSpanValue = null;
            switch (itemEvent.ItemUID)
            {
                case "DORBEFEN_MTR1":
                    // Only the estimated duration column of this matrix is checked; edits to its
                    // other columns pass through untouched.
                    if (itemEvent.ColUID == "EstDur")
                    {
                        Form form = itemEvent.CurrentForm;
                        // Freezing stops the form from redrawing while the document is loaded from
                        // it and rewritten; the finally block unfreezes it on every exit path.
                        form.Freeze(true);
                        Items items = form.Items;
                        // Each COM object in the walk Items, Item, Matrix, Columns, Column, Cells,
                        // Cell, EditText is held in its own variable so that all of them can be
                        // released in the finally block.
                        Item item = items.Item("DORBEFEN_MTR1");
                        Matrix matrix = item.Specific as Matrix;
                        Columns columns = matrix.Columns;
                        Column column = columns.Item("EstDur");
                        Cells cells = column.Cells;
                        Cell cell = cells.Item(itemEvent.Row);
                        EditText editText = cell.Specific as EditText;
                        try
                        {
                            if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText.Value, ref timeSpanValue))
                            {
                                // A new document is created for each event rather than kept
                                // between events, so its content is whatever LoadFromForm reads
                                // from the current form.
                                IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                                maintenanceOrder.LoadFromForm(form, true);
                                maintenanceOrder.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                maintenanceOrder.Tasks.U_EstimatedDuration = (TimeSpan)timeSpanValue;
                                // Writing the document back makes the form show the document's
                                // state after the new duration has been set.
                                maintenanceOrder.LoadToForm(form);
                            }
                            else
                            {
                                // Unparsable text is replaced by a zero duration and bubbling is
                                // turned off, which in the SAP Business One UI API keeps the
                                // client from completing this validation.
                                editText.Value = "0:00:00";
                                this.SetBubbleEvent(false);
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from parsing or from the document calls only cancels
                            // the event; the exception itself is not reported.
                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The release covers the wrappers taken from the form but not the form
                            // itself, which comes from itemEvent.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText, cell, cells, column, columns, matrix, item, items);
                        }
                    }
                    break;
                case "DORBEFEN_MTR8":
                    // Two columns of this matrix are handled; edits in any other column are
                    // ignored.
                    switch (itemEvent.ColUID)
                    {
                        case "MODuration":
                            Form form1 = itemEvent.CurrentForm;
                            form1.Freeze(true);
                            Items items1 = form1.Items;
                            Item item1 = items1.Item("DORBEFEN_MTR8");
                            Matrix matrix1 = item1.Specific as Matrix;
                            Columns columns1 = matrix1.Columns;
                            Column column1 = columns1.Item("MODuration");
                            Cells cells1 = column1.Cells;
                            Cell cell1 = cells1.Item(itemEvent.Row);
                            EditText editText1 = cell1.Specific as EditText;
                            try
                            {
                                if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText1.Value, ref timeSpanValue))
                                {
                                    IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                                    maintenanceOrder.LoadFromForm(form1, true);
                                    // Same row-to-line offset as for the task matrix, here applied
                                    // to the route maintenance order lines and their duration.
                                    maintenanceOrder.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                    maintenanceOrder.RouteMaintenanceOrders.U_Duration = (TimeSpan)timeSpanValue;
                                    maintenanceOrder.LoadToForm(form1);
                                }
                                else
                                {
                                    editText1.Value = "0:00:00";
                                    this.SetBubbleEvent(false);
                                }
                            }
                            catch (Exception)
                            {
                                this.SetBubbleEvent(false);
                            }
                            finally
                            {
                                form1.Freeze(false);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText1, cell1, cells1, column1, columns1, matrix1, item1, items1);
                            }
                            break;
                        case "HrsPerDay":
                            Form form2 = itemEvent.CurrentForm;
                            form2.Freeze(true);
                            Items items2 = form2.Items;
                            Item item2 = items2.Item("DORBEFEN_MTR8");
                            Matrix matrix2 = item2.Specific as Matrix;
                            Columns columns2 = matrix2.Columns;
                            Column column2 = columns2.Item("HrsPerDay");
                            Cells cells2 = column2.Cells;
                            Cell cell2 = cells2.Item(itemEvent.Row);
                            EditText editText2 = cell2.Specific as EditText;
                            try
                            {
                                // Hours per day must also pass CheckHoursPerDayValue. Because of
                                // &&, the check runs only after a successful parse, so it sees the
                                // value this parse produced.
                                if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText2.Value, ref timeSpanValue) && MaintenanceOrderTools.CheckHoursPerDayValue(timeSpanValue))
                                {
                                    IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                                    maintenanceOrder.LoadFromForm(form2, true);
                                    maintenanceOrder.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                    maintenanceOrder.RouteMaintenanceOrders.U_HoursPerDay = (TimeSpan)timeSpanValue;
                                    maintenanceOrder.LoadToForm(form2);
                                }
                                else
                                {
                                    // Both a parse failure and a rejected value reset the cell to
                                    // eight hours, show the restriction message named by its
                                    // resource key, and cancel the event.
                                    editText2.Value = "8:00:00";
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrderTemplate_HoursPerDayRestriction");
                                    this.SetBubbleEvent(false);
                                }
                            }
                            catch (Exception)
                            {
                                this.SetBubbleEvent(false);
                            }
                            finally
                            {
                                form2.Freeze(false);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText2, cell2, cells2, column2, columns2, matrix2, item2, items2);
                            }
                            break;
                    }
                    break;
                case "MoDurTbx":
                    Form form3 = itemEvent.CurrentForm;
                    form3.Freeze(true);
                    Items items3 = form3.Items;
                    // The item is looked up by the event's own ItemUID, which equals this case
                    // label, and its Specific is the EditText itself, so only three wrappers are
                    // taken and released.
                    Item item3 = items3.Item(itemEvent.ItemUID);
                    EditText editText3 = item3.Specific as EditText;
                    // This try has no catch, so an exception propagates to the caller after the
                    // finally block has released the wrappers and unfrozen the form.
                    try
                    {
                        if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText3.Value, ref timeSpanValue))
                        {
                            IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                            maintenanceOrder.LoadFromForm(form3, true);
                            // Here the parsed value goes to the header duration rather than to a
                            // matrix line.
                            maintenanceOrder.U_Duration = (TimeSpan)timeSpanValue;
                            maintenanceOrder.LoadToForm(form3);
                        }
                        else
                        {
                            editText3.Value = "0:00:00";
                            this.SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // This branch releases the wrappers before unfreezing, the reverse of the
                        // matrix cases; both steps still run on every exit.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText3, item3, items3);
                        form3.Freeze(false);
                    }
                    break;
                case "HpDTbx":
                    Form form4 = itemEvent.CurrentForm;
                    form4.Freeze(true);
                    Items items4 = form4.Items;
                    Item item4 = items4.Item(itemEvent.ItemUID);
                    EditText editText4 = item4.Specific as EditText;
                    try
                    {
                        // The same parse-then-check rule as for the route line hours per day,
                        // applied to the header field.
                        if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText4.Value, ref timeSpanValue) && MaintenanceOrderTools.CheckHoursPerDayValue(timeSpanValue))
                        {
                            IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                            maintenanceOrder.LoadFromForm(form4, true);
                            maintenanceOrder.U_HoursPerDay = (TimeSpan)timeSpanValue;
                            maintenanceOrder.LoadToForm(form4);
                        }
                        else
                        {
                            editText4.Value = "8:00:00";
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrderTemplate_HoursPerDayRestriction");
                            this.SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText4, item4, items4);
                        form4.Freeze(false);
                    }
                    break;
                // The end date box and the end time box both lead to the same check of the
                // combined scheduled end.
                case "SchEnDtTbx":
                case "SchEnTmTbx":
                    // Unlike the other cases, this branch neither freezes the form nor releases
                    // COM objects, and it never cancels the event, so the entry is accepted and
                    // only overwritten afterwards when it fails the check.
                    Form form5 = itemEvent.CurrentForm;
                    IMaintenanceOrder maintenanceOrderNew = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CMOR) as IMaintenanceOrder;
                    maintenanceOrderNew.LoadFromForm(form5, true);
                    // The check and the default-setter are called through the concrete
                    // MaintenanceOrder type; non-blank returned text means the scheduled end
                    // failed the check.
                    string errorMessage = (maintenanceOrderNew as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder).CheckScheduledEndDateAndTime();
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        // The returned text goes with the restriction resource key to the error
                        // status bar. The end date is then reset to the document's default and
                        // written back over the user's entry.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_MaintenanceOrderTemplate_EndDateRestriction", errorMessage);
                        (maintenanceOrderNew as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder).SetDefaultEndDate();
                        maintenanceOrderNew.LoadToForm(form5);
                    }
                    break;
            }
        }
    }
}
