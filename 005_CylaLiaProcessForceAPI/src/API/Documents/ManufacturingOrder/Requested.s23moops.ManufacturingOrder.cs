using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    // Written from the order screen's handler pieces (ManufacturingOrderEventHandler .5.3, .4.3, .33).
    public partial interface IManufacturingOrder
    {
        string U_YieldFormula { get; set; }
        string U_ItemFormula { get; set; }
        string U_ScrapFormula { get; set; }
        string U_CoproductFormula { get; set; }
        void LoadFromForm(Form form);
    }

    public partial class ManufacturingOrder
    {
        public string U_YieldFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ScrapFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_CoproductFormula { get { return Get<string>(); } set { Set(value); } }

        /// <summary>A new order read from the form: the parts named (header, a matrix, a child table), or all of it.</summary>
        public static ManufacturingOrder CreateFromForm(Form form, params string[] parts)
        {
            var mor = new ManufacturingOrder(string.Empty);
            if (parts.Length == 0)
            {
                mor.LoadFromForm(form);
            }
            else
            {
                mor.LoadFromForm(form, parts);
            }
            return mor;
        }

        /// <summary>Writes the parts named to the form (the screen's validator step after a recalculation).</summary>
        public void LoadToFormWithoutUIOperations(Form form, params string[] parts)
        {
            LoadToForm(form, parts);
        }

        /// <summary>
        /// Gives every operation an empty resource line (no resource code) of its own, unless it has one, so the
        /// resource grid of a selected operation shows a line to enter the next resource in. A judgement, as
        /// AddEmptyRowToIOProperties does for the input/output lines: the new line takes the table's next line number.
        /// </summary>
        public void AddEmptyRowToResources()
        {
            var operations = RoutingOperations.Where(o => o.IsRowFilled()).ToList();
            foreach (var operation in operations)
            {
                if (RoutingOperationResources.Any(r => r.U_RtgCode == operation.U_RtgCode && r.U_RtgOprCode == operation.U_RtgOprCode
                    && string.IsNullOrEmpty(r.U_RscCode)))
                {
                    continue;
                }
                int lineNum = RoutingOperationResources.Select(r => r.U_LineNum).DefaultIfEmpty(0).Max() + 1;
                var resources = RoutingOperationResources;
                resources.SetCurrentLine(resources.Count - 1);
                if (resources.IsRowFilled())
                {
                    resources.Add();
                }
                resources.U_LineNum = lineNum;
                resources.U_RtgCode = operation.U_RtgCode;
                resources.U_OprCode = operation.U_OprCode;
                resources.U_RtgOprCode = operation.U_RtgOprCode;
                // Active as 001's default of the field, so the screen leaves the line open to enter a resource in.
                resources.U_Active = YesNoType.Yes;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial class ManufacturingOrder
    {
        public ManufacturingOrder() : this(string.Empty)
        {
        }
    }

    public partial interface IManufacturingOrderSalesOrders
    {
        /// <summary>The current line's value of the name given (a property of the line, e.g. LineNum2).</summary>
        object this[string name] { get; set; }
    }

    public partial class ManufacturingOrderSalesOrders
    {
        private double inventoryQuantityUDS;
        private string linkedFromMRPUDS;

        public object this[string name]
        {
            get { return GetType().GetProperty(name).GetValue(this); }
            set
            {
                var property = GetType().GetProperty(name);
                property.SetValue(this, System.Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The sales order line's quantity in inventory units and whether the line came from MRP, as the order's
        /// sales order lines show them; kept with the current line, no columns of the table and not saved.</summary>
        public double InventoryQuantityUDS
        {
            get { return Line().inventoryQuantityUDS; }
            set { Line().inventoryQuantityUDS = value; }
        }

        public string LinkedFromMRPUDS
        {
            get { return Line().linkedFromMRPUDS; }
            set { Line().linkedFromMRPUDS = value; }
        }
    }
}
