/*
 * Carries one set of cost figures for an item: a fixed overhead subtotal, a variable overhead
 * subtotal and the item cost, optionally tied to a warehouse. The class only stores the values it
 * is given and does no arithmetic of its own. Which constructor is used decides whether the
 * figures belong to a warehouse.
 */
using CylaLia.Core.Application;
using CylaLia.Core.BinExport.Excel;
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DocumentFormat;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Calendar.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.CostAccounting.ItemCosting;
using CylaLia.ProcessForce.API.Documents.Items;
using CylaLia.ProcessForce.API.Master;
using CylaLia.ProcessForce.API.SalesOrderAnalysis;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Scheduling;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Gantt.Legend.Legendowanie;
using CylaLia.ProcessForce.Performer.Gantt;
using CylaLia.ProcessForce.Performer.Gantt.Resources;
using CylaLia.ProcessForce.Performer.Gantt.Tasks;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.Pfd.Data;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Calendar;
using CylaLia.ProcessForce.UI.Forms.Controls;
using CylaLia.ProcessForce.UI.MyCustomForms.Links;
using CylaLia.ProcessForce.UI.Tool.Scheduling;
using Newtonsoft.Json;
using SAPbouiCOM;
using System.Collections.Concurrent;
using St = CylaLia.ProcessForce.API.Enumerators;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The three amounts are independent stored values; ItemCost is not recomputed from the two
    /// subtotals when either one changes.
    /// </summary>
    class Cost
    {
        public string Warehouse { get; set; }
        public double FixedOhSubTotal { get; set; }
        public double VariableOhSubTotal { get; set; }
        public double ItemCost { get; set; }
        /// <summary>
        /// Stores the arguments exactly as passed, with no rounding and no check for negative
        /// amounts.
        /// </summary>
        public Cost(string warehouse, double fixOh, double varOh, double itemCost)
        {
            Warehouse = warehouse;
            FixedOhSubTotal = fixOh;
            VariableOhSubTotal = varOh;
            ItemCost = itemCost;
        }
        /// <summary>
        /// Warehouse is not assigned here, so it stays null rather than empty, and code that reads
        /// Warehouse from such an instance has to allow for null.
        /// </summary>
        public Cost(double fixOh, double varOh, double itemCost)
        {
            FixedOhSubTotal = fixOh;
            VariableOhSubTotal = varOh;
            ItemCost = itemCost;
        }
    }
}
