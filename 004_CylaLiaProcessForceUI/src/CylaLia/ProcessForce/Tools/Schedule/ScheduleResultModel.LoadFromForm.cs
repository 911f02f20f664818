/*
 * Copies the user's edits on the scheduling result form back onto the manufacturing orders held in
 * Results. LoadFromForm reads two checkboxes and the planning date, then serializes the "Data"
 * data table to XML and turns each Row into a dictionary from column UID to cell text. Rows are
 * matched to orders by position, so the table's row order must follow Results.Results. For each
 * order it sets series, priority, create flag, status, warehouse, classification, required date
 * and time, routing, quantity, freeze, direction, the attached planning date and its UDFs, using
 * GetValueByType to convert UDF cell text.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CylaLia.ProcessForce.API.Enumerators;
using DateAndTimeConversionsToolClass = CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        internal void LoadFromForm(Form frm)
        {
            try
            {
                var dataSources = frm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                LocksemiQuantity = (frm.Items.Item("LockQty").Specific as CheckBox).Checked;
                LinkChilds = (frm.Items.Item("Link").Specific as CheckBox).Checked;

                PlanningDate = GetDate(frm);

                var dataTable = dataSources.DataTables.Item("Data");
                var i = 0;
                var dfltPriority = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_CONFIG", "U_DfltPrty");
                var xDoc = XDocument.Parse(dataTable.GetAsXML());
                // A row with cells Create=Y and Priority=5 becomes {"Create":"Y","Priority":"5"};
                // two cells with the same ColumnUid in one row would make ToDictionary throw,
                // which reaches the outer catch.
                var data = (from p in xDoc.Descendants("Row") select p.Descendants("Cell").Select(k => new { col = k.Element("ColumnUid").Value, val = k.Element("Value").Value }).ToDictionary(o => o.col.ToString(), o => o.val.ToString())).ToList();
                var t = this.Results.Results.Count;
                foreach (IManufacturingOrder resultItem in this.Results.Results)
                {
                    try
                    {
                        // The row is chosen by position only; the finally block advances i even
                        // when a row fails, so a failing row does not shift later rows onto the
                        // wrong orders.
                        var dataRow = data[i];
                        var create = dataRow["Create"];
                        // Only orders not yet saved (DocEntry 0) take the series from the grid.
                        if (resultItem.DocEntry == 0)
                        {
                            var s = Convert.ToInt16(dataRow["Series"]);
                            resultItem.Series = s;
                        }
                        var priority = dataRow["Priority"];
                        // An empty Priority cell falls back to the default read from the
                        // configuration table.
                        resultItem.U_Priority = string.IsNullOrEmpty(priority) ? dfltPriority : Convert.ToInt16(priority);

                        (resultItem as ManufacturingOrder).Create = create == "Y";

                        var direction = dataRow["Direction"];
                        var schdate = dataRow["SchDate"];
                        var schtime = dataRow["SchTime"];

                        var dateTime = dataRow["SchDate"] == null ? DateTime.MinValue : GetDate(schdate, schtime);

                        var quantity = double.Parse(dataRow["Quantity"], System.Globalization.CultureInfo.InvariantCulture);
                        var routing = dataRow["Routing"];
                        var status = dataRow["Status"];
                        var oldStatus = ManufacturingOrderStatusConverter.Convert(resultItem.U_Status);

                        UpdateManufacturingOrderStatus(resultItem, status, null, -1);

                        resultItem.U_Warehouse = dataRow["Warehouse"];
                        resultItem.U_Classification = dataRow["Classifi"];

                        var reqDate = dataRow["ReqDate"];
                        // ParseExact rejects month and day 00, so an all-zero date is mapped to
                        // 00010101, the date of DateTime.MinValue.
                        reqDate = reqDate == "00000000" ? "00010101" : reqDate;
                        var requiredDate = DateTime.ParseExact(reqDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        var requiredTime = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(dataRow["ReqTime"], this.dateTimeFormattingInfo);
                        // Takes the date part of ReqDate and adds the time of day from ReqTime;
                        // U_RequiredDate and U_RequiredTime both receive this same combined value.
                        var reqDateTime = (requiredDate.Date) + (requiredTime.TimeOfDay);
                        resultItem.U_RequiredDate = reqDateTime;
                        resultItem.U_RequiredTime = reqDateTime;

                        if (routing != resultItem.U_RtgCode)
                        {
                            resultItem.U_RtgCode = routing;
                        }

                        // Formulas are recalculated only when the quantity really changed and the
                        // order reports that recalculation is required.
                        if (quantity != resultItem.U_Quantity)
                        {
                            resultItem.U_Quantity = quantity;
                            if (((IExtendedUDO)resultItem).RecalcRequired())
                            {
                                ((IExtendedUDO)resultItem).RecalcFormulasNew();
                            }
                        }

                        resultItem.U_Freeze = dataRow["Freeze"] == "Y" ? YesNoType.ytYes : YesNoType.ytNo;

                        // Only "F" selects forward scheduling; any other value, including empty,
                        // gives Backward.
                        resultItem.U_SchedulingMtd = direction == "F" ? PF_MORSchedulingMthd.Forward : PF_MORSchedulingMthd.Backward;

                        // The planning date is kept as an attached property under
                        // PlanningDatePropertyName rather than as a field of the order.
                        this.SetAttachedProperty(resultItem, ScheduleResultModel.PlanningDatePropertyName, dateTime);

                        var udfItems = resultItem.UDFItems.getUDFNames();
                        // Each UDF name is looked up as a column of the row; a missing column or a
                        // failed conversion throws inside the inner try, so the remaining UDFs
                        // still load.
                        for (int j = 0; j < udfItems.Length; j++)
                        {
                            try
                            { (resultItem as ManufacturingOrder).UDFItems.Item(udfItems[j]).Value = GetValueByType(dataRow[udfItems[j]], resultItem.UDFItems.Item(udfItems[j]).GetValueType()); }
                            catch (Exception ex)
                            { }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        private object GetValueByType(string value, Type type)
        {
            // Matches on the runtime type name; any type not listed falls through and gets the raw
            // string back.
            switch (type.Name)
            {
                case "string":
                case "String":
                    return value;

                case "int":
                case "Int":
                case "Int32":
                    var i = 0;
                    // Text that does not parse as an integer yields 0.
                    int.TryParse(value, out i);
                    return i;

                case "double":
                case "Double":
                    // Unlike the int and DateTime cases, this throws on empty or non-numeric text.
                    return double.Parse(value, CultureInfo.InvariantCulture);

                case "DateTime":
                    var date = DateTime.MinValue;
                    // Text not in yyyyMMdd form leaves date as DateTime.MinValue.
                    DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                    return date;
            }

            return value;
        }

        internal List<int> CreatedMrpReferences { get; set; }
    }
}
