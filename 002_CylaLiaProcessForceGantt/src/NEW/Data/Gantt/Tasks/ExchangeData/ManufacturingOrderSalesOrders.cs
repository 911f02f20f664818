/*
 * Links a manufacturing order to one sales order line: document entry and number, reference,
 * business partner code and name, item, quantity, line number and a Guid hash, with no logic.
 */
using System;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class ManufacturingOrderSalesOrders
    {
        public ManufacturingOrderSalesOrders() { }
        public int SalesOrderDocEntry { get; set; }
        public string Reference { get; set; }
        public int SalesOrderDocNum { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public double Quantity { get; set; }
        public Guid Hash { get; set; }
        public int LineNum { get; set; }
    }
}
