/*
 * Holds one forecast's header fields and rows in memory, and maps a one-letter view code to a
 * ViewType.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;

namespace CylaLia.ProcessForce.Tools.Data.MRP
{
    internal class Forecast
    {
        /// <summary>
        /// Sets every field to a non-null default (empty strings, DateTime.MinValue dates, Month
        /// view, empty row list), so readers need no null checks.
        /// </summary>
        public Forecast()
        {
            Id = "";
            Code = "";
            Name = "";
            StartDate = DateTime.MinValue;
            EndDate = DateTime.MinValue;
            View = ViewType.Month;
            Rows = new List<Row>(1);
        }

        internal string Id { get; set; }
        internal string Code { get; set; }
        internal string Name { get; set; }
        internal DateTime StartDate { get; set; }
        internal DateTime EndDate { get; set; }
        internal ViewType View { get; set; }
        internal List<Row> Rows { get; set; }

        /// <summary>
        /// Matching is case-sensitive, so "d", an empty string, null or any unknown code all give
        /// Month, the same result as "M".
        /// </summary>
        internal static ViewType Convert(string value)
        {
            switch (value)
            {
                case "D":
                    return ViewType.Day;

                case "W":
                    return ViewType.Week;

                case "M":
                    return ViewType.Month;

                default:
                    return ViewType.Month;
            }
        }
    }
}
