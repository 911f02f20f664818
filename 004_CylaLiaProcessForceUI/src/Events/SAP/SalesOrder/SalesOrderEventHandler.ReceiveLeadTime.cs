/*
 * Sets a sales order's receive date and time from its delivery date and time plus a receive lead
 * time, after the combo box item "40" changes. It then copies the header times into the matrix
 * lines when the line values in column "276" differ from the list stored under
 * ListOfShippingAddresses. The partial class also holds a lookup from DocNum and Series to
 * DocEntry on ORDR, and a helper that shifts a DateTime by an "hours:minutes" string.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.API.Queries.Query;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Queries ORDR for the DocEntry of the row matching both DocNum and Series. Returns -1
        /// when no row matches or when anything in the query throws.
        /// </summary>
        public static int GetSalesOrderDocEntry(int docNum, int series)
        {
            try
            {
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "ORDR";
                queryManager.SetSimpleResultFields(new[] { "DocEntry" });
                queryManager.SetSimpleWhereFields(new[] { "DocNum", "Series" });
                using (var docEntryList = queryManager.ExecuteSimpleParameters("", docNum, series))
                {
                    if (docEntryList.RecordCount == 0)
                    {
                        return -1;
                    }
                    // If several rows match, the value comes from the row the record set is
                    // positioned on, normally the first.
                    return (int)docEntryList.Fields.Item("DocEntry").Value;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Runs after any combo selection on the form, but does nothing unless the changed item is
        /// "40".
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "40") // "Shipping Addres"
            {
                // These item lookups sit outside the try below, so an exception here is not
                // swallowed and the form has not been frozen yet.
                var matrixItem = itemEvent.CurrentForm.Items.Item("38");
                var linesMatrix = matrixItem.Specific as Matrix;

                var shipingAddressCombobox_Item = form.Items.Item("40");
                var shipingAddressCombobox = shipingAddressCombobox_Item.Specific as ComboBox;

                var cardCode_Item = form.Items.Item("4");
                var cardCode = cardCode_Item.Specific as EditText;

                var dlvTimeE_Item = form.Items.Item("delTimeE");
                var dlvTimeE = dlvTimeE_Item.Specific as EditText;

                var dlvDateE_Item = form.Items.Item("12");
                var dlvDateE = dlvDateE_Item.Specific as EditText;

                var recTimeE_Item = form.Items.Item("recTimeE");
                var recTimeE = recTimeE_Item.Specific as EditText;
                var recDateE_Item = form.Items.Item("recDateE");
                var recDateE = recDateE_Item.Specific as EditText;
                try
                {
                    // Freezing stops redraws during the many field writes. The finally block
                    // unfreezes the form on every path.
                    form.Freeze(true);
                    var shippingType = shipingAddressCombobox.Value;
                    var bpCode = cardCode.Value;
                    DateTime date = DateTime.MinValue;
                    // A result of DateTime.MinValue means no time was found, and the delivery time
                    // field keeps its current value.
                    date = SchedulingQueries.GetValueOfDeliveryTime("", shippingType.Trim(), bpCode);
                    if (date != DateTime.MinValue)
                    {
                        // Only the time part is written, for example 14:05 becomes "1405".
                        dlvTimeE.Value = date.ToString("HHmm");
                    }
                    string dlvDateStr = dlvDateE.Value;
                    string dlvTimeStr = dlvTimeE.Value;
                    if (!string.IsNullOrEmpty(dlvDateStr))
                    {
                        DateTime dlvDate = new DateTime();
                        // Left-pads the time to four digits. "930" becomes "0000930" and then
                        // "0930", and an empty field becomes "0000", which is midnight.
                        string dlvTimeMod = $"0000{dlvTimeStr}";
                        dlvTimeMod = dlvTimeMod.Substring(dlvTimeMod.Length - 4);

                        // Joins the date and padded time, so "yyyyMMdd" plus "0930" parses to
                        // 09:30 on that day. A malformed value throws, and the empty outer catch
                        // then leaves the receive fields unchanged.
                        dlvDate = DateTime.ParseExact(dlvDateStr + dlvTimeMod, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        TimeSpan recLeadTime = SchedulingQueries.GetValueOfReceiveLeadTime("",
                                                                                            shipingAddressCombobox.Value.Trim(),
                                                                                            cardCode.Value,
                                                                                            "",
                                                                                            false,
                                                                                            dlvDate,
                                                                                            true);
                        // For example, 22:00 plus a 3-hour lead time gives 01:00 on the next day,
                        // and both receive fields reflect the rollover.
                        dlvDate += recLeadTime;
                        // The guard is on only while the two receive fields are written and is
                        // switched off right after.
                        SetGuardDeliveryAndReceiveDateTime(true);
                        recDateE.Value = dlvDate.ToString("yyyyMMdd");
                        recTimeE.Value = dlvDate.ToString("HHmm");
                        SetGuardDeliveryAndReceiveDateTime(false);
                    }
                    // int.Parse throws on a non-numeric date string. That exception also ends in
                    // the outer catch.
                    if (!string.IsNullOrEmpty(dlvDateE.Value) && int.Parse(dlvDateE.Value) != 0)
                    {
                        // Leaves out the last matrix row, so only rows 1 to RowCount-1 are read
                        // and updated.
                        int rowCount = linesMatrix.RowCount - 1;
                        var initialDate = FormDataHolder.GetResource(FormUID, ListOfShippingAddresses) as List<string>;
                        if (initialDate != null)
                        {
                            List<string> currentlyLines = new List<string>();
                            for (int i = 1; i <= rowCount; i++)
                            {
                                currentlyLines.Add(linesMatrix.GetCellSpecific("276", i).Value);
                            }
                            bool shouldReload = false;
                            // Compares position by position over the current lines. If the stored
                            // list has fewer entries, the indexer throws and the outer catch ends
                            // the handler.
                            for (int i = 0; i < currentlyLines.Count; i++)
                            {
                                if (currentlyLines[i] != initialDate[i])
                                {
                                    shouldReload = true;
                                    break;
                                }
                            }
                            if (shouldReload)
                            {
                                try
                                {
                                    SetGuardDeliveryAndReceiveDateTime(true);
                                    // The line updates run with pane 1 showing, and the form
                                    // always ends on pane 6, whatever pane was shown before.
                                    form.PaneLevel = 1;
                                    for (int i = 1; i <= rowCount; i++)
                                    {
                                        SetTimesFromHeaderIntoLine(form, i, true);
                                    }
                                    form.PaneLevel = 6;
                                }
                                finally
                                {
                                    // Being in finally, this clears the guard even when a line
                                    // update throws.
                                    SetGuardDeliveryAndReceiveDateTime(false);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Releases every COM wrapper fetched above, both item and specific. The form
                    // object itself is not released here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]{ matrixItem,
                                                                                 linesMatrix,
                                                                                 shipingAddressCombobox_Item,
                                                                                 shipingAddressCombobox,
                                                                                 cardCode_Item,
                                                                                 cardCode,
                                                                                 dlvTimeE_Item,
                                                                                 dlvTimeE,
                                                                                 dlvDateE_Item,
                                                                                 dlvDateE,
                                                                                 recTimeE_Item,
                                                                                 recTimeE,
                                                                                 recDateE_Item,
                                                                                 recDateE});
                    // Unfreezing comes last so the form redraws once with all values in place.
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Parses receiveLeadTime as "hours:minutes", for example "2:30" gives 2 h 30 min. The
        /// offset is added when trueForPlus is true and subtracted otherwise. A string without ':'
        /// makes Substring receive -1 and throw, and non-numeric parts make int.Parse throw.
        /// </summary>
        internal DateTime ChangeDateTimeByReceiveLeadTime(DateTime initialDateTime, string receiveLeadTime, bool trueForPlus = true)
        {
            int hours = 0;
            int minutes = 0;

            hours = int.Parse(receiveLeadTime.Substring(0, receiveLeadTime.IndexOf(':')));
            minutes = int.Parse(receiveLeadTime.Substring(receiveLeadTime.IndexOf(':') + 1));

            TimeSpan offsetTimeSpan = new TimeSpan();
            if (trueForPlus)
            {
                // TimeSpan normalises large parts, so "30:90" becomes 1 day 7 h 30 min.
                offsetTimeSpan = new TimeSpan(hours, minutes, 0);
            }
            else
            {
                // Negating both parts keeps them the same sign. "1:15" gives -1 h -15 min, which
                // is -01:15 in total.
                offsetTimeSpan = new TimeSpan(-hours, -minutes, 0);
            }

            DateTime result = initialDateTime.Add(offsetTimeSpan);

            return result;
        }
    }
}
