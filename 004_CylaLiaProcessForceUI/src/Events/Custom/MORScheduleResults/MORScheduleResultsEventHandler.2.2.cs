/*
 * Handles the after-validate event for edits in grid "9" of the schedule results form and applies
 * each change to the ScheduleResultModel that is stored for the form under the key "Model". Each
 * column branch finds the data table row in "Data" behind the edited grid row, reads the new value
 * and passes it, with the model row at the same index, to an Update*ForModel helper of this
 * partial class. Requested and delivery date/time are tied together by the row's lead time, so
 * editing one recomputes the other. With direction "B", the requested value is also copied into
 * the scheduled date. After those edits the row font colour and the marking of the original
 * delivery date are refreshed. Every active branch freezes the form and unfreezes it in a finally
 * block, so the form is unfrozen even on an early return or an exception.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only edits in grid "9" are handled. The column checks that follow are separate ifs,
            // but a ColUID can match at most one of them.
            if (itemEvent.ItemUID == "9")
            {
                if (itemEvent.ColUID == "Quantity")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            // The model is looked up per form UID. When LocksemiQuantity is false,
                            // the return leaves the edited value only in the data table and the
                            // model is not touched; the finally block still unfreezes the form.
                            ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                            if (!model.LocksemiQuantity)
                                return;
                            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            // A grid row number can differ from its data table row, so it is
                            // converted first. The same idx then indexes model.Results.Results,
                            // which relies on the results list having the same order as the data
                            // table rows.
                            int idx = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                            double newValue = dt.GetValue("Quantity", idx);
                            var mor = model.Results.Results[idx];
                            UpdateQtyForModel(newValue, mor, model, dt);
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }

                if (itemEvent.ColUID == "SchDate" || itemEvent.ColUID == "SchTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");

                            if (!model.LocksemiQuantity)
                                return;
                            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            int idx = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                            // An empty SchDate is replaced by DateTime.MinValue formatted as
                            // "yyyyMMdd". The check below compares against that same text, so an
                            // empty date gives DateTime.MinValue instead of a value built from
                            // date and time by model.GetDate.
                            var date = dt.GetValue("SchDate", idx) != null ? dt.GetValue("SchDate", idx).ToString("yyyyMMdd") : DateTime.MinValue.ToString("yyyyMMdd");

                            var time = dt.GetValue("SchTime", idx);

                            var newValue = date == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(date, time);

                            var mor = model.Results.Results[idx];

                            UpdateDateForModel(newValue, mor, model, dt);
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }

                if (itemEvent.ColUID == "Direction")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }

                if (itemEvent.ColUID == "ReqDate" || itemEvent.ColUID == "ReqTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            Grid grd = itemEvent.CurrentForm.Items.Item("9").Specific as Grid;

                            int idx = grd.GetDataTableRowIndex(itemEvent.Row);
                            // The row's lead time becomes a TimeSpan and delivery is requested
                            // plus lead time. For example, a request at 08:00 with a 2-hour lead
                            // time gives delivery at 10:00 the same day.
                            var ph = (TimeSpan)DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(dt.GetValue("InLeadTime", idx));
                            var reqDateValue = dt.GetValue("ReqDate", idx);
                            var reqTimeValue = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(dt.GetValue("ReqTime", idx), new DateTimeFormattingSapSettings());
                            // d1 takes the date part of ReqDate and the time of day parsed from
                            // ReqTime under the SAP formatting settings.
                            DateTime d1 = reqDateValue.Date + reqTimeValue.TimeOfDay;
                            DateTime delDate = d1 + ph;
                            DateTimeFormattingSapSettings sdname = new DateTimeFormattingSapSettings();

                            // The date is written as "yyyyMMdd". The time is written as "HH:mm" or
                            // "hh:mmtt" depending on h24, so 14:30 becomes "14:30" or "02:30PM".
                            dt.SetValue("DelDate", idx, delDate.ToString("yyyyMMdd"));
                            dt.SetValue("DelTime", idx, delDate.ToString(sdname.h24 ? "HH:mm" : "hh:mmtt"));

                            var direction = dt.GetValue("Direction", idx);
                            ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                            // The model is loaded from the current form before its result row is
                            // changed, and the row is then taken by the same data table index.
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);

                            // The delivery time is set on the order object directly, as well as
                            // through UpdateDelDateForModel below.
                            var mor = model.Results.Results[idx];
                            (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).DeliveryDateTime = delDate;
                            // For backward direction the requested moment also becomes the
                            // scheduled date/time. It is then read back and sent through the same
                            // conversion and UpdateDateForModel path as a direct SchDate edit,
                            // without the LocksemiQuantity check.
                            if (direction == "B")
                            {
                                dt.SetValue("SchDate", idx, d1.ToString("yyyyMMdd"));
                                dt.SetValue("SchTime", idx, d1.ToString(sdname.h24 ? "HH:mm" : "hh:mmtt"));
                                var newValue = (dt.GetValue("SchDate", idx) != null ? dt.GetValue("SchDate", idx).ToString("yyyyMMdd") : DateTime.MinValue.ToString("yyyyMMdd"));
                                var time = dt.GetValue("SchTime", idx);
                                var date = newValue == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(newValue, time);
                                this.UpdateDateForModel(date, mor, model, dt);
                            }

                            // The scheduled date is updated first, then requested, then delivery.
                            UpdateReqDateForModel(d1, mor, model, dt);

                            UpdateDelDateForModel(delDate, mor, model, dt);

                            // Builds the parse format from the SAP settings. With a dateFormat of
                            // "dd-MM-yyyy", a separator of "." and 24-hour time, the result would
                            // be "dd.MM.yyyy HH:mm".
                            string format = sdname.dateFormat + (sdname.h24 ? " HH:mm" : " hh:mmtt");
                            format = format.Replace("-", sdname.dateSeparator);
                            // EndDate must match that format exactly, or ParseExact throws. The
                            // exception is rethrown below after the form is unfrozen. An end at or
                            // before the requested moment colours the row green, otherwise red.
                            if (DateTime.ParseExact(dt.GetValue("EndDate", idx), format, null) <= d1)
                            {
                                System.Drawing.Color myColor = System.Drawing.Color.FromArgb(127, 182, 123);
                                // Packs the colour with red in the low byte, green in the next and
                                // blue in bits 16–23. (127,182,123) gives 127 + 182·256 +
                                // 123·65536 = 8107647.
                                int myIntField = (myColor.R | myColor.G << 8) | myColor.B << 16;
                                // CommonSetting row numbers are one higher than itemEvent.Row,
                                // hence the +1.
                                grd.CommonSetting.SetRowFontColor(itemEvent.Row + 1, myIntField);
                            }
                            else
                            {
                                // Pure red packs to 255.
                                System.Drawing.Color myColor = System.Drawing.Color.FromArgb(255, 0, 0);
                                int myIntField = (myColor.R | myColor.G << 8) | myColor.B << 16;
                                grd.CommonSetting.SetRowFontColor(itemEvent.Row + 1, myIntField);
                            }

                            // Finds the OrgDelDaT column and stores its position plus one. If no
                            // column matches, columnIdx stays 0; if several match, the last one
                            // wins.
                            var columnIdx = 0;
                            for (int j = 0; j < grd.Columns.Count; j++)
                            {
                                if (grd.Columns.Item(j).UniqueID == "OrgDelDaT")
                                {
                                    columnIdx = j + 1;
                                }
                            }

                            // Rebuilds the delivery text as "dd.MM.yy " plus the DelTime text. It
                            // equals OrgDelDaT only when the original was stored in exactly that
                            // text form.
                            var newDelDate = dt.GetValue("DelDate", idx).ToString("dd.MM.yy ") + dt.GetValue("DelTime", idx).ToString();

                            var orgNewDelDate = dt.GetValue("OrgDelDaT", idx).ToString();

                            // The original delivery cell is marked only when both texts are
                            // non-empty and differ; in every other case it is unmarked.
                            if (!string.IsNullOrEmpty(newDelDate) && !string.IsNullOrEmpty(orgNewDelDate) && newDelDate != orgNewDelDate)
                            {
                                MarkOriginalDeliveryDateTimeOnRed(grd, itemEvent.Row + 1, columnIdx);
                            }
                            else
                            {
                                UnmarkOriginalDeliveryDateTimeOnRed(grd, itemEvent.Row + 1, columnIdx);
                            }
                        }
                        catch (Exception err)
                        {
                            // The rethrow keeps the original stack trace, and the finally block
                            // still unfreezes the form.
                            throw;
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }

                // This is the inverse of the requested-date branch. Here the requested moment is
                // delivery minus lead time, so delivery at 10:00 with a 2-hour lead time gives a
                // request at 08:00.
                if (itemEvent.ColUID == "DelDate" || itemEvent.ColUID == "DelTime")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            Grid grd = itemEvent.CurrentForm.Items.Item("9").Specific as Grid;
                            int idx = grd.GetDataTableRowIndex(itemEvent.Row);

                            var ph = (TimeSpan)DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(dt.GetValue("InLeadTime", idx));
                            var delDateValue = dt.GetValue("DelDate", idx);
                            var delTimeValue = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(dt.GetValue("DelTime", idx), new DateTimeFormattingSapSettings());
                            // d1 is the delivery moment built from the DelDate date part and the
                            // parsed DelTime time of day.
                            DateTime d1 = delDateValue.Date + delTimeValue.TimeOfDay;
                            DateTime reqDate = d1 - ph;
                            DateTimeFormattingSapSettings sdname = new DateTimeFormattingSapSettings();

                            // The computed requested moment is written back in the same text
                            // formats that the requested-date branch uses for delivery.
                            dt.SetValue("ReqDate", idx, reqDate.ToString("yyyyMMdd"));
                            dt.SetValue("ReqTime", idx, reqDate.ToString(sdname.h24 ? "HH:mm" : "hh:mmtt"));
                            var direction = dt.GetValue("Direction", idx);
                            ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");

                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);

                            var mor = model.Results.Results[idx];
                            (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).DeliveryDateTime = d1;
                            // For backward direction the scheduled date/time takes the computed
                            // requested moment and goes through the same UpdateDateForModel path.
                            if (direction == "B")
                            {
                                dt.SetValue("SchDate", idx, reqDate.ToString("yyyyMMdd"));
                                dt.SetValue("SchTime", idx, reqDate.ToString(sdname.h24 ? "HH:mm" : "hh:mmtt"));

                                var newValue = (dt.GetValue("SchDate", idx) != null ? dt.GetValue("SchDate", idx).ToString("yyyyMMdd") : DateTime.MinValue.ToString("yyyyMMdd"));
                                var time = dt.GetValue("SchTime", idx);
                                var date = newValue == DateTime.MinValue.ToString("yyyyMMdd") ? DateTime.MinValue : model.GetDate(newValue, time);
                                this.UpdateDateForModel(date, mor, model, dt);
                            }

                            UpdateReqDateForModel(reqDate, mor, model, dt);

                            UpdateDelDateForModel(d1, mor, model, dt);

                            string format = sdname.dateFormat + (sdname.h24 ? " HH:mm" : " hh:mmtt");
                            format = format.Replace("-", sdname.dateSeparator);
                            // The colour test compares EndDate with the computed requested moment,
                            // not with the edited delivery moment.
                            if (DateTime.ParseExact(dt.GetValue("EndDate", idx), format, null) <= reqDate)
                            {
                                System.Drawing.Color myColor = System.Drawing.Color.FromArgb(127, 182, 123);
                                int myIntField = (myColor.R | myColor.G << 8) | myColor.B << 16;
                                grd.CommonSetting.SetRowFontColor(itemEvent.Row + 1, myIntField);
                            }
                            else
                            {
                                System.Drawing.Color myColor = System.Drawing.Color.FromArgb(255, 0, 0);
                                int myIntField = (myColor.R | myColor.G << 8) | myColor.B << 16;
                                grd.CommonSetting.SetRowFontColor(itemEvent.Row + 1, myIntField);
                            }

                            // Same column lookup as above: position plus one, 0 if absent.
                            var columnIdx = 0;
                            for (int j = 0; j < grd.Columns.Count; j++)
                            {
                                if (grd.Columns.Item(j).UniqueID == "OrgDelDaT")
                                {
                                    columnIdx = j + 1;
                                }
                            }

                            var newDelDate = dt.GetValue("DelDate", idx).ToString("dd.MM.yy ") + dt.GetValue("DelTime", idx).ToString();

                            var orgNewDelDate = dt.GetValue("OrgDelDaT", idx).ToString();

                            // The same text comparison against OrgDelDaT decides whether the
                            // original delivery cell is marked or unmarked.
                            if (!string.IsNullOrEmpty(newDelDate) && !string.IsNullOrEmpty(orgNewDelDate) && newDelDate != orgNewDelDate)
                            {
                                MarkOriginalDeliveryDateTimeOnRed(grd, itemEvent.Row + 1, columnIdx);
                            }
                            else
                            {
                                UnmarkOriginalDeliveryDateTimeOnRed(grd, itemEvent.Row + 1, columnIdx);
                            }
                        }
                        catch (Exception err)
                        {
                            throw;
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }

                // Unlike Quantity, a Factor edit updates the model regardless of LocksemiQuantity.
                if (itemEvent.ColUID == "Factor")
                {
                    if (itemEvent.ItemChanged)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                            DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            int idx = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                            // The cell value is read as a double and passed on unchanged with the
                            // model row at the same index.
                            double newValue = dt.GetValue("Factor", idx);
                            var mor = model.Results.Results[idx];
                            UpdateFactorForModel(newValue, mor, model, dt);
                        }
                        finally { itemEvent.CurrentForm.Freeze(false); }
                    }
                }
            }
        }
    }
}
