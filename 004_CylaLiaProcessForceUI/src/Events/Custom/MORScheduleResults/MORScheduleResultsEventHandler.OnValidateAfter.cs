/*
 * Reacts to edits in grid "9" once SAP has validated them, with one branch per edited column:
 * Quantity, SchDate/SchTime, Direction, ReqDate/ReqTime, DelDate/DelTime and Factor. Each branch
 * freezes the form and reads the edited row from the form's "Data" data table. It then takes the
 * ScheduleResultModel stored for this form under "Model", picks the result at the same row index,
 * and hands the new value to the matching Update...ForModel helper. The request and delivery
 * branches also derive one end from the other through the row's lead time and recolor the row and
 * its original-delivery cell.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    internal partial class MORScheduleResultsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only an actual change to the Quantity column is handled here; other items or columns
            // fall through to the later checks.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Quantity" && itemEvent.ItemChanged)
            {
                // Freezing suspends redrawing while several cells and the model are updated. The
                // finally block unfreezes the form whether the branch finishes, returns early or
                // throws.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    // The model is kept per form, keyed by FormUID and the name "Model", so every
                    // branch works on the same model instance for this form.
                    ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");

                    // Quantity edits reach the model only when the model's LocksemiQuantity flag
                    // is set. Otherwise the method returns at once, and the finally block still
                    // unfreezes the form.
                    if (!model.LocksemiQuantity)
                    {
                        return;
                    }
                    DataTable LocalTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    // GetDataTableRowIndex turns the grid's visual row into the data table row.
                    // That same index also selects the entry in model.Results.Results, so the
                    // results list must stay in the same order as the data table rows.
                    var currentRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    double Quantity = LocalTable.GetValue("Quantity", currentRow);

                    var mor = model.Results.Results[currentRow];
                    UpdateQtyForModel(Quantity, mor, model, LocalTable);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }


            }
            if (itemEvent.ItemUID == "9")
            {
                if (itemEvent.ColUID == "SchDate" || itemEvent.ColUID == "SchTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");

                            // As with Quantity, schedule date and time edits are pushed to the
                            // model only while LocksemiQuantity is set.
                            if (!model.LocksemiQuantity)
                            {
                                return;
                            }
                            DataTable LocalTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                            var currentRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                            // An empty SchDate cell is replaced by DateTime.MinValue formatted as
                            // "00010101". This gives a sentinel that the next step can recognise.
                            var SchDate = LocalTable.GetValue("SchDate", currentRow) == null ? DateTime.MinValue.ToString("yyyyMMdd") : LocalTable.GetValue("SchDate", currentRow).ToString("yyyyMMdd");
                            var SchTime = LocalTable.GetValue("SchTime", currentRow);

                            // If the sentinel is seen, the start becomes DateTime.MinValue and
                            // GetDate is not called. Otherwise GetDate builds the start from the
                            // "yyyyMMdd" date text and the time cell.
                            var startDate = SchDate == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(SchDate, SchTime);

                            var mor = model.Results.Results[currentRow];
                            UpdateDateForModel(startDate, mor, model, LocalTable);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                }

            }
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Direction" && itemEvent.ItemChanged)
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
            if (itemEvent.ItemUID == "9")
            {
                if (itemEvent.ColUID == "ReqDate" || itemEvent.ColUID == "ReqTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            // This branch treats the requested date/time as the start and adds the
                            // row's lead time to get the delivery moment. It then writes that
                            // moment back into the grid, the model and the row coloring.
                            DataTable LocalTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                            var currentRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                            var InLeadTime = LocalTable.GetValue("InLeadTime", currentRow);
                            // The lead time cell is turned into a TimeSpan so it can be added to,
                            // or subtracted from, a DateTime.
                            TimeSpan SchLeadTime = DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(InLeadTime);
                            var ReqDate = LocalTable.GetValue("ReqDate", currentRow);
                            // The time cell is text in the user's SAP time format, so it is parsed
                            // with the UI connection's date/time settings.
                            var ReqTime = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(LocalTable.GetValue("ReqTime", currentRow), DateTimeFormattingSapSettings.InitializeFromUIConnection());

                            // Only the calendar part of ReqDate and the time of day of ReqTime are
                            // kept. For example, a request at 08:00 with a 30 hour lead time gives
                            // a delivery at 14:00 on the following day.
                            DateTime startDate = ReqDate.Date + ReqTime.TimeOfDay;
                            DateTime deliveryDate = startDate + SchLeadTime;
                            DateTimeFormattingSapSettings settings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
                            LocalTable.SetValue("DelDate", currentRow, deliveryDate.ToString("yyyyMMdd"));
                            // Times are written back as "HH:mm" or "hh:mmtt", depending on whether
                            // SAP is set to a 24 hour clock. Dates are always written as
                            // "yyyyMMdd".
                            LocalTable.SetValue("DelTime", currentRow, deliveryDate.ToString(settings.h24 ? "HH:mm" : "hh:mmtt"));

                            // Direction is read before the model is reloaded from the form. A
                            // value of "B" below makes the scheduled start follow the requested
                            // start.
                            var direction = LocalTable.GetValue("Direction", currentRow);
                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                            // The form is loaded into the stored model before the row's result is
                            // taken and changed, so the following updates act on the reloaded
                            // model.
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            // The row's result gets the new delivery moment as its
                            // DeliveryDateTime before any Update helper runs.
                            var mor = model.Results.Results[currentRow];
                            (mor as ManufacturingOrder).DeliveryDateTime = deliveryDate;

                            if (direction == "B")
                            {
                                // When Direction is "B", the requested date and time are copied
                                // into the schedule columns. They are then read back through the
                                // same sentinel path as a direct SchDate edit, so the model gets
                                // the same start value.
                                LocalTable.SetValue("SchDate", currentRow, ReqDate.ToString("yyyyMMdd"));
                                LocalTable.SetValue("SchTime", currentRow, ReqTime.ToString(settings.h24 ? "HH:mm" : "hh:mmtt"));
                                var SchDate = LocalTable.GetValue("SchDate", currentRow) == null ? DateTime.MinValue.ToString("yyyyMMdd") : LocalTable.GetValue("SchDate", currentRow).ToString("yyyyMMdd");
                                var SchTime = LocalTable.GetValue("SchTime", currentRow);

                                var schStartDate = SchDate == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(SchDate, SchTime);
                                UpdateDateForModel(schStartDate, mor, model, LocalTable);
                            }

                            // The request and delivery updates run after any schedule update, so
                            // they see the model state that the schedule update left behind.
                            UpdateReqDateForModel(startDate, mor, model, LocalTable);
                            UpdateDelDateForModel(deliveryDate, mor, model, LocalTable);
                            //for coloring

                            string dateSAPformat = settings.dateFormat + " " + (settings.h24 ? "HH:mm" : "hh:mmtt");
                            // The SAP date format uses "-" as a placeholder separator, which is
                            // replaced with the configured one. For example, "dd-MM-yyyy" with
                            // separator "." becomes "dd.MM.yyyy HH:mm" on a 24 hour clock.
                            dateSAPformat = dateSAPformat.Replace("-", settings.dateSeparator);
                            // EndDate is stored as formatted text, so it is parsed with the same
                            // format and the current culture. A value in another format makes
                            // ParseExact throw. A row whose end is on or before the requested
                            // start is colored green; any later end turns it red.
                            if ((DateTime)DateTime.ParseExact(LocalTable.GetValue("EndDate", currentRow), dateSAPformat, null) <= startDate)
                            {
                                System.Drawing.Color color = System.Drawing.Color.FromArgb(127, 182, 123);
                                // SAP expects colors packed as R + G·256 + B·65536. The green used
                                // here packs to 127 + 46592 + 8060928 = 8107647, and the red
                                // further down packs to 255.
                                int iColor = color.R + (color.G << 8) + (color.B << 16);
                                (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).CommonSetting.SetRowFontColor(itemEvent.Row + 1, iColor);
                            }
                            else
                            {
                                System.Drawing.Color color = System.Drawing.Color.Red;
                                int iColor = color.R + (color.G << 8) + (color.B << 16);
                                (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).CommonSetting.SetRowFontColor(itemEvent.Row + 1, iColor);
                            }


                            // This loop finds the grid column whose UniqueID is "OrgDelDaT" and
                            // stores its index plus one. If no such column exists, nColumn stays
                            // 0. If several match, the last one wins.
                            int nColumn = 0;
                            for (int N = 0; N < (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).Columns.Count; N++)
                            {
                                if ((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).Columns.Item(N).UniqueID == "OrgDelDaT")
                                {
                                    nColumn = N + 1;
                                }
                            }

                            // The new delivery is rebuilt as text ("dd.MM.yy " plus the time cell)
                            // and compared with the OrgDelDaT text as a plain string. Any
                            // difference in formatting therefore counts as a changed delivery and
                            // marks the original cell red.
                            var d = LocalTable.GetValue("DelDate", currentRow).ToString("dd.MM.yy ") + LocalTable.GetValue("DelTime", currentRow).ToString();
                            var orgDelDate = LocalTable.GetValue("OrgDelDaT", currentRow).ToString();
                            if (!string.IsNullOrEmpty(d) && !string.IsNullOrEmpty(orgDelDate)
                                && d != orgDelDate)
                            {
                                // Grid rows are passed as Row + 1 here and in the row coloring,
                                // because CommonSetting numbers rows from one.
                                MarkOriginalDeliveryDateTimeOnRed((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid), itemEvent.Row + 1, nColumn);
                            }
                            else
                            {
                                UnmarkOriginalDeliveryDateTimeOnRed((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid), itemEvent.Row + 1, nColumn);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {

                            itemEvent.CurrentForm.Freeze(false);
                        }

                    }

                }

            }
            if (itemEvent.ItemUID == "9")
            {
                if (itemEvent.ColUID == "DelDate" || itemEvent.ColUID == "DelTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            // This branch is the reverse of the request branch: the delivery
                            // date/time is the fixed end, and the lead time is subtracted from it
                            // to get the requested start.
                            DataTable LocalTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                            var currentRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                            var InLeadTime = LocalTable.GetValue("InLeadTime", currentRow);
                            TimeSpan SchLeadTime = DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(InLeadTime);
                            var DelDate = LocalTable.GetValue("DelDate", currentRow);
                            var DelTime = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(LocalTable.GetValue("DelTime", currentRow), DateTimeFormattingSapSettings.InitializeFromUIConnection());

                            DateTime endDateTime = DelDate.Date + DelTime.TimeOfDay;
                            // For example, a delivery at 14:00 with a 30 hour lead time gives a
                            // requested start at 08:00 on the previous day.
                            var startDateTime = endDateTime - SchLeadTime;

                            DateTimeFormattingSapSettings settings = DateTimeFormattingSapSettings.InitializeFromUIConnection();

                            // The derived start is written back to the request columns in the same
                            // text formats that the request branch writes.
                            LocalTable.SetValue("ReqDate", currentRow, startDateTime.ToString("yyyyMMdd"));
                            LocalTable.SetValue("ReqTime", currentRow, startDateTime.ToString(settings.h24 ? "HH:mm" : "hh:mmtt"));

                            var direction = LocalTable.GetValue("Direction", currentRow);

                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            var mor = model.Results.Results[currentRow];
                            (mor as ManufacturingOrder).DeliveryDateTime = endDateTime;

                            // With Direction "B", the schedule columns take the derived requested
                            // start rather than a start taken from the request columns.
                            if (direction == "B")
                            {
                                LocalTable.SetValue("SchDate", currentRow, startDateTime.ToString("yyyyMMdd"));
                                LocalTable.SetValue("SchTime", currentRow, startDateTime.ToString(settings.h24 ? "HH:mm" : "hh:mmtt"));

                                var SchDate = LocalTable.GetValue("SchDate", currentRow) == null ? DateTime.MinValue.ToString("yyyyMMdd") : LocalTable.GetValue("SchDate", currentRow).ToString("yyyyMMdd");
                                var SchTime = LocalTable.GetValue("SchTime", currentRow);

                                var startDate = SchDate == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(SchDate, SchTime);

                                UpdateDateForModel(startDate, mor, model, LocalTable);
                                
                            }
                            
                            // Request and delivery are updated after any schedule change, as in
                            // the request branch, using the derived start and the edited end.
                            UpdateReqDateForModel(startDateTime, mor, model, LocalTable);
                            UpdateDelDateForModel(endDateTime, mor, model, LocalTable);

                            //for coloring

                            string formatString = settings.dateFormat + " " + (settings.h24 ? "HH:mm" : "hh:mmtt");
                            formatString = formatString.Replace("-", settings.dateSeparator);
                            // The row color is chosen the same way as in the request branch: green
                            // if EndDate is on or before the derived start, red otherwise.
                            if ((DateTime)DateTime.ParseExact(LocalTable.GetValue("EndDate", currentRow), formatString, null) <= startDateTime)
                            {

                                System.Drawing.Color color = System.Drawing.Color.FromArgb(127, 182, 123);
                                int iColor = color.R + (color.G << 8) + (color.B << 16);
                                (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).CommonSetting.SetRowFontColor(itemEvent.Row + 1, iColor);
                            }
                            else
                            {
                                System.Drawing.Color color = System.Drawing.Color.Red;
                                int iColor = color.R + (color.G << 8) + (color.B << 16);
                                (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).CommonSetting.SetRowFontColor(itemEvent.Row + 1, iColor);

                            }

                            int nColumn = 0;
                            for (int N = 0; N < (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).Columns.Count; N++)
                            {
                                if ((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).Columns.Item(N).UniqueID == "OrgDelDaT")
                                {
                                    nColumn = N + 1;
                                }
                            }

                            // The same string comparison against OrgDelDaT decides whether the
                            // original delivery cell is marked red or unmarked.
                            var d = LocalTable.GetValue("DelDate", currentRow).ToString("dd.MM.yy ") + LocalTable.GetValue("DelTime", currentRow).ToString();
                            var orgDelDate = LocalTable.GetValue("OrgDelDaT", currentRow).ToString();
                            if (!string.IsNullOrEmpty(d) && !string.IsNullOrEmpty(orgDelDate)
                                && d != orgDelDate)
                            {
                                MarkOriginalDeliveryDateTimeOnRed((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid), itemEvent.Row + 1, nColumn);
                            }
                            else
                            {
                                UnmarkOriginalDeliveryDateTimeOnRed((itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid), itemEvent.Row + 1, nColumn);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {

                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                }

            } 
            // Factor edits are passed to the model for any row, without the LocksemiQuantity check
            // that Quantity and schedule edits need.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Factor" && itemEvent.ItemChanged)
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                    DataTable LocalTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    var currentRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    // The Factor cell is read as a double from the data table row that matches the
                    // edited grid row.
                    double Factor = LocalTable.GetValue("Factor", currentRow);

                    var mor = model.Results.Results[currentRow];
                    UpdateFactorForModel(Factor, mor, model, LocalTable);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }


            }

        }
    }
}
