/*
 * Fills the "Data" table of a SAP Business One form with one row per manufacturing order in
 * Results.Results. Stock figures for every item and warehouse pair are fetched up front. Each
 * order then becomes an XML row, cell by cell: fixed columns, scheduling dates formatted through
 * dateTimeFormattingInfo, delivery columns that are filled only for orders without parents, and
 * one cell per UDF. The whole document is loaded in a single LoadSerializedXML call. After that,
 * UpdateQtyForModel runs on orders of level 1 or less unless LocksemiQuantity is set, and
 * ApplyVisualChangeOnFormLoadTo finishes the form, with errors reported through ExceptionHandler
 * instead of thrown.
 */
using CylaLia.Core;
using CylaLia.Core.Callbacks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Recordset;
using CylaLia.Core.DI.SBOCollections;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WindowsForm.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Classifications;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Tools.Currency;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Mime;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    partial class ScheduleResultModel
    {
        /// <summary>
        /// The order of steps matters: stock lookup, XML build, one bulk load, quantity update on
        /// the loaded table, then visual changes.
        /// </summary>
        internal void LoadToForm(SAPbouiCOM.Form frm)
        {
            // Freezing stops redraws while the table is rebuilt. The matching Freeze(false) is in
            // finally, so the form is unfrozen even when loading fails partway.
            frm.Freeze(true);
            try
            {
                // Several orders can share an item and warehouse, so pairs may repeat. GetWhsInfo
                // is called once for all of them, and each row later picks its entry by matching
                // both item code and warehouse.
                List<Tuple<string, string>> items = Results.Results.Select(p => new Tuple<string, string>(p.U_ItemCode, p.U_Warehouse)).ToList();
                List<WhsInfo> info = GetWhsInfo(items);

                // The column UIDs written below must match columns already defined in this form's
                // "Data" table, because only data is loaded, not column definitions.
                var dt = frm.DataSources.DataTables.Item("Data");
                dt.Rows.Clear();
                int v = 0;
                // The XML nests as DataTable (Uid "Data") > Rows > Row > Cells > Cell, and each
                // Cell holds a ColumnUid and a Value.
                var ds = new XElement("DataTable", new XAttribute("Uid", "Data"));
                var rs = new XElement("Rows");
                ds.Add(rs);

                // The default priority is read once before the loop and used for every row whose
                // priority renders as an empty string.
                var priority = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_CONFIG", "U_DfltPrty");

                for (var i = 0; i < Results.Results.Count; i++)
                {
                    var mo = Results.Results[i];
                    // Moving to the last line of the SalesOrders collection makes the SalesOrder
                    // and SalesLine cells below show that line's values.
                    mo.SalesOrders.SetCurrentLine(mo.SalesOrders.Count - 1);
                    int Series = 0;
                    var Series_tmp = 0;
                    // An order with no series (0) gets a default series assigned on the order
                    // itself, so the Series cell shows that assigned value rather than 0.
                    if ((mo as ManufacturingOrder).Series == 0)
                    {
                        if (Series_tmp != 0)
                        {
                            (mo as ManufacturingOrder).Series = Series_tmp;
                        }
                        else
                        {
                            (mo as ManufacturingOrder).SetDefaultSeries();
                            Series_tmp = mo.Series;
                        }
                    }
                    Series = (mo as ManufacturingOrder).Series;
                    // w is null when no stock entry matches this item and warehouse. In that case
                    // the InStock, Availble, Commited and Ordered cells all show 0.000000.
                    var w = info.FirstOrDefault(p => p.ItemCode == mo.U_ItemCode && p.WhsCode == mo.U_Warehouse);
                    // Hours are not wrapped at 24 because days are folded into them. For example,
                    // 1 day 2 h 5 min 7 s gives 1*24+2 = 26, so the text is "26:05:07".
                    var absTime = string.Format("{0}:{1:D2}:{2:D2}", mo.U_AbsManTime.Days * 24 + mo.U_AbsManTime.Hours, mo.U_AbsManTime.Minutes, mo.U_AbsManTime.Seconds);

                    DateTime planDate = GetAttachedProperty(mo, PlanningDatePropertyName);
                    // A missing delivery date becomes DateTime.MinValue, which later produces an
                    // empty DelDate cell.
                    var deliveryDate = (mo as ManufacturingOrder).DeliveryDateTime ?? DateTime.MinValue;

                    // These UDF names drive the extra cells appended at the end of each row.
                    var propertyNames = mo.UDFItems.getUDFNames();

                    var row = new XElement("Row");

                    var cs = new XElement("Cells");

                    // Flags are written as the strings "Y" or "N".
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Create"),
                        new XElement("Value", (mo as ManufacturingOrder).Create ? "Y" : "N")));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Freeze"),
                        new XElement("Value", (mo as ManufacturingOrder).U_Freeze == YesNoType.Yes ? "Y" : "N")));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Level"),
                        new XElement("Value", (mo as ManufacturingOrder).Level)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Series"),
                        new XElement("Value", Series.ToString())));

                    // DocNum is shown only for orders already saved (DocEntry > 0). Unsaved orders
                    // show 0.
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "DocNum"),
                        new XElement("Value", (mo.DocEntry > 0) ? mo.DocNum : 0)));

                    cs.Add(new XElement("Cell",
                         new XElement("ColumnUid", "DocEntry"),
                         new XElement("Value", mo.DocEntry)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "ItemCode"),
                        new XElement("Value", mo.U_ItemCode)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "ItemName"),
                        new XElement("Value", mo.U_Description)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Revision"),
                        new XElement("Value", mo.U_Revision)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Classifi"),
                        new XElement("Value", mo.U_Classification)));

                    // Numbers use six decimals and the invariant culture, so the decimal mark is
                    // always a period whatever the user's locale. For example, 2.5 becomes
                    // "2.500000".
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Factor"),
                        new XElement("Value", mo.U_Factor.ToString("0.000000", CultureInfo.InvariantCulture))));

                    // An empty sales order number is written as "0" instead of an empty cell.
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "SalesOrder"),
                        new XElement("Value", string.IsNullOrEmpty(mo.SalesOrders.U_DocNo) ? "0" : mo.SalesOrders.U_DocNo)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "SalesLine"),
                        new XElement("Value", mo.SalesOrders.U_LineNo)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Warehouse"),
                        new XElement("Value", mo.U_Warehouse)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Quantity"),
                        new XElement("Value", mo.U_Quantity.ToString("0.000000", CultureInfo.InvariantCulture))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "InStock"),
                        new XElement("Value", w == null ? ((decimal)0).ToString("0.000000", CultureInfo.InvariantCulture) : w.inStock.ToString("0.000000", CultureInfo.InvariantCulture))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Availble"),
                        new XElement("Value", w == null ? ((decimal)0).ToString("0.000000", CultureInfo.InvariantCulture) : w.Availble.ToString("0.000000", CultureInfo.InvariantCulture))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Commited"),
                        new XElement("Value", w == null ? ((decimal)0).ToString("0.000000", CultureInfo.InvariantCulture) : w.Commited.ToString("0.000000", CultureInfo.InvariantCulture))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Ordered"),
                        new XElement("Value", w == null ? ((decimal)0).ToString("0.000000", CultureInfo.InvariantCulture) : w.Ordered.ToString("0.000000", CultureInfo.InvariantCulture))));

                    // Only Forward maps to "F". Every other scheduling method is shown as "B".
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Direction"),
                        new XElement("Value", mo.U_SchedulingMtd == PF_MORSchedulingMthd.Forward ? "F" : "B")));

                    // The priority falls back to the configured default when its string form is
                    // empty.
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Priority"),
                        new XElement("Value", String.IsNullOrEmpty((mo as ManufacturingOrder).U_Priority.ToString()) ? priority : (mo as ManufacturingOrder).U_Priority)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Status"),
                        new XElement("Value", GetStatus(mo))));

                    // The format is dateFormat plus "HH:mm" when h24 is set, or "hh:mmtt"
                    // otherwise, rendered in the invariant culture. Every "-" is then replaced by
                    // the configured separator, so 14:30 becomes "14:30" or "02:30PM".
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "StartDate"),
                        new XElement("Value", GetDate(mo.U_PlannedStartDate, mo.U_PlannedStartTime).ToString(dateTimeFormattingInfo.dateFormat + " " + (dateTimeFormattingInfo.h24 ? "HH:mm" : "hh:mmtt"), CultureInfo.InvariantCulture).Replace("-", dateTimeFormattingInfo.dateSeparator))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "EndDate"),
                        new XElement("Value", GetDate(mo.U_PlannedEndDate, mo.U_PlannedEndTime).ToString(dateTimeFormattingInfo.dateFormat + " " + (dateTimeFormattingInfo.h24 ? "HH:mm" : "hh:mmtt"), CultureInfo.InvariantCulture).Replace("-", dateTimeFormattingInfo.dateSeparator))));

                    // Recommendation and required dates use yyyyMMdd, and DateTime.MinValue is
                    // treated as no date and written as an empty string.
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "RecStDat"),
                        new XElement("Value", mo.U_RecommendationStartDate == DateTime.MinValue ? "" : mo.U_RecommendationStartDate.ToString("yyyyMMdd"))));

                    // Times go through GetTimeFromDateTimeObject using the same 24-hour setting as
                    // the date columns.
                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "RecStTim"),
                        new XElement("Value", DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(mo.U_RecommendationStartTime, dateTimeFormattingInfo.h24))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "RecEnDat"),
                        new XElement("Value", mo.U_RecommendationEndDate == DateTime.MinValue ? "" : mo.U_RecommendationEndDate.ToString("yyyyMMdd"))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "RecEnTim"),
                        new XElement("Value", DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(mo.U_RecommendationEndTime, dateTimeFormattingInfo.h24))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "AbsTime"),
                        new XElement("Value", absTime)));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "ReqDate"),
                        new XElement("Value", mo.U_RequiredDate == DateTime.MinValue ? "" : mo.U_RequiredDate.ToString("yyyyMMdd"))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "ReqTime"),
                        new XElement("Value", DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(mo.U_RequiredTime, dateTimeFormattingInfo.h24))));

                    // A null internal lead time leaves the cell empty. Otherwise the TimeSpan is
                    // converted to lead-time text.
                    cs.Add(new XElement("Cell",
                       new XElement("ColumnUid", "InLeadTime"),
                       new XElement("Value", (mo as ManufacturingOrder).InternalLeadTime == null ? "" : DateAndTimeConversionsToolClass.ConvertTimeSpanToLeadTime((mo as ManufacturingOrder).InternalLeadTime.Value))));

                    cs.Add(new XElement("Cell",
                        new XElement("ColumnUid", "Routing"),
                        new XElement("Value", mo.U_RtgCode)));

                    // SchDate and SchTime copy the recommendation start for forward scheduling and
                    // the recommendation end otherwise. A MinValue or MaxValue date leaves SchDate
                    // empty.
                    if (mo.U_SchedulingMtd == PF_MORSchedulingMthd.Forward)
                    {
                        cs.Add(new XElement("Cell",
                           new XElement("ColumnUid", "SchDate"),
                           new XElement("Value", mo.U_RecommendationStartDate == DateTime.MinValue || mo.U_RecommendationStartDate == DateTime.MaxValue ? "" : mo.U_RecommendationStartDate.ToString("yyyyMMdd"))));

                        cs.Add(new XElement("Cell",
                           new XElement("ColumnUid", "SchTime"),
                           new XElement("Value", DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(mo.U_RecommendationStartTime, dateTimeFormattingInfo.h24))));
                    }
                    else
                    {
                        cs.Add(new XElement("Cell",
                           new XElement("ColumnUid", "SchDate"),
                           new XElement("Value", mo.U_RecommendationEndDate == DateTime.MinValue || mo.U_RecommendationEndDate == DateTime.MaxValue ? "" : mo.U_RecommendationEndDate.ToString("yyyyMMdd"))));

                        cs.Add(new XElement("Cell",
                           new XElement("ColumnUid", "SchTime"),
                           new XElement("Value", DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(mo.U_RecommendationEndTime, dateTimeFormattingInfo.h24))));
                    }


                    // Delivery columns are filled only for top-level orders, meaning Parents is
                    // null or empty. Child orders get empty strings, so every row still carries
                    // the same set of cells.
                    if ((Results.Results[i] as ManufacturingOrder).Parents == null || (Results.Results[i] as ManufacturingOrder).Parents.Count == 0)
                    {

                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "DelDate"),
                            new XElement("Value", deliveryDate == DateTime.MinValue ? "" : deliveryDate.ToString("yyyyMMdd"))));

                        // The time comes from the nullable DeliveryDateTime directly, so a null
                        // delivery gives an empty DelTime.
                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "DelTime"),
                            new XElement("Value", (mo as ManufacturingOrder).DeliveryDateTime == null ? "" : DateAndTimeConversionsToolClass.GetTimeFromDateTimeObject(((DateTime)(mo as ManufacturingOrder).DeliveryDateTime), dateTimeFormattingInfo.h24))));

                        // The original delivery date uses the same date-and-time format as
                        // StartDate, and null or MinValue gives an empty string.
                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "OrgDelDaT"),
                            new XElement("Value", (mo as ManufacturingOrder).OriginalDeliveryDateTime == null || (mo as ManufacturingOrder).OriginalDeliveryDateTime == DateTime.MinValue ? "" : (((DateTime)(mo as ManufacturingOrder).OriginalDeliveryDateTime).ToString(dateTimeFormattingInfo.dateFormat + " " + (dateTimeFormattingInfo.h24 ? "HH:mm" : "hh:mmtt"), CultureInfo.InvariantCulture).Replace("-", dateTimeFormattingInfo.dateSeparator)))));
                    }
                    else
                    {
                        // Child orders get empty strings in all three delivery columns.
                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "DelDate"),
                            new XElement("Value", "")));

                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "DelTime"),
                            new XElement("Value", "")));

                        cs.Add(new XElement("Cell",
                            new XElement("ColumnUid", "OrgDelDaT"),
                            new XElement("Value", "")));
                    }

                    // Each UDF cell is built by CreateXmlElement. Any exception while reading or
                    // converting a UDF drops only that cell, and the rest of the row is still
                    // added.
                    for (int j = 0; j < propertyNames.Length; j++)
                    {
                        try
                        {
                            cs.Add(CreateXmlElement(propertyNames[j], mo.UDFItems.Item(propertyNames[j])));
                        }
                        catch (Exception)
                        {
                            //UDF Not exits; skip;
                        }
                    }

                    // The cells are attached to the row and the row to Rows only after all columns
                    // are built, so a failure earlier in the loop adds no partial row.
                    row.Add(cs);
                    rs.Add(row);
                    v++;
                }

                XDocument xDoc = new XDocument(ds);
                xDoc.Declaration = new XDeclaration("1.0", "UTF-16", null);
                // All rows reach the form in this one call after the loop, rather than being
                // inserted one at a time.
                dt.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xDoc.ToString());

                #region tempfix

                // This step runs after the XML load and receives the loaded data table. It covers
                // only orders with Level 1 or less and is skipped entirely when LocksemiQuantity
                // is true.
                if (!LocksemiQuantity)
                {
                    foreach (var r in Results.Results.Where(p => (p as ManufacturingOrder).Level <= 1))
                    {
                        UpdateQtyForModel(r.U_Quantity, r, dt);
                    }
                }

                #endregion

                // Visual changes are applied once the data and quantities are in place.
                ApplyVisualChangeOnFormLoadTo(frm);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so the caller sees no exception.
                // The table may be left cleared or only partly updated.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing here pairs with the Freeze(true) at the start, whether loading
                // succeeded or failed.
                frm.Freeze(false);
            }
        }
    }
}
