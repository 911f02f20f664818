/*
 * Turns user-defined field values of a manufacturing order into XML "Cell" elements, each holding
 * a ColumnUid and a formatted Value, and maps an order's status to a two-letter code.
 * CreateXmlElement reads each column's TypeID and EditType from CUFD for table @DORBEFEN_OMOR once
 * and keeps them in _udfMetadataCache, so later cells for the same column skip the query. The
 * runtime type name of the value, combined with that metadata, picks the formatting branch.
 */
using System;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using static CylaLia.Core.DI.Database.Parameters;
using CylaLia.Core;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    using CylaLia.Core.Helpers;
    using CylaLia.Core.Forms.Schedule;
    using CylaLia.ProcessForce.DAL;
    using CylaLia.ProcessForce.DAL.Documents.Manufacturing.ManufacturingOrder;
    using CylaLia.ProcessForce.Scheduling;
    using Diagnostics.TimeMeasurement.Activity;
    using System.Xml.Linq;
    internal partial class ScheduleResultModel
    {
        private XElement CreateXmlElement(string uid, API.Core.IUDFItem udf)
        {
            var valueType = udf.GetValueType();
            var value = udf.Value;
            // The first two characters of the uid are dropped to get the field alias, e.g.
            // "U_Shift" gives "Shift"; a uid shorter than two characters throws.
            var colName = uid.Substring(2);

            if (!_udfMetadataCache.TryGetValue(colName, out var meta))
            {

                var query = new QueryManager();
                query.SetSimpleResultFields(new[]
                    {

                    "TypeID",

                    "EditType"
                    });
                query.SetSimpleWhereFields(new[] { "TableID", "AliasID" });
                query.SimpleTableName = "CUFD";


                string type = "";

                string edit = "";

                using (var fields = query.ExecuteSimpleParameters("", "@DORBEFEN_OMOR", colName))
                    if (fields.RecordCount > 0)
                    {
                        type = fields.Fields.Item("TypeID").Value?.ToString() ?? "";
                        edit = fields.Fields.Item("EditType").Value?.ToString() ?? "";
                    }



                // When CUFD has no matching row, the empty type and edit strings are still cached,
                // so that column is not queried again and is handled by the branches that do not
                // depend on TypeID "N".
                meta = (type, edit);
                _udfMetadataCache[colName] = meta;
            }

            switch (valueType.Name)
            {
                case "string":
                case "String":
                case "Object":
                    // Text values of a numeric (TypeID "N") field default to 0 instead of an empty
                    // string when null.
                    if (meta.type == "N")
                    {
                        return new XElement("Cell",
                            new XElement("ColumnUid", uid),
                            new XElement("Value", value ?? 0));
                    }

                    return new XElement("Cell",
                        new XElement("ColumnUid", uid),
                        new XElement("Value", value ?? ""));

                case "int":
                case "Int":
                case "Int32":
                    return new XElement("Cell",
                        new XElement("ColumnUid", uid),
                        new XElement("Value", value ?? 0));

                case "double":
                case "Double":
                    // Doubles are written with six decimals in invariant culture, e.g. 2.5 becomes
                    // "2.500000", and null becomes "0.000000".
                    return new XElement("Cell",
                      new XElement("ColumnUid", uid),
                      new XElement("Value", value == null ? "0.000000" : value.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)));

                case "DateTime":
                    // A numeric field with edit type "T" holds a time: it is written as "HH:mm"
                    // (e.g. "14:30") when the 24-hour flag is set, otherwise as "hh:mmtt" (e.g.
                    // "02:30PM"); null becomes midnight.
                    if (meta.type == "N" && meta.edit == "T")
                    {
                        var time = (DateTime)(value ?? DateTime.MinValue);
                        string timeToSave = time.ToString(dateTimeFormattingInfo.h24 ? "HH:mm" : "hh:mmtt", System.Globalization.CultureInfo.InvariantCulture);
                        return new XElement("Cell",
                            new XElement("ColumnUid", uid),
                            new XElement("Value", timeToSave));
                    }
                    // Other dates use yyyyMMdd; a null value becomes DateTime.MinValue, whose
                    // "00010101" is written as an empty Value, so missing dates come out blank.
                    var dateFormatted = ((DateTime)(value ?? DateTime.MinValue)).ToString("yyyyMMdd");
                    {
                        return new XElement("Cell",
                      new XElement("ColumnUid", uid),
                      new XElement("Value", dateFormatted == "00010101" ? "" : dateFormatted));
                    }
            }
            // Type names not listed above yield null instead of a cell.
            return null;
        }


        private string GetStatus(API.Documents.ManufacturingOrder.IManufacturingOrder mor)
        {

            // Each listed status maps to a two-letter code, e.g. Planned to "NS"; any other status
            // gives an empty string.
            switch (mor.U_Status)
            {
                case API.Enumerators.ManufacturingOrderStatus.Planned: return "NS";
                case API.Enumerators.ManufacturingOrderStatus.Scheduled: return "SC";
                case API.Enumerators.ManufacturingOrderStatus.Released: return "RL";
                case API.Enumerators.ManufacturingOrderStatus.Started: return "ST";
                case API.Enumerators.ManufacturingOrderStatus.Finished: return "FI";
                case API.Enumerators.ManufacturingOrderStatus.Closed: return "CL";
            }

            return String.Empty;
        }


    }
}
