using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

// What the order screen's right-click after-click half (004 ManufacturingOrderContextMenuEventHandler
// .6, .7, .10-.13, .27) reads of the order: the resource lines' planned times, dates and costs through the
// interface, the resource properties child (@DORBEFEN_MOR17, a child of the order's object in 001 and a
// data source of the order screen), the copy of an order, the operation binding screen's operations, and
// the order's UI engine IUIManufacturingOrder.
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperationResources
    {
        DateTime U_QueueStartDate { get; set; }
        DateTime U_QueueStartTime { get; set; }
        DateTime U_QueueEndDate { get; set; }
        DateTime U_QueueEndTime { get; set; }
        DateTime U_StockStartDate { get; set; }
        DateTime U_StockStartTime { get; set; }
        DateTime U_StockEndDate { get; set; }
        DateTime U_StockEndTime { get; set; }
        TimeSpan U_QueueTotal { get; }
        TimeSpan U_SetupTotal { get; }
        TimeSpan U_RunTotal { get; }
        TimeSpan U_StockTotal { get; }
        double U_QFixedCost { get; set; }
        double U_QVariableCost { get; set; }
        double U_SFixedCost { get; set; }
        double U_SVariableCost { get; set; }
        double U_RFixedCost { get; set; }
        double U_RVariableCost { get; set; }
        double U_LFixedCost { get; set; }
        double U_LVariableCost { get; set; }
        double ReceiptedQuantity { get; set; }
        TimeSpan CalculateResourceRunTime(double quantity);
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public double U_QFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_QVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_SFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_SVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RVariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_LFixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_LVariableCost { get { return Get<double>(); } set { Set(value); } }

        /// <summary>The line's run time for the quantity, by its run rate (as CalculateResurceEffort counts it).</summary>
        public TimeSpan CalculateResourceRunTime(double quantity)
        {
            return CalculateResurceEffort(quantity).RunTime;
        }
    }

    public partial interface IManufacturingOrder
    {
        /// <summary>Makes the order a new order's copy of itself (the screen's Copy entry loads it back as a duplicate).</summary>
        void Clone();
    }

    /// <summary>The order's UI engine: what the order screen's handlers do on the form through the order.</summary>
    public partial interface IUIManufacturingOrder : IManufacturingOrder, UIUDOBean
    {
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        /// <summary>
        /// A judgement (no file says what a copy keeps): the copy is a planned order with nothing made yet, so
        /// its status is not scheduled and the actual quantities of the header and of the item, co-product and
        /// scrap lines are cleared; its key and number go when it is loaded as a duplicate.
        /// </summary>
        public void Clone()
        {
            U_Status = ManufacturingOrderStatus.NotScheduled;
            U_ActualQty = 0;
            foreach (IManufacturingOrderComponent line in Items.Cast<IManufacturingOrderComponent>()
                .Concat(Coproducts.Cast<IManufacturingOrderComponent>()).Concat(Scraps.Cast<IManufacturingOrderComponent>()))
            {
                line.U_ActualQty = 0;
            }
        }


        /// <summary>The order's routing operations into the operation binding screen's grid table (OBOpDT).</summary>
        public void LoadOperationsToDataTable(Form form)
        {
            DataTable table = form.DataSources.DataTables.Item("OBOpDT");
            table.Rows.Clear();
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations.Where(p => p.IsRowFilled()))
            {
                int row = table.Rows.Count;
                table.Rows.Add(1);
                table.SetValue("U_RtgOprCode", row, operation.U_RtgOprCode);
                table.SetValue("U_OprCode", row, operation.U_OprCode);
                table.SetValue("OperName", row, operation.OperationName);
            }
        }

        /// <summary>The order's routing operations as the operation binding screen's operation choice (OBPoprCbx: U_RtgOprCode, described by the operation's code).</summary>
        public void LoadOperationsToComboBox(Form form)
        {
            ComboBox combo = (ComboBox)form.Items.Item("OBPoprCbx").Specific;
            while (combo.ValidValues.Count > 0)
            {
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations.Where(p => p.IsRowFilled()))
            {
                combo.ValidValues.Add(operation.U_RtgOprCode.ToString(), operation.U_OprCode);
            }
        }
    }
}
